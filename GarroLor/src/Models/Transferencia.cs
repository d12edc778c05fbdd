/*
 * Describes a transfer between cards. The XML constructor reads the status and the trimmed
 * destination name, while card number, amount and password are set only through their setters.
 */
using System.Xml;

namespace GarroLor.Models
{
    public class Transferencia : ModelBase
    {
        #region Construtor

        public Transferencia()
        {
        }

        public Transferencia(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));
            this.NomeClienteDestino = this.GetTextValue(element, "nm_cliente_destino").Trim();
        }

        #endregion

        #region Propriedades

        public string NumeroCartaoDestino { get; set; }
        public string NomeClienteDestino { get; set; }
        public string Valor { get; set; }
        public string Senha { get; set; }

        #endregion
    }
}
