/*
 * Represents a neighborhood by its name, which is either read from the de_bairro_loja text of a
 * store XML element or set directly from a string through BairroFactory.
 */
using GarroLor.Models.Interfaces;
using System.Xml;
namespace GarroLor.Models
{
    public class Bairro : ModelBase, IBairro
    {
        public Bairro()
        {
        }

        public Bairro(XmlElement element)
        {
            this.Nome = this.GetTextValue(element, "de_bairro_loja");
        }

        public string Nome { get; set; }

        public static class BairroFactory
        {
            public static Bairro NovoBairro(string nome)
            {
                var novo = new Bairro();
                novo.Nome = nome;
                return novo;
            }
        }
    }
}
