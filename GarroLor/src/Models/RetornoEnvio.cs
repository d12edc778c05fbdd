/*
 * Holds the reply to a send request, of which only the error status is read.
 */
using System.Xml;

using GarroLor.Models.Interfaces;

namespace GarroLor.Models
{
    public class RetornoEnvio : ModelBase, IRetornoEnvio
    {
        #region Construtor

        public RetornoEnvio()
        {
        }

        public RetornoEnvio(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));
        }

        #endregion
    }
}
