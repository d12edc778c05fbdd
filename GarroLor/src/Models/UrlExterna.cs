using System.Xml;
using GarroLor.Helper;

namespace GarroLor.Models
{
    /// <summary>
    ///     Classe que representa uma URL externa.
    /// </summary>
    /// <seealso cref="ModelBase" />
    public class UrlExterna : ModelBase
    {
        #region "Construtores"

        /// <inheritdoc />
        public UrlExterna()
        {
        }

        /// <summary>
        /// Reads the reply's status from its "erro" node and the link and its description from
        /// their text nodes.
        /// </summary>
        public UrlExterna(XmlElement element)
        {
            Status = new StatusRequest(GetNodeElement(element, "erro"));
            Link = GetTextValue(element, "url_externa");
            Descricao = this.GetTextValue(element, "de_url_externa");
        }

        #endregion

        #region "Propriedades"

        /// <summary>
        ///     Gets or sets the link.
        /// </summary>
        /// <value>
        ///     The link.
        /// </value>
        public string Link { get; set; }


        /// <summary>
        /// Text that goes with Link, taken from "de_url_externa".
        /// </summary>
        public string Descricao { get; set; }

        #endregion
    }
}
