/*
 * Supplies the XML helpers that every model uses to read tags, plus the Status that each response
 * carries.
 */
using System;
using System.Xml;

namespace GarroLor.Models
{
    public class ModelBase
    {
        public StatusRequest Status { get; set; }

        /// <summary>
        /// Searches all descendants, not just direct children, and takes the first match. A missing
        /// or empty tag gives "", and any exception during the lookup also gives "".
        /// </summary>
        public string GetTextValue(XmlElement element, string tagName)
        {
            string retorno = string.Empty;
            XmlNodeList xmlResult = element.GetElementsByTagName(tagName);

            try
            {
                if (xmlResult != null && xmlResult.Count > 0)
                    if(xmlResult.Item(0).InnerText != "")
                        retorno = ((XmlElement)xmlResult.Item(0)).FirstChild.Value;
            }
            catch (Exception)
            {
                return "";
            }

            return retorno;
        }

        /// <summary>
        /// Returns the first descendant with that tag, or the element passed in when none exists;
        /// an exception gives null.
        /// </summary>
        public XmlElement GetNodeElement(XmlElement element, string node)
        {
            try
            {
                XmlNodeList xmlResult = element.GetElementsByTagName(node);

                if (xmlResult != null && xmlResult.Count > 0)
                    element = (XmlElement)xmlResult.Item(0);
            }
            catch (Exception)
            {
                return null;
            }

            return element;
        }
    }
}
