// Stand-in of the card issuer's back-end web service (not available): the in-memory state it works on,
// loaded from dados.json. Dates in the file are "dd/MM/yyyy [HH:mm]" or relative to the day of loading:
// "hoje", "hoje-5", "hoje+10", optionally with a time ("hoje-2 14:30").
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace WsInterfaceAtendimento
{
    public class Dados
    {
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public List<string> Grupos { get; set; } = new();
        public Emissor Emissor { get; set; }
        public int QtLojasFiltro { get; set; } = 5;
        public int TimeOut { get; set; } = 60000;
        public int DistanciaMaxima { get; set; } = 100;
        public decimal TarifaBoleto { get; set; }
        public decimal TarifaPix { get; set; }
        public decimal JurosParcelamento { get; set; }   // % ao mês no parcelamento de fatura
        public int MaxParcelasFatura { get; set; } = 12;
        public int DiasEntreAlteracoesVencimento { get; set; } = 90;
        public List<int> DiasVencimento { get; set; } = new();
        public string TextoTermos { get; set; }
        public List<Cliente> Clientes { get; set; } = new();
        public List<Loja> Lojas { get; set; } = new();
        public List<ChavePix> ChavesPix { get; set; } = new();
        public List<Beneficiario> Beneficiarios { get; set; } = new();
        // Filled by the operations
        public int Sequencia { get; set; } = 1000;
        public List<BoletoPendente> Boletos { get; set; } = new();
        public List<Registro> Autorizacoes { get; set; } = new();
        public List<Registro> PixEnviados { get; set; } = new();
        public List<Registro> Transferencias { get; set; } = new();
        public List<Registro> Contatos { get; set; } = new();
        public List<Registro> FaturasPorEmail { get; set; } = new();
        public List<Registro> Erros { get; set; } = new();

        public (Cliente cliente, Cartao cartao) BuscarCartao(string numero)
        {
            string digitos = new string((numero ?? "").Where(char.IsDigit).ToArray());
            foreach (var c in Clientes)
                foreach (var k in c.Cartoes)
                    if (k.Numero == digitos) return (c, k);
            return (null, null);
        }

        public static Dados Carregar(string arquivo)
        {
            var opcoes = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            opcoes.Converters.Add(new DataRelativa());
            return JsonSerializer.Deserialize<Dados>(File.ReadAllText(arquivo), opcoes);
        }

        /// <summary>Reads "hoje[+-n][ HH:mm]" or "dd/MM/yyyy[ HH:mm]".</summary>
        class DataRelativa : JsonConverter<DateTime>
        {
            public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                string s = reader.GetString().Trim();
                if (s.StartsWith("hoje"))
                {
                    var p = s.Substring(4).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var dia = DateTime.Today.AddDays(p.Length > 0 && p[0] != "" && p[0][0] is '+' or '-' ? int.Parse(p[0]) : 0);
                    return p.Length > 0 && p[^1].Contains(':') ? dia.Add(TimeSpan.Parse(p[^1], CultureInfo.InvariantCulture)) : dia;
                }
                return DateTime.ParseExact(s, new[] { "dd/MM/yyyy", "dd/MM/yyyy HH:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
            public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) => writer.WriteStringValue(value.ToString("dd/MM/yyyy HH:mm"));
        }
    }

    public class Emissor { public string Nome { get; set; } public string Cnpj { get; set; } public string Banco { get; set; } public string ChavePix { get; set; } public string Cidade { get; set; } }

    public class Cliente
    {
        public string Codigo { get; set; }
        public string Rede { get; set; } = "1";
        public string Nome { get; set; }
        public string NomeAbreviado { get; set; }
        public string TipoIdentificacao { get; set; } = "1";   // 1 CPF, 4 outro documento
        public string Cpf { get; set; }
        public DateTime Nascimento { get; set; }
        public string EstadoCivil { get; set; }
        public string Sexo { get; set; }
        public string Email { get; set; }
        public string Celular { get; set; }
        public string Whatsapp { get; set; }
        public string Opcoes { get; set; }                    // de_opcoes_disponiveis
        public string MensagemApp { get; set; }
        public string PdfAceite { get; set; }                 // termos pendentes de aceite ("" = nenhum)
        public string UrlPrivacidade { get; set; }
        public string Bandeira { get; set; }
        public int QtDiasLancamentos { get; set; } = 30;
        public int QtDiasPontos { get; set; } = 90;
        public int QtDiasSms { get; set; } = 30;
        public string TipoEnvioFatura { get; set; } = "2";
        public string EnviarSms { get; set; } = "S";
        public string TipoCartao { get; set; } = "1";
        public string StatusConta { get; set; } = "Normal";
        public decimal LimiteMes { get; set; }
        public decimal LimiteGlobal { get; set; }
        public decimal Disponivel { get; set; }
        public decimal Devedor { get; set; }
        public int DiaVencimento { get; set; }
        public DateTime ProximaAlteracaoVencimento { get; set; }
        public int PontosAExpirar { get; set; }
        public DateTime? ExpiracaoPontos { get; set; }
        public DateTime? ProximaCarga { get; set; }
        public decimal ValorProximaCarga { get; set; }
        public string TipoBanner { get; set; }
        public string Banner { get; set; }
        public string UrlExterna { get; set; }
        public string DescricaoUrlExterna { get; set; }
        public bool PermiteTransferirSaldos { get; set; }
        public string Token { get; set; }
        public string VersaoApp { get; set; }
        public string TermosAceitos { get; set; }
        public CartaoVirtual CartaoVirtual { get; set; }
        public List<Cartao> Cartoes { get; set; } = new();
        public List<SaldoGrupo> Saldos { get; set; } = new();
        public List<Fatura> Faturas { get; set; } = new();
        public List<Carne> Carnes { get; set; } = new();
        public List<Ponto> Pontos { get; set; } = new();
        public List<Alerta> Alertas { get; set; } = new();

        public bool Tem(string opcao) => (Opcoes ?? "").Split('|').Contains(opcao);
        public Fatura FaturaAberta => Faturas.FirstOrDefault(f => f.Fase == "Aberta");
    }

    public class Cartao
    {
        public string Numero { get; set; }
        public string Senha { get; set; }
        public string NomeNoCartao { get; set; }
        public string Membro { get; set; } = "Titular";
        public string Status { get; set; } = "Ativo";        // Ativo, Bloqueado, Cancelado
        public string MotivoCancelamento { get; set; }
    }

    public class CartaoVirtual { public int Status { get; set; } public string Numero { get; set; } public string Cvv { get; set; } public string Validade { get; set; } }
    public class SaldoGrupo { public int Tipo { get; set; } public string Nome { get; set; } public decimal Valor { get; set; } public int Icone { get; set; } }

    public class Fatura
    {
        public string Seq { get; set; }
        public string Fase { get; set; }                      // Aberta, Fechada
        public DateTime Vencimento { get; set; }
        public decimal SaldoAnterior { get; set; }            // só da fatura mais antiga; as demais usam a anterior
        public decimal Pagamentos { get; set; }
        public decimal OutrosDebitos { get; set; }
        public string Linha { get; set; } = "registrar";      // "registrar" até o registro do boleto
        public List<Lancamento> Lancamentos { get; set; } = new();
    }

    public class Lancamento { public DateTime Data { get; set; } public string Descricao { get; set; } public decimal Valor { get; set; } public string Sinal { get; set; } = "D"; }
    public class Ponto { public DateTime Data { get; set; } public string Descricao { get; set; } public int Pontos { get; set; } public string Sinal { get; set; } = "C"; }
    public class Alerta { public DateTime Data { get; set; } public string Titulo { get; set; } public string Mensagem { get; set; } }

    public class Carne
    {
        public string Seq { get; set; }
        public string Status { get; set; }                    // vazio = calculado (Aberto/Pago); ou Cancelado, Acordo
        public DateTime Data { get; set; }
        public string Loja { get; set; }
        public List<Parcela> Parcelas { get; set; } = new();
    }

    public class Parcela
    {
        public int Numero { get; set; }                       // 0 = entrada
        public DateTime Vencimento { get; set; }
        public decimal Valor { get; set; }
        public DateTime? Pagamento { get; set; }
        public decimal ValorPago { get; set; }
        public decimal Desconto { get; set; }
        public string LocalPagamento { get; set; }
    }

    public class Loja
    {
        public string Codigo { get; set; }
        public string Nome { get; set; }
        public string Cnpj { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public int CodigoMunicipio { get; set; }
        public string Cidade { get; set; }
        public string Uf { get; set; }
        public string NomeUf { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Telefone { get; set; }
        public string Email { get; set; }
        public string Url { get; set; }
        public int CodigoRamo { get; set; }
        public string Ramo { get; set; }
        public string Rede { get; set; }
        public string Cashback { get; set; }                  // percentual ("" = sem cashback)
        public string UrlDelivery { get; set; }
        public bool Delivery { get; set; }
        public bool AutorizaApp { get; set; }
        public int MaxParcelas { get; set; } = 1;
    }

    public class ChavePix { public int Tipo { get; set; } public string Chave { get; set; } public string Nome { get; set; } public string Documento { get; set; } public string Instituicao { get; set; } }
    public class Beneficiario { public string Banco { get; set; } public string Nome { get; set; } public string Documento { get; set; } }

    public class BoletoPendente
    {
        public string Seq { get; set; }
        public string Id { get; set; }
        public string Cartao { get; set; }
        public string CodigoBarras { get; set; }
        public string Linha { get; set; }
        public string Beneficiario { get; set; }
        public decimal Valor { get; set; }
        public decimal Acrescimos { get; set; }
        public decimal Tarifa { get; set; }
        public DateTime Vencimento { get; set; }
        public DateTime? Pagamento { get; set; }
        public decimal ValorPago { get; set; }
    }

    /// <summary>One logged event (authorization, Pix, transfer, contact ticket, invoice e-mail, error report).</summary>
    public class Registro
    {
        public DateTime Data { get; set; } = DateTime.Now;
        public string Cliente { get; set; }
        public string Cartao { get; set; }
        public string Id { get; set; }
        public string Codigo { get; set; }
        public string Descricao { get; set; }
        public decimal Valor { get; set; }
        public Dictionary<string, string> Campos { get; set; } = new();
    }
}
