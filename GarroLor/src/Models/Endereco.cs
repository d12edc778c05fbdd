/*
 * Models an address read from XML or built through EnderecoFactory. Both paths turn a missing
 * latitude or longitude into "0.0". The XML path stores the raw coordinates in private fields
 * first and then copies normalized values to the public properties.
 */
using System.Xml;

namespace GarroLor.Models
{
    public class Endereco : ModelBase
    {
        #region " Construtores "

        public Endereco() { }

        public Endereco(XmlElement element)
        {

            Logradouro = GetTextValue(element, "end_nm_logradouro");
            Numero = GetTextValue(element, "end_numero");
            Complemento = GetTextValue(element, "end_complemento");
            Bairro = GetTextValue(element, "end_nm_bairro");
            Cidade = GetTextValue(element, "end_cidade");
            UF = GetTextValue(element, "end_sg_uf");

            lat = GetTextValue(element, "end_latitude");
            lng = GetTextValue(element, "end_longitude");

            // Only "" and "0" are replaced; values like "0.00" or "-23.5" are kept as sent.
            if (lat == "" || lat == "0")
                Latitude = ("0.0");
            else
                Latitude = (lat);

            if (lng == "" || lng == "0")
                Longitude = ("0.0");
            else
                Longitude = (lng);
               
        }

        #endregion

        #region " Propriedades "

        public string Logradouro { get; private set; }
        public string Numero { get; private set; }
        public string Complemento { get; private set; }
        public string Bairro { get; private set; }
        public string Cidade { get; private set; }
        public string UF { get; private set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }

        #endregion

        #region " Declaração de Variáveis "

         /// <summary>
         /// Hold the raw coordinate text read by the XML constructor, which is their only writer
         /// here.
         /// </summary>
         string lat;
         string lng;

        #endregion

        #region " Métodos "

        public static class EnderecoFactory
        {
            /// <summary>
            /// Only the street is required. Text fields are trimmed except UF, and coordinates
            /// follow the same rule of "" or "0" to "0.0", so a latitude of "0" gives "0.0". A null
            /// text argument makes Trim throw.
            /// </summary>
            public static Endereco NovoEndereco(string logradouro, string bairro = "", string cidade = "", string numero = "", string complemento = "", string uf = "", string latitude = "", string longitude = "")
            {
                return new Endereco
                {
                    Logradouro = logradouro.Trim(),
                    Numero = numero.Trim(),
                    Complemento = complemento.Trim(),
                    Bairro = bairro.Trim(),
                    Cidade = cidade.Trim(),
                    UF = uf,
                    Latitude = (latitude == "" || latitude == "0") ? "0.0" : latitude,
                    Longitude = (longitude == "" || longitude == "0") ? "0.0" : longitude
                };
            }
        }

        #endregion
    }
}
