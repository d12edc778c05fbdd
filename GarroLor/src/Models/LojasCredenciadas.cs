/*
 * Reads how many accredited stores a response reports.
 */
using System.Xml;

namespace GarroLor.Models
{
    public class LojasCredenciadas : ModelBase
    {
        public LojasCredenciadas(XmlElement element)
        {
            // int.Parse throws if the tag is missing or not an integer, and Status is not set
            // here.
            this.QtdeLojasCredenciadas = int.Parse(this.GetTextValue(element, "qt_lojas_credenciadas"));
        }

        public int QtdeLojasCredenciadas { get; private set; }
    }
}
