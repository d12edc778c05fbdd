/*
 * Records the result of a balance transfer; only the error status is read.
 */
using System.Xml;

namespace GarroLor.Models
{
    public class TransferSaldo : ModelBase
    {
        #region Construtor

        public TransferSaldo(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));
        }

        #endregion
    }
}
