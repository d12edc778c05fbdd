using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using GarroLor.Models;

namespace GarroLor.Custom
{
    /// <summary>
    /// Shared helpers: building models from the service XML, addresses for the map, card masks
    /// and the checks of the forms.
    /// </summary>
    public static class Util
    {
        #region " XML "

        /// <summary>
        /// Builds models through their (XmlElement) constructor.
        /// </summary>
        public static class ListBuilder<T>
        {
            /// <summary>
            /// Adds one item per direct child of el named tag, so the cards under "cartoes_bloq"
            /// never join those of "cartoes". A null list is created.
            /// </summary>
            public static void Build(XmlElement el, string tag, ref List<T> list)
            {
                if (list == null)
                    list = new List<T>();

                foreach (XmlElement node in el.ChildNodes.OfType<XmlElement>().Where(x => x.Name == tag))
                    list.Add((T)Activator.CreateInstance(typeof(T), node));
            }

            /// <summary>
            /// Builds item from the first element named tag at any depth, as GetNodeElement finds
            /// it; item stays as it was when there is none.
            /// </summary>
            public static void Build(XmlElement el, string tag, ref T item)
            {
                XmlNodeList nodes = el.GetElementsByTagName(tag);

                if (nodes.Count > 0)
                    item = (T)Activator.CreateInstance(typeof(T), (XmlElement)nodes.Item(0));
            }
        }

        #endregion

        #region " Endereço "

        public static string MontarLogradouroMapa(Endereco endereco)
        {
            return endereco.Numero.Length > 0 ? endereco.Logradouro + ", " + endereco.Numero : endereco.Logradouro;
        }

        public static string MontarEnderecoMapa(Endereco endereco)
        {
            return MontarLogradouroMapa(endereco) + " - " + endereco.Bairro + ", " + endereco.Cidade + " - " + endereco.UF;
        }

        #endregion

        #region " Validações "

        /// <summary>
        /// Only the last 4 digits stay, in groups of four with dots: "****.****.****.3456".
        /// </summary>
        public static string FormatarCartaoAsterisco(string numeroCartao)
        {
            string numero = numeroCartao.Replace(".", "");
            string mascara = new string('*', numero.Length - 4) + numero.Substring(numero.Length - 4);
            return Regex.Replace(mascara, ".{4}(?!$)", "$0.");
        }

        /// <summary>
        /// CPF with or without the mask: 11 digits, not all equal, both check digits right.
        /// </summary>
        public static bool IsCpf(string cpf)
        {
            string numero = Regex.Replace(cpf ?? "", "[^0-9]", "");

            if (numero.Length != 11 || numero.Distinct().Count() == 1)
                return false;

            for (int digito = 9; digito < 11; digito++)
            {
                int soma = 0;
                for (int i = 0; i < digito; i++)
                    soma += (numero[i] - '0') * (digito + 1 - i);

                int resto = soma % 11;
                if (numero[digito] - '0' != (resto < 2 ? 0 : 11 - resto))
                    return false;
            }

            return true;
        }

        public static bool IsDate(string data)
        {
            return DateTime.TryParseExact(data, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
        }

        public static bool ValidarEmail(string email)
        {
            return Regex.IsMatch(email ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        #endregion

        #region " Mensagens "

        public static string MontarCumprimento()
        {
            int hora = DateTime.Now.Hour;

            if (hora < 12)
                return "Bom dia";

            return hora < 18 ? "Boa tarde" : "Boa noite";
        }

        #endregion
    }
}
