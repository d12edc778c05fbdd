/*
 * Holds a city code and name, read from XML or created through CidadeFactory with a name that
 * defaults to empty.
 */
using GarroLor.Models.Interfaces;
using System.Xml;

namespace GarroLor.Models
{
    public class Cidade : ModelBase, ICidade
    {
        #region " Construtores "

        public Cidade() { }

        public Cidade(XmlElement element)
        {
            // The code is parsed as an int, so an empty or non-numeric "cd_munic" throws
            // FormatException instead of taking a default.
            Codigo = int.Parse(GetTextValue(element, "cd_munic"));
            Nome = GetTextValue(element, "nm_munic");
        }

        #endregion

        #region " Propriedades "

        public int Codigo { get; set; }
        public string Nome { get; set; }

        #endregion

        #region " Métodos "

        public static class CidadeFactory
        {
            /// <summary>
            /// Only the code is required; leaving out the name gives an empty string, not null.
            /// </summary>
            public static Cidade NovaCidade(int codigo, string nome = "")
            {
                return new Cidade
                {
                    Codigo = codigo,
                    Nome = nome
                };
            }
        }

        #endregion
    }
}
