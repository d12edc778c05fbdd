/*
 * Reads one loyalty points entry and maps its sign to a label, a color and an icon.
 */
using System.Xml;

using GarroLor.Models.Interfaces;

namespace GarroLor.Models
{
    public class Ponto : ModelBase, IPonto
    {
        #region Construtor

        public Ponto()
        {
        }

        public Ponto(XmlElement element)
        {
            this.Data = this.GetTextValue(element, "dt_lancto");
            // Descriptions over 45 characters keep 44 characters plus "...", so 50 characters
            // become 47, while exactly 45 is kept.
            this.Descricao = this.GetTextValue(element, "des_lancto").Length > 45 ? this.GetTextValue(element, "des_lancto").Substring(0, 44) + "..." : this.GetTextValue(element, "des_lancto");
            this.Pontos = this.GetTextValue(element, "qt_pontos");
            // Only "C" counts as credit. Any other sign, including empty, shows as "Débito" with
            // the red color and the red minus icon.
            this.Tipo = this.GetTextValue(element, "tp_sinal") == "C" ? "Crédito" : "Débito";
            this.CorLancamento = this.GetTextValue(element, "tp_sinal") == "C" ? "Green" : "Red";
            this.IconLancamento = this.GetTextValue(element, "tp_sinal") == "C" ? "ic_add_circle_outline_green_dark_18dp.png" : "ic_remove_circle_outline_red_dark_18dp.png";
        }

        #endregion

        #region Propriedades

        public string Data { get; private set; }
        public string Descricao { get; private set; }
        public string Pontos { get; private set; }
        public string Tipo { get; private set; }
        public string CorLancamento { get; private set; }
        public string IconLancamento { get; private set; }

        #endregion
    }
}
