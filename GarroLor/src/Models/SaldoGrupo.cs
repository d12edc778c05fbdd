/*
 * Reads one balance group: code, name, available amount and an icon number, which GlyphIcone turns
 * into a font glyph.
 */
using System.Xml;

using GarroLor.Models.Interfaces;

namespace GarroLor.Models
{
    public class SaldoGrupo : ModelBase, ISaldoGrupo
    {
        #region Construtor

        public SaldoGrupo()
        {
        }

        public SaldoGrupo(XmlElement element)
        {
            // Both integer tags must be present and numeric, or int.Parse throws.
            CodigoGrupo = int.Parse(this.GetTextValue(element, "tp_saldo_grupo"));
            NomeSaldoGrupo = this.GetTextValue(element, "nm_saldo_grupo");
            ValorSaldo = this.GetTextValue(element, "vl_saldo_disp_grupo");
            NumeroIconeGrupo = int.Parse(this.GetTextValue(element, "nu_icone_grupo"));
        }
        #endregion

        #region Propriedades
        public string NomeSaldoGrupo { get; set; }
        public string ValorSaldo { get; set; }
        public int NumeroIconeGrupo { get; set; }
        public int CodigoGrupo { get; set; }
        /// <summary>
        /// Each of the numbers 0 to 7 returns its own single-character surrogate-pair glyph; any
        /// other number falls back to the glyph used for 0.
        /// </summary>
        public string GlyphIcone
        {
            get
            {
                switch (NumeroIconeGrupo)
                {
                    case 0:
                        return "\udb80\udd14";
                    case 1:
                        return "\udb81\udca6";
                    case 2:
                        return "\udb80\ude98";
                    case 3:
                        return "\udb83\udfcf";
                    case 4:
                        return "\udb83\udf3f";
                    case 5:
                        return "\udb81\udeef";
                    case 6:
                        return "\udb81\uddda";
                    case 7:
                        return "\udb85\uddeb";
                    default:
                        return "\udb80\udd14";
                }
            }
        }
        #endregion
    }
}
