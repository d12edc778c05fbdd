/*
 * Holds a client's blocked cards, built from the "cartao" children of the given XML element
 * through ListBuilder; the parameterless constructor starts with an empty list.
 */
using static GarroLor.Custom.Util;
using System.Collections.Generic;
using System.Xml;

namespace GarroLor.Models
{
    public class CartoesBloqueados : ModelBase
    {
        #region " Construtores "

        public CartoesBloqueados()
        {
            Cartoes = new List<Cartao>();
        }

        public CartoesBloqueados(XmlElement element)
        {
            // With a null element, Cartoes is left null, unlike with the parameterless
            // constructor.
            if (element != null)
            {
                List<Cartao> cartoes = new List<Cartao>();
                ListBuilder<Cartao>.Build(element, "cartao", ref cartoes);
                Cartoes = cartoes;
            }
        }

        #endregion

        #region " Propriedades "

        public List<Cartao> Cartoes { get; set; }

        #endregion
    }
}
