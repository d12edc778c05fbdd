/*
 * Reads one recent card entry and maps its sign to a label, a System.Drawing color and an icon.
 */
using System.Xml;

using GarroLor.Models.Interfaces;

namespace GarroLor.Models
{
    public class UltimoLancamento : ModelBase, IUltimoLancamento
    {
        #region Construtor

        public UltimoLancamento()
        {
        }

        public UltimoLancamento(XmlElement element)
        {
            this.Data = this.GetTextValue(element, "dt_lancto");
            this.Descricao = this.GetTextValue(element, "des_lancto");
            this.Valor = this.GetTextValue(element, "vl_lancto");
            // Only "C" counts as credit; any other value, including empty, becomes "Débito".
            this.Sinal = this.GetTextValue(element, "tp_sinal") == "C" ? "Crédito" : "Débito";

            // FromArgb with three values gives an opaque color: RGB 204,0,0 for debits and
            // 102,153,0 for credits.
            System.Drawing.Color color = System.Drawing.Color.FromArgb(204,0,0);
            System.Drawing.Color color2 = System.Drawing.Color.FromArgb(102, 153, 0);

            this.CorLancamento = this.GetTextValue(element, "tp_sinal") == "C" ? color2 : color;
            this.IconLancamento = this.GetTextValue(element, "tp_sinal") == "C" ? "ic_add_circle_outline_green_dark_18dp.png" : "ic_remove_circle_outline_red_dark_18dp.png";
        }

        #endregion

        #region Propriedades

        public string Data { get; private set; }
        public string Descricao { get; private set; }
        public string Valor { get; private set; }
        public string Sinal { get; private set; }
        public System.Drawing.Color CorLancamento { get; private set; }
        public string IconLancamento { get; private set; }

        #endregion
    }
}
