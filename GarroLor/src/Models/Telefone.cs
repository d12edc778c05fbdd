/*
 * Stores a phone number, either read from "de_tel_comercial" or given to the nested factory.
 */
using System.Xml;

using GarroLor.Models.Interfaces;

namespace GarroLor.Models
{
    public class Telefone : ModelBase, ITelefone
    {
        #region Construtor

        public Telefone()
        {
        }

        public Telefone(XmlElement element)
        {
            // The number is not trimmed here, while Loja passes trimmed text through the factory.
            this.Numero = base.GetTextValue(element, "de_tel_comercial");
        }

        #endregion

        #region Propriedades

        public string Numero { get; private set; }

        #endregion

        #region Factory

        /// <summary>
        /// The factory is nested so it can assign the private Numero setter.
        /// </summary>
        public static class TelefoneFactory
        {
            public static Telefone NovoTelefone(string numero)
            {
                return new Telefone
                {
                    Numero = numero
                };
            }
        }

        #endregion
    }
}
