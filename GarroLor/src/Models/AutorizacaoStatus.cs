/*
 * Reads an authorization's status type, date, id, code and reprint flag as raw strings, with no
 * parsing or conversion.
 */
using System.Xml;
namespace GarroLor.Models
{
    public class AutorizacaoStatus : ModelBase
    {
        public AutorizacaoStatus()
        {
        }

        public AutorizacaoStatus(XmlElement element)
        {
            // Every property is read from the autoriz child of the element passed in, and that
            // child is looked up again for each of the five fields.
            this.TipoStatus = this.GetTextValue(this.GetNodeElement(element, "autoriz"), "tp_status");
            this.DataAutorizacao = this.GetTextValue(this.GetNodeElement(element, "autoriz"), "dt_autoriz");
            this.IdAutorizacao = this.GetTextValue(this.GetNodeElement(element, "autoriz"), "id_autoriz");
            this.CodigoAutorizacao = this.GetTextValue(this.GetNodeElement(element, "autoriz"), "cd_autoriz");
            this.FlagReimpressao = this.GetTextValue(this.GetNodeElement(element, "autoriz"), "fl_reimp");
        }

        public string TipoStatus { get; set; }
        public string DataAutorizacao { get; set; }
        public string IdAutorizacao { get; set; }
        public string CodigoAutorizacao { get; set; }
        public string FlagReimpressao { get; set; }
    }
}
