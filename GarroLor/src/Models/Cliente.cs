/*
 * Builds the logged-in client's full profile from one XML response. The "erro" node is read first
 * into Status, and only when its code parses to 0 are the personal fields and the nested models
 * filled; otherwise everything but Status keeps its default. Conta, PontosCartao,
 * LojasCredenciadas and Carga all read from the same "dados_conta" node. The invoice state, the
 * active and blocked cards, the banner and the external link each come from their own node. Two
 * private helpers turn the WhatsApp number into a dialable form and the identification code into
 * an enum value.
 */
using GarroLor.Models.Interfaces;
using System.Xml;
using static GarroLor.Enum.AppEnumerators;

namespace GarroLor.Models
{
    public class Cliente : ModelBase, ICliente
    {
        #region " Construtores "

        public Cliente()
        {
        }

        public Cliente(XmlElement element)
        {
            Cartao cartao = new Cartao();
            Status = new StatusRequest(GetNodeElement(element, "erro"));

            // int.Parse throws if the status code is empty or not numeric; any nonzero code skips
            // the whole block.
            if (int.Parse(Status.Codigo) == 0)
            {
                #region " Principal "

                Rede = GetTextValue(element, "cd_rede");
                Codigo = GetTextValue(element, "cd_cliente");
                OpcoesDisponiveis = GetTextValue(element, "de_opcoes_disponiveis");
                MensagemApp = GetTextValue(element, "de_msg_app");
                NumeroWhatsapp = GetTextValue(element, "nu_whatsapp");
                RefreshToken = GetTextValue(element, "fl_refresh_token");
                // Must run after NumeroWhatsapp is set, because it formats that value.
                NumeroWhatsappFormatado = FormatarTelefoneWhatsApp(NumeroWhatsapp);
                TipoIdentificacao = IdentificarTipo(GetTextValue(element, "tp_identificacao"));
                NomeArquivoPdfAceite = GetTextValue(element, "nm_pdf_aceite_app");
                UrlPoliticaPrivacidade = GetTextValue(element, "url_privacidade");
                // Keeps only the first word of the full name; for example, "Maria Silva" becomes
                // "Maria".
                Nome = GetTextValue(element, "nome").Split(' ')[0];
                NomeAbreviado = GetTextValue(element, "nome_abrev");
                Nascimento = GetTextValue(element, "data_nascimento");
                EstadoCivil = GetTextValue(element, "estado_civil");
                Sexo = GetTextValue(element, "sexo");
                Email = GetTextValue(element, "email");
                Celular = GetTextValue(element, "celular");
                TipoEnvioFatura = GetTextValue(element, "tp_envio_fatura");
                TipoEnvioSMS = GetTextValue(element, "fl_enviar_sms");
                Conta = new Conta(GetNodeElement(element, "dados_conta"));
                Pontos = new PontosCartao(GetNodeElement(element, "dados_conta"));
                LojasCredenciadas = new LojasCredenciadas(GetNodeElement(element, "dados_conta"));
                Carga = new Carga(GetNodeElement(element, "dados_conta"));
                SituacaoFatura = new SituacaoFatura(GetNodeElement(element, "dados_fatura"));
                CartoesCliente = new CartoesCliente(GetNodeElement(element, "cartoes"));
                CartoesBloqueados = new CartoesBloqueados(GetNodeElement(element, "cartoes_bloq"));
                
                // If "cartoes_bloq" is missing, GetNodeElement gives the root, which has no "cartao" child,
                // so the list is empty.
                if (CartoesBloqueados.Cartoes.Count > 0)       
                {
                    // The flag is only ever set to true here; with no blocked cards it stays
                    // false.
                    ViewBlockedCardsAlert = true;
                }

                Banner = new Banner(GetNodeElement(element, "banner_app"));
                UrlExterna = new UrlExterna(GetNodeElement(element, "url_externa_app"));

                #endregion
            }
        }

        #endregion

        #region " Propriedades "

        public string Grupo { get; private set; }
        public string Rede { get; private set; }
        public string Codigo { get; private set; }
        public string OpcoesDisponiveis { get; private set; }
        public string MensagemApp { get; private set; }
        public string NumeroWhatsapp { get; set; }
        public string RefreshToken { get; set; }
        public string NumeroWhatsappFormatado { get; set; }
        public TipoIdentificacao TipoIdentificacao { get; private set; }
        public string NomeArquivoPdfAceite { get; set; }
        public string UrlPoliticaPrivacidade { get; set; }
        public string Nome { get; private set; }
        public string NomeAbreviado { get; set; }
        public string Nascimento { get; private set; }
        public string EstadoCivil { get; private set; }
        public string Sexo { get; private set; }
        public string Email { get; private set; }
        public string Celular { get; private set; }
        public string TipoEnvioFatura { get; set; }
        public string TipoEnvioSMS { get; set; }
        public bool ViewBlockedCardsAlert { get; set; }

        public Cartao Cartao { get; set; }
        public Conta Conta { get; set; }
        public PontosCartao Pontos { get; set; }
        public SaldosGrupo SaldosBeneficios { get; set; }
        public LojasCredenciadas LojasCredenciadas { get; set; }
        public Carga Carga { get; set; }
        public SituacaoFatura SituacaoFatura { get; set; }
        public CartoesCliente CartoesCliente { get; set; }
        public CartoesBloqueados CartoesBloqueados { get; set; }
        public Banner Banner { get; set; }
        public UrlExterna UrlExterna { get; set; }

        #endregion

        #region " Métodos privados "

        /// <summary>
        /// Strips parentheses and hyphens, trims, and prefixes "55"; for example, "(11)98765-4321"
        /// becomes "5511987654321". An empty number returns an empty string rather than just "55".
        /// </summary>
        private string FormatarTelefoneWhatsApp(string numero)
        {
            string celularFormatado = string.Empty;

            numero = numero.Replace("(", "").Replace(")", "").Replace("-", "").Trim();

            if (numero.Length > 0)
            {
                celularFormatado = "55" + numero;
            }

            return celularFormatado;
        }

        /// <summary>
        /// Maps the server code "1" to CPF and "4" to ID; every other value, including empty,
        /// yields the enum's default (zero) value.
        /// </summary>
        private TipoIdentificacao IdentificarTipo(string tipo)
        {
            switch (tipo)
            {
                case "1":
                    return TipoIdentificacao.CPF;
                case "4":
                    return TipoIdentificacao.ID;
                default:
                    return default(TipoIdentificacao);
            }
        }

        #endregion
    }
}
