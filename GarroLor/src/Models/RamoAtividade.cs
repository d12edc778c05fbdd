/*
 * Reads a business category with an integer code and a name, or builds one through the nested
 * factory.
 */
using System.Xml;

using GarroLor.Models.Interfaces;

namespace GarroLor.Models
{
    public class RamoAtividade : ModelBase, IRamoAtividade
    {
        #region Construtor

        public RamoAtividade()
        {
        }

        public RamoAtividade(XmlElement element)
        {
            // int.Parse throws when the code tag is missing or not an integer, and Status is not
            // read.
            this.Codigo = int.Parse(this.GetTextValue(element, "cd_ramo_atividade"));
            this.Nome = this.GetTextValue(element, "de_ramo_atividade");
        }

        #endregion

        #region Propriedades

        public int Codigo { get; private set; }
        public string Nome { get; private set; }

        #endregion

        #region Factory

        /// <summary>
        /// The factory is nested so it can assign the private setters; the name defaults to "".
        /// </summary>
        public static class RamoAtividadeFactory
        {
            public static RamoAtividade NovoRamoAtividade(int codigo, string nome = "")
            {
                var RamoAtividade = new RamoAtividade
                {
                    Codigo = codigo,
                    Nome = nome
                };

                return RamoAtividade;
            }
        }

        #endregion
    }
}
