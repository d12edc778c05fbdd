/*
 * Builds the points summary for the card screen. The three totals come from the logged-in
 * customer's cached Pontos when present and otherwise from the XML, and the icons are fixed file
 * names. Cliente and Pontos start blank and empty for other code to fill.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using static GarroLor.Custom.Util;
using System.Globalization;

namespace GarroLor.Models
{
    public class PontosCartao : ModelBase
    {
        public PontosCartao()
        {
        }

        public PontosCartao(XmlElement element)
        {
            // These are set first so they are "" if Acesso.Cliente is null or an exception occurs.
            PontosDisponiveis = "";
            PontosAExpirar = "";
            DataExpiracao = "";

            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));
            this.Cliente = new Cliente();
            this.Pontos = new List<Ponto>();
            CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture("pt-BR");

            try
            {   
                // With no customer in Acesso, the XML is ignored and the three totals stay "".
                if (Acesso.Cliente != null)
                {
                    // A cached Pontos object takes precedence over the response for all three
                    // values together.
                    PontosDisponiveis  = Acesso.Cliente.Pontos != null ? Acesso.Cliente.Pontos.PontosDisponiveis  : this.GetTextValue(element, "qt_saldo_pontos");
                    PontosAExpirar     = Acesso.Cliente.Pontos != null ? Acesso.Cliente.Pontos.PontosAExpirar     : this.GetTextValue(element, "qt_pontos_expirar");
                    DataExpiracao      = Acesso.Cliente.Pontos != null ? Acesso.Cliente.Pontos.DataExpiracao      : this.GetTextValue(element, "dt_exp_pontos");
                }
            }
            catch (Exception)
            {
                // Any exception clears all three values, including any already assigned.
                PontosDisponiveis = "";
                PontosAExpirar = "";
                DataExpiracao = "";
            }

            this.IconePontosDisponiveis  = "ic_numeric_grey600_18dp.png";
            this.IconePontosAExpirar     = "ic_numeric_grey600_18dp.png";
            this.IconeDataExpiracao      = "ic_update_grey_600_18dp.png";
        }

        #region Propriedades

        public Cliente Cliente { get; set; }
        public List<Ponto> Pontos { get; set; }
        public string PontosDisponiveis { get; set; }
        public string PontosAExpirar { get; set; }
        public string DataExpiracao { get; set; }
        public string IconePontosDisponiveis { get; private set; }
        public string IconePontosAExpirar { get; private set; }
        public string IconeDataExpiracao { get; private set; }

        #endregion
    }
}
