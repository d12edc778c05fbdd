/*
 * Records the outcome of a PDF acceptance request; only the error status is read from the
 * response.
 */
using GarroLor.Models.Interfaces;
using System.Xml;

namespace GarroLor.Models
{
    public class PdfAceito : ModelBase
    {
        #region Construtor

        public PdfAceito(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));
        }

        #endregion
    }
}
