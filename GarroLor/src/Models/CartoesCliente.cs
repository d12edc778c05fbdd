/*
 * Holds a client's active cards, taken from the "cartao" children of the given XML element through
 * ListBuilder; the parameterless constructor starts with an empty list.
 */
using System.Xml;
using static GarroLor.Custom.Util;
using System.Collections.Generic;

namespace GarroLor.Models
{
    public class CartoesCliente : ModelBase
    {
        #region " Construtores "

        public CartoesCliente()
        {
            Cartoes = new List<Cartao>();
        }

        public CartoesCliente(XmlElement element)
        {
            // With a null element, Cartoes is left null rather than empty.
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
