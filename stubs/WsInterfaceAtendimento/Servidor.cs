// Stand-in of the card issuer's back-end web service (not available). It answers
// POST /wsInterfaceAtendimento.asmx/{IAppServices method} with the request XML as body and a reply XML that
// always starts with <erro><cod/><msg/></erro>, computed from the in-memory state (Dados, loaded from
// dados.json) which every operation reads and changes. It also serves the PDFs the replies name
// (terms: /termos/..., invoices: /faturas/<cliente>/<seq>.pdf).
// Run: dotnet run --project stubs/WsInterfaceAtendimento [--urls http://127.0.0.1:80]
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace WsInterfaceAtendimento
{
    public static class Servidor
    {
        static WebApplication _app;
        static readonly object _trava = new();

        public static string ArquivoDados { get; set; } = Path.Combine(AppContext.BaseDirectory, "dados.json");
        /// <summary>The state every operation reads and changes (requests lock on it; so can a test).</summary>
        public static Dados Dados { get; private set; }
        /// <summary>Prints one line per request (on when started by Main).</summary>
        public static bool Eco { get; set; }

        /// <summary>Starts listening on the URL (idempotent) and returns once listening.</summary>
        public static void Start(string url = "http://127.0.0.1:80")
        {
            lock (_trava)
            {
                if (_app != null) return;
                if (Dados == null) Reset();
                var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
                builder.WebHost.UseUrls(url);
                builder.Logging.ClearProviders();
                var app = builder.Build();
                app.MapPost("/wsInterfaceAtendimento.asmx/{metodo}", Atender);
                app.MapGet("/termos/{arquivo}", (string arquivo) => Pdf(Operacoes.PdfTermos(arquivo)));
                app.MapGet("/faturas/{cliente}/{arquivo}", (string cliente, string arquivo) => Pdf(Operacoes.PdfFatura(cliente, Path.GetFileNameWithoutExtension(arquivo))));
                app.StartAsync().GetAwaiter().GetResult();
                _app = app;
            }
        }

        public static void Stop()
        {
            lock (_trava)
            {
                _app?.StopAsync().GetAwaiter().GetResult();
                _app?.DisposeAsync().AsTask().GetAwaiter().GetResult();
                _app = null;
            }
        }

        /// <summary>Reloads the state from the data file.</summary>
        public static void Reset()
        {
            Dados = Dados.Carregar(ArquivoDados);
        }

        static async Task<IResult> Atender(HttpContext contexto, string metodo)
        {
            if (!Operacoes.Tabela.TryGetValue(metodo, out var operacao)) return Results.NotFound();
            string corpo = await new StreamReader(contexto.Request.Body, Encoding.UTF8).ReadToEndAsync();
            string cod = "0", msg = "OK";
            object[] conteudo = Array.Empty<object>();
            try
            {
                var requisicao = XElement.Parse(corpo);
                var d = Dados;
                lock (d)
                {
                    if (Operacoes.V(requisicao, "de_login_usu") != d.Usuario || Operacoes.V(requisicao, "de_senha_usu") != d.Senha)
                        throw new Recusa("1", "Usuário ou senha do aplicativo inválidos");
                    if (!d.Grupos.Contains(Operacoes.V(requisicao, "cd_grupo")))
                        throw new Recusa("1", "Grupo não autorizado");
                    var r = operacao(new Pedido(d, requisicao, contexto.Request.Scheme + "://" + contexto.Request.Host));
                    (msg, conteudo) = (r.Msg, r.Conteudo);
                }
            }
            catch (Recusa ex) { (cod, msg) = (ex.Cod, ex.Message); }
            catch (System.Xml.XmlException) { (cod, msg) = ("1", "Requisição inválida"); }
            var resposta = new XElement("retorno", new XElement("erro", new XElement("cod", cod), new XElement("msg", msg)), conteudo);
            if (Eco) Console.WriteLine($"{DateTime.Now:HH:mm:ss} {metodo} -> {cod} {msg}");
            return Results.Text(resposta.ToString(SaveOptions.DisableFormatting), "text/xml", Encoding.UTF8);
        }

        static IResult Pdf(string[] linhas) => linhas == null ? Results.NotFound() : Results.Bytes(FazerPdf(linhas), "application/pdf");

        /// <summary>A one-page PDF (Helvetica) with these lines; text reduced to ASCII.</summary>
        public static byte[] FazerPdf(string[] linhas)
        {
            string Ascii(string s) => new string(s.Normalize(NormalizationForm.FormD).Where(c => c < 128).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            var texto = new StringBuilder("BT /F1 11 Tf 50 800 Td 14 TL\n");
            foreach (var l in linhas) texto.Append('(').Append(Ascii(l)).Append(") Tj T*\n");
            texto.Append("ET");
            string[] objetos =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                $"<< /Length {texto.Length} >>\nstream\n{texto}\nendstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var posicoes = new List<int>();
            for (int i = 0; i < objetos.Length; i++) { posicoes.Add(pdf.Length); pdf.Append($"{i + 1} 0 obj\n{objetos[i]}\nendobj\n"); }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objetos.Length + 1}\n0000000000 65535 f \n");
            foreach (var p in posicoes) pdf.Append($"{p:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objetos.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        public static void Main(string[] args)
        {
            string url = "http://127.0.0.1:80";
            for (int i = 0; i < args.Length; i++)
                if (args[i].StartsWith("--urls")) url = args[i].Contains('=') ? args[i].Split('=', 2)[1] : args[++i];
            Eco = true;
            Start(url);
            Console.WriteLine($"WsInterfaceAtendimento stand-in on {url}/wsInterfaceAtendimento.asmx (data: {ArquivoDados}). Ctrl+C stops.");
            _app.WaitForShutdown();
            Stop();
        }
    }

    /// <summary>A refusal: becomes the reply's erro/cod and erro/msg.</summary>
    public class Recusa : Exception { public string Cod { get; } public Recusa(string cod, string msg) : base(msg) => Cod = cod; }

    public record Pedido(Dados D, XElement Xml, string Base);
    public record Resposta(string Msg, object[] Conteudo);

    /// <summary>Value formats the client parses (pt-BR).</summary>
    public static class Formato
    {
        public static readonly CultureInfo Br = CultureInfo.GetCultureInfo("pt-BR");
        public static string Real(decimal v) => "R$ " + v.ToString("N2", Br);            // R$ 1.234,56
        public static string RealSemMilhar(decimal v) => "R$ " + v.ToString("0.00", Br);  // R$ 1234,56
        public static string Numero(decimal v) => v.ToString("0.00", Br);                 // 1234,56
        public static string Data(DateTime d) => d.ToString("dd/MM/yyyy", Br);
        public static string Digitos(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
        public static decimal Centavos(string s) => decimal.TryParse(Digitos(s), out var c) ? c / 100m : 0m;
        public static DateTime? LerData(string s) => DateTime.TryParseExact((s ?? "").Trim(), "dd/MM/yyyy", Br, DateTimeStyles.None, out var d) ? d : null;
    }

    /// <summary>Brazilian bank boletos: 44-digit bar code and 47-digit typed line (FEBRABAN layout).</summary>
    public static class CodigoBoleto
    {
        static readonly DateTime BaseFator = new(2025, 2, 22);   // fator 1000 (nova base de vencimentos)

        static int Modulo10(string s)
        {
            int soma = 0, peso = 2;
            for (int i = s.Length - 1; i >= 0; i--, peso = 3 - peso) { int p = (s[i] - '0') * peso; soma += p / 10 + p % 10; }
            return (10 - soma % 10) % 10;
        }

        static int Modulo11(string s)
        {
            int soma = 0, peso = 2;
            for (int i = s.Length - 1; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1) soma += (s[i] - '0') * peso;
            int dv = 11 - soma % 11;
            return dv == 0 || dv == 10 || dv == 11 ? 1 : dv;
        }

        /// <summary>Bar code of a bank boleto: bank, due date and value, plus a 25-digit free field.</summary>
        public static string CodigoBarras(string banco, DateTime vencimento, decimal valor, string campoLivre)
        {
            int fator = 1000 + (int)(vencimento.Date - BaseFator).TotalDays;
            string semDv = banco + "9" + fator.ToString("D4") + ((long)(valor * 100)).ToString("D10") + Formato.Digitos(campoLivre).PadLeft(25, '0')[..25];
            return semDv.Substring(0, 4) + Modulo11(semDv) + semDv.Substring(4);
        }

        /// <summary>The typed line of a bar code (47 digits).</summary>
        public static string Linha(string barras)
        {
            string c1 = barras.Substring(0, 4) + barras.Substring(19, 5), c2 = barras.Substring(24, 10), c3 = barras.Substring(34, 10);
            return c1 + Modulo10(c1) + c2 + Modulo10(c2) + c3 + Modulo10(c3) + barras.Substring(4, 15);
        }

        public static string Formatar(string linha) => $"{linha[..5]}.{linha[5..10]} {linha[10..15]}.{linha[15..21]} {linha[21..26]}.{linha[26..32]} {linha[32]} {linha[33..]}";

        /// <summary>Bar code from a scanned code or a typed line (null when neither is valid).</summary>
        public static string Ler(string codigoBarras, string linha)
        {
            string b = Formato.Digitos(codigoBarras), l = Formato.Digitos(linha);
            if (b.Length != 44 && l.Length == 47)
                b = l.Substring(0, 4) + l.Substring(32, 15) + l.Substring(4, 5) + l.Substring(10, 10) + l.Substring(21, 10);
            if (b.Length != 44 || Modulo11(b.Remove(4, 1)) != b[4] - '0') return null;
            return b;
        }

        public static DateTime Vencimento(string barras) => BaseFator.AddDays(int.Parse(barras.Substring(5, 4)) - 1000);
        public static decimal Valor(string barras) => long.Parse(barras.Substring(9, 10)) / 100m;
    }
}
