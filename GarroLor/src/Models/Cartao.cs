/*
 * Represents a card in two ways. One is as read from XML for a client's card list, where the
 * holder name, number and member type are copied and a short display label is built. The other is
 * as credentials given directly through the four-argument constructor or CartaoFactory. Both
 * direct paths set the same four fields and leave the XML-only ones unset.
 */
using GarroLor.Models.Interfaces;
using System.Xml;

namespace GarroLor.Models
{
    public class Cartao : ModelBase, ICartao
    {
        #region " Construtores "

        public Cartao()
        {
        }

        public Cartao(XmlElement element)
        {
            Nome = GetTextValue(element, "nm_no_cartao");
            Numero = GetTextValue(element, "nu_cartao");
            Tipo = GetTextValue(element, "tp_membro");
            // The label is the last four characters of the number plus the holder name; for
            // example, "1234567890123456" and "ANA" give "3456 - ANA". The number must have at
            // least four characters.
            NomeCartao = Numero.ToString().Substring(Numero.ToString().Length - 4, 4) + " - " + Nome;
        }

        public Cartao(string grupo, string numero, string numeroReduzido, string senha)
        {
            Grupo = grupo;
            Numero = numero;
            NumeroReduzido = numeroReduzido;
            Senha = senha;
        }

        #endregion

        #region " Propriedades "

        public string Grupo { get; set; }
        public string Numero { get; set; }
        public string NumeroReduzido { get; set; }
        public string Senha { get; set; }
        public string Nome { get; set; }
        public string NomeCartao { get; set; }
        public string NomeInterno { get; set; }
        public string Tipo { get; set; }
        public bool Saved { get; set; }

        #endregion

        #region " Métodos "

        public static class CartaoFactory
        {
            public static Cartao NovoCartao(string grupo, string numero, string numeroReduzido, string senha)
            {
                return new Cartao
                {
                    Grupo = grupo,
                    Numero = numero,
                    NumeroReduzido = numeroReduzido,
                    Senha = senha
                };
            }
        }

        #endregion
    }
}
