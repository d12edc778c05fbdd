/*
 * Reads the result of a virtual card request from an XML element. The "erro" node becomes the
 * request status, and the request status, its message, the virtual card number, its verification
 * code and its validity date are copied as text. Nothing is parsed or checked here, so callers get
 * the values as they were sent.
 */
using System.Xml;
using GarroLor.Models.Interfaces;

namespace GarroLor.Models
{
    public class CardElo : ModelBase, ICardElo
    {
        #region " Construtores "

        public CardElo()
        {
        }

        public CardElo(XmlElement element)
        {
            Status = new StatusRequest(GetNodeElement(element, "erro"));
            StatusSolicitacao = GetTextValue(element, "tp_status_solicitacao");
            MensagemStatus = GetTextValue(element, "msg_status_solicitacao");
            NumeroCartaoVirtual = GetTextValue(element, "nu_cartao_virtual");
            NumeroCVE = GetTextValue(element, "nu_cve_cartao_virtual");
            DataValidade = GetTextValue(element, "dt_valid_cartao_virtual");
        }

        #endregion

        #region " Propriedades "

        public string StatusSolicitacao { get; set; }
        public string NumeroCartaoVirtual { get; set; }
        public string NumeroCVE { get; set; }
        public string MensagemStatus { get; set; }
        public string DataValidade { get; set; }

        #endregion
    }
}
