/*
 * Login validation result built from an XML response, holding only the request status read from
 * its "erro" child.
 */
using System.Xml;
using GarroLor.Helper;

namespace GarroLor.Models
{
    public class ValidacaoLogin : ModelBase
    {
        #region "Construtores"

        /// <inheritdoc />
        public ValidacaoLogin()
        {
        }

        public ValidacaoLogin(XmlElement element)
        {
            // The status is the only data read, so success or failure comes entirely from the
            // "erro" node.
            Status = new StatusRequest(GetNodeElement(element, "erro"));
        }

        #endregion
    }
}
