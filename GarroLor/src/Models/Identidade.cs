/*
 * Holds identity document data (number, issue date, issuer and UF), read as text from XML or
 * created through IdentidadeFactory.
 */
using System.Xml;

namespace GarroLor.Models
{
    public class Identidade : ModelBase
    {
        #region " Construtores "

        public Identidade() { }

        public Identidade(XmlElement element)
        {
            NumeroIdentidade = GetTextValue(element, "numero");
            DataEmissaoIdentidade = GetTextValue(element, "data_emissao");
            EmissorIdentidade = GetTextValue(element, "emissor");
            UF = GetTextValue(element, "uf");
        }

        #endregion

        #region " Propriedades "

        public string NumeroIdentidade { get; private set; }
        public string DataEmissaoIdentidade { get; private set; }
        public string EmissorIdentidade { get; private set; }
        public string UF { get; set; }

        #endregion

        #region " Métodos "

        public static class IdentidadeFactory
        {
            /// <summary>
            /// The factory sets only the number, issue date and issuer, so UF stays null; the XML
            /// path reads all four fields.
            /// </summary>
            public static Identidade NovaIdentidade(string numero, string dataEmissao, string emissor)
            {
                return new Identidade
                {
                    NumeroIdentidade = numero,
                    DataEmissaoIdentidade = dataEmissao,
                    EmissorIdentidade = emissor
                };
            }
        }

        #endregion
    }
}
