/*
 * Holds account figures read as text from one XML node: card type, monthly and global credit
 * limits, available balance, debt, due day, best purchase day, status and points. Only the best
 * day is reshaped, and the multi-balance flag drives a computed visibility property.
 */
using System;
using System.Xml;

namespace GarroLor.Models
{
    public class Conta : ModelBase
    {
        #region " Construtores "

        public Conta() { }

        public Conta(XmlElement element)
        {
           
            TipoCartao = GetTextValue(element, "tp_cartao");
            LimiteCreditoMensal = GetTextValue(element, "vl_lim_cred_mes");
            TemMultiSaldo = GetTextValue(element, "fl_cartao_multisaldo");
            LimiteCreditoGlobal = GetTextValue(element, "vl_lim_cred_global");
            ValorSaldoDisponivelMes = GetTextValue(element, "vl_saldo_disp_mes");
            ValorDevedorTotal = GetTextValue(element, "vl_saldo_dev_acm");
            DiaVencimento = GetTextValue(element, "nu_dia_venc");
            // Keeps the part before the first '/', so "15/08" becomes "15"; a value without '/' is
            // kept whole.
            DataMelhorDia = GetTextValue(element, "dt_melhor_dia").Split('/')[0];
            StatusConta = GetTextValue(element, "tp_status_conta");
            PontosDisponiveis = GetTextValue(element, "qt_saldo_pontos");
            PontosAExpirar = GetTextValue(element, "qt_pontos_expirar");
            DataExpiracao = GetTextValue(element, "dt_exp_pontos");
        }

        #endregion

        #region " Métodos "

        public static void SetLimiteCreditoMensal(string limite)
        {

        }

        #endregion

        #region " Propriedades "

        public string TipoCartao { get; private set; }
        public string LimiteCreditoMensal { get; set; }
        public string LimiteCreditoGlobal { get; set; }
        public string ValorSaldoDisponivelMes { get; private set; }
        public string ValorDevedorTotal { get; private set; }
        public string DiaVencimento { get; set; }
        public string DataMelhorDia { get; private set; }
        public string TemMultiSaldo { get; private set; }
        /// <summary>
        /// True for any value other than exactly "N", so an empty flag still shows the
        /// multi-balance section.
        /// </summary>
        public bool isMultiSaldoVisible { get => !(TemMultiSaldo == "N"); }
        public string StatusConta { get; set; }
        public string PontosDisponiveis { get; set; }
        public string PontosAExpirar { get; set; }
        public string DataExpiracao { get; set; }

        #endregion
    }
}
