using System.Collections.Generic;
using System.Xml;

namespace GarroLor.Models
{

    public class VencimentosFatura : ModelBase
    {
        #region "Propriedades"

        /// <summary>
        ///     Gets or sets the number of days until the next change.
        /// </summary>
        /// <value>
        ///     The number of days until the next change.
        /// </value>
        public string QtdeDiasProximaAlteracao { get; set; } = "0";

        /// <summary>
        ///     Gets or sets the vencimentos.
        /// </summary>
        /// <value>
        ///     The vencimentos.
        /// </value>
        public List<Vencimento> Vencimentos { get; set; }

        #endregion

        #region "Construtores"

        /// <inheritdoc />
        public VencimentosFatura()
        {
        }

        public VencimentosFatura(XmlElement element)
        {
            Status = new StatusRequest(GetNodeElement(element, "erro"));
            // Replaces the default "0" with the reply's text, so the value stays a string.
            QtdeDiasProximaAlteracao = GetTextValue(element, "qt_dias_prox_alteracao");

            // Always starts empty: the constructor reads no due-day entries from the element, so
            // callers fill the list.
            Vencimentos = new List<Vencimento>();
        }

        #endregion
    }
}
