/*
 * Holds a state's abbreviation and name, read from the XML tags "sg_uf" and "nm_uf" or created
 * through EstadoFactory.
 */
using GarroLor.Models.Interfaces;
using System.Xml;

namespace GarroLor.Models
{
    public class Estado : ModelBase, IEstado
    {
        #region " Construtores "

        public Estado() { }

        public Estado(XmlElement element)
        {
            Sigla = GetTextValue(element, "sg_uf");
            Nome = GetTextValue(element, "nm_uf");
        }

        #endregion

        #region " Propriedades "

        public string Sigla { get; set; }
        public string Nome { get; set; }

        #endregion

        #region " Métodos "

        public static class EstadoFactory
        {
            /// <summary>
            /// Nome defaults to an empty string when only the abbreviation is given.
            /// </summary>
            public static Estado NovoEstado(string sigla, string nome = "")
            {
                return new Estado
                {
                    Sigla = sigla,
                    Nome = nome
                };
            }
        }

        #endregion
    }
}
