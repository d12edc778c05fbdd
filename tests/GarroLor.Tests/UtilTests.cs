/*
 * Checks, through xUnit facts and theories, how reply XML becomes models and how form inputs are
 * validated. Each reply test builds a root element with Resposta, passes it or a child found by
 * ModelBase.GetNodeElement to a model constructor or to ListBuilder, and asserts on the resulting
 * lists and fields. The validator theories pair each input with its expected verdict. The last
 * fact covers the IndexOf extension on a deferred LINQ sequence. Tests share no mutable state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GarroLor.Extensions;
using GarroLor.Models;
using Xunit;
using static GarroLor.Custom.Util;

namespace GarroLor.Tests
{
    /// <summary>
    /// The rules of GarroLor.Custom.Util that the jobs rest on: reading the replies' item lists,
    /// and the checks of the unlock and contact forms; and the index lookup of GarroLor.Extensions.
    /// </summary>
    public class UtilTests
    {
        /// <summary>
        /// Parses the string into a fresh document and returns its root, so each test works on its
        /// own tree; malformed XML makes LoadXml throw and fails the test.
        /// </summary>
        static XmlElement Resposta(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        /// <summary>
        /// Active-card list with two entries under one holder name, joined into larger replies by
        /// the card tests.
        /// </summary>
        const string Cartoes =
            "<cartoes><cartao><nm_no_cartao>ANA</nm_no_cartao><nu_cartao>6011000000000001</nu_cartao></cartao>" +
            "<cartao><nm_no_cartao>ANA</nm_no_cartao><nu_cartao>6011000000000002</nu_cartao></cartao></cartoes>";

        [Fact]
        public void Cliente_reply_gives_the_active_and_the_blocked_copies_apart()
        {
            // The reply has both an active and a blocked list with the same inner card shape, so
            // the test shows each model reads only its own container.
            var raiz = Resposta("<retorno><erro><cod>0</cod><msg>OK</msg></erro>" + Cartoes +
                                "<cartoes_bloq><cartao><nm_no_cartao>ANA</nm_no_cartao><nu_cartao>6011000000000003</nu_cartao></cartao></cartoes_bloq></retorno>");
            var modelo = new ModelBase();

            var ativos = new CartoesCliente(modelo.GetNodeElement(raiz, "cartoes")).Cartoes;
            var bloqueados = new CartoesBloqueados(modelo.GetNodeElement(raiz, "cartoes_bloq")).Cartoes;

            // NomeCartao is expected to be the last four digits, a dash and the name:
            // 6011000000000001 gives "0001 - ANA".
            Assert.Equal(new[] { "0001 - ANA", "0002 - ANA" }, ativos.ConvertAll(c => c.NomeCartao));
            Assert.Equal("6011000000000003", Assert.Single(bloqueados).Numero);
        }

        [Fact]
        public void Missing_blocked_list_is_empty_not_the_active_cards()
        {
            // Only the active list is present, so the assertion catches a lookup that falls back
            // to the other cartoes element.
            var raiz = Resposta("<retorno><erro><cod>0</cod><msg>OK</msg></erro>" + Cartoes + "</retorno>");

            Assert.Empty(new CartoesBloqueados(new ModelBase().GetNodeElement(raiz, "cartoes_bloq")).Cartoes);
        }

        [Fact]
        public void Wallet_reply_gives_every_balance_in_order()
        {
            var saldos = new SaldosGrupo(Resposta("<retorno><erro><cod>0</cod><msg>OK</msg></erro><fl_permite_transf>S</fl_permite_transf>" +
                "<saldo_grupo><tp_saldo_grupo>1</tp_saldo_grupo><nm_saldo_grupo>Alimentação</nm_saldo_grupo><vl_saldo_disp_grupo>R$ 10,00</vl_saldo_disp_grupo><nu_icone_grupo>2</nu_icone_grupo></saldo_grupo>" +
                "<saldo_grupo><tp_saldo_grupo>2</tp_saldo_grupo><nm_saldo_grupo>Combustível</nm_saldo_grupo><vl_saldo_disp_grupo>R$ 20,00</vl_saldo_disp_grupo><nu_icone_grupo>5</nu_icone_grupo></saldo_grupo>" +
                "<saldo_grupo><tp_saldo_grupo>3</tp_saldo_grupo><nm_saldo_grupo>Livre</nm_saldo_grupo><vl_saldo_disp_grupo>R$ 30,00</vl_saldo_disp_grupo><nu_icone_grupo>0</nu_icone_grupo></saldo_grupo></retorno>"));

            Assert.Equal("0", saldos.Status.Codigo);
            Assert.Equal(new[] { 1, 2, 3 }, saldos.SaldoGrupos.ConvertAll(s => s.CodigoGrupo));
            // The fl_permite_transf value "S" is expected to turn on the transfer flag.
            Assert.True(saldos.isTransferSaldoVisible);
        }

        [Fact]
        public void List_is_created_when_null_and_appended_to_otherwise()
        {
            var raiz = Resposta("<retorno><erro><cod>0</cod><msg>OK</msg></erro><vencto><nu_dia_vencto>5</nu_dia_vencto></vencto><vencto><nu_dia_vencto>10</nu_dia_vencto></vencto></retorno>");
            List<Vencimento> vencimentos = null;

            // Two calls on the same root: the first must create the list from null, the second
            // must append rather than replace, giving four items in document order.
            ListBuilder<Vencimento>.Build(raiz, "vencto", ref vencimentos);
            ListBuilder<Vencimento>.Build(raiz, "vencto", ref vencimentos);

            Assert.Equal(new[] { "5", "10", "5", "10" }, vencimentos.ConvertAll(v => v.DiaVencimento));
        }

        [Fact]
        public void Single_form_reads_the_status_of_an_option_reply()
        {
            RetornoEnvio retorno = new RetornoEnvio();

            // The single-item overload fills the existing object from the matching element instead
            // of adding to a list.
            ListBuilder<RetornoEnvio>.Build(Resposta("<retorno><erro><cod>3</cod><msg>Senha atual não confere.</msg></erro></retorno>"), "erro", ref retorno);

            Assert.Equal("3", retorno.Status.Codigo);
            Assert.Equal("Senha atual não confere.", retorno.Status.Mensagem);
        }

        [Fact]
        public void Single_form_without_the_element_leaves_the_item_as_it_was()
        {
            RetornoEnvio retorno = new RetornoEnvio();

            // With no erro element the item keeps its defaults, so Status stays null rather than
            // becoming an empty status.
            ListBuilder<RetornoEnvio>.Build(Resposta("<retorno/>"), "erro", ref retorno);

            Assert.Null(retorno.Status);
        }

        /// <summary>
        /// Cases cover punctuated and bare forms, a wrong second check digit, a wrong first check
        /// digit, all digits equal, only nine digits, and empty input.
        /// </summary>
        [Theory]
        [InlineData("529.982.247-25", true)]
        [InlineData("52998224725", true)]
        [InlineData("529.982.247-24", false)]
        [InlineData("529.982.247-15", false)]
        [InlineData("111.111.111-11", false)]
        [InlineData("529.982.247", false)]
        [InlineData("", false)]
        public void IsCpf_checks_both_digits(string cpf, bool valido)
        {
            Assert.Equal(valido, IsCpf(cpf));
        }

        /// <summary>
        /// A leap day passes only in a leap year, day 31 fails in a 30-day month, and other layouts
        /// or single-digit days fail.
        /// </summary>
        [Theory]
        [InlineData("29/02/2024", true)]
        [InlineData("01/12/1980", true)]
        [InlineData("29/02/2023", false)]
        [InlineData("31/04/2024", false)]
        [InlineData("1980-12-01", false)]
        [InlineData("1/12/1980", false)]
        [InlineData("", false)]
        public void IsDate_takes_dd_MM_yyyy_only(string data, bool valida)
        {
            Assert.Equal(valida, IsDate(data));
        }

        /// <summary>
        /// An address needs a local part, an at sign and a dotted domain; lacking any one fails.
        /// </summary>
        [Theory]
        [InlineData("ana.silva@exemplo.com.br", true)]
        [InlineData("ana@exemplo", false)]
        [InlineData("ana exemplo.com", false)]
        [InlineData("@exemplo.com", false)]
        [InlineData("", false)]
        public void ValidarEmail_checks_the_address_form(string email, bool valido)
        {
            Assert.Equal(valido, ValidarEmail(email));
        }

        [Fact]
        public void FormatarCartaoAsterisco_keeps_the_last_four_digits()
        {
            // Sixteen digits become three masked groups of four plus the last four, joined by
            // dots.
            Assert.Equal("****.****.****.3456", FormatarCartaoAsterisco("1234567890123456"));
        }

        [Fact]
        public void IndexOf_finds_the_object_in_a_lazy_sequence()
        {
            object primeiro = new object(), segundo = new object();

            // Select gives a lazy sequence, not an array, so IndexOf must enumerate it; plain
            // objects compare by reference, and the second one sits at index 1.
            Assert.Equal(1, new[] { primeiro, segundo }.Select(o => o).IndexOf(segundo));
        }
    }
}
