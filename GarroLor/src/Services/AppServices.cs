/*
 * Wraps each remote API operation behind a method that builds a request XML string with
 * XMLBuilder, hands it to the platform implementation of IAppServices resolved through
 * Xamarin.Forms DependencyService, and returns that implementation's XmlDocument. Session state
 * comes from Acesso: most requests carry Acesso.Configuracao.Grupo, and many also read fields of
 * the logged-in Acesso.Cliente. Most operations are gated on Acesso.Cliente being non-null. When
 * it is null they return a fresh, empty XmlDocument and make no remote call. Exceptions from
 * building or sending are rethrown with their original stack traces. Disposal only releases the
 * handle field and sets a flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using GarroLor.Interfaces;
using GarroLor.DatabaseModels;
using GarroLor.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GarroLor.Services
{
    /// <summary>
    /// An instance holds no request state of its own; each method reads Acesso at call time, so
    /// results depend on what Acesso holds when the method runs, not when the instance was created.
    /// </summary>
    public class AppServices : IDisposable
    {
        /// <summary>
        /// Set once by Dispose(bool) and never cleared, so every Dispose call after the first
        /// returns at once.
        /// </summary>
        bool _disposed;

        #region Serviços API Remoto

        public XmlDocument GetConfiguracao(string numeroCartao, string urlConfiguracao, string grupoConfiguracao, 
            string urlRedundante1, string grupoRedundante1, string urlRedundante2, string grupoRedundante2, 
            string urlCache = "", string grupoCache = "")
        {
            // Starts empty but is either replaced by the platform result or never returned,
            // because a card of the wrong length throws before the return.
            XmlDocument configuracao = new XmlDocument();
            // All four requests are built before the card is validated, each pairing the same card
            // number with a different group; the cache request uses grupoCache, which is "" when
            // the caller omits it.
            string xmlConfiguracao = XMLBuilder.BuildConfigurationRequest(numeroCartao, grupoConfiguracao);
            string xmlRedundanteCluster1 = XMLBuilder.BuildConfigurationRequest(numeroCartao, grupoRedundante1);
            string xmlRedundanteCluster2 = XMLBuilder.BuildConfigurationRequest(numeroCartao, grupoRedundante2);
            string xmlCache = XMLBuilder.BuildConfigurationRequest(numeroCartao, grupoCache);

            try
            {
                // Only the length is checked, and it must be exactly 16; for example, a 15- or
                // 19-character number takes the ArgumentException branch, while 16 characters of
                // any kind pass.
                if (numeroCartao.Length == 16)
                {
                    // The platform method takes the URLs in the order cache, main, redundant 1,
                    // redundant 2, followed by the request bodies in the same order, which differs
                    // from this method's parameter order, so the two lists must stay aligned if
                    // either changes.
                    configuracao = DependencyService.Get<IAppServices>().GetConfiguracao(numeroCartao, urlCache, urlConfiguracao,
                        urlRedundante1, urlRedundante2, xmlCache, xmlConfiguracao, xmlRedundanteCluster1, xmlRedundanteCluster2);
                }
                else 
                {
                    throw new ArgumentException("Cartão Inválido");
                }

                return configuracao;
            }
            catch (ArgumentException)
            {
                // The bare throw rethrows without wrapping, so callers receive the invalid-card
                // ArgumentException, and any platform exception, with the original type and stack
                // trace.
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The refresh flag defaults to "N" and is passed into the request unchanged.
        /// </summary>
        public XmlDocument GetCliente(Login login, string token, string refresh = "N")
        {
            XmlDocument cliente = new XmlDocument();
            // The request is built before the credential check and reads
            // Acesso.Configuracao.Grupo, so Acesso.Configuracao must already be set even when
            // nothing will be sent.
            string xml = XMLBuilder.BuildLoginRequest(login, token, Acesso.Configuracao.Grupo, refresh);

            try
            {
                // The request is sent only if the card is non-empty and the password is non-null;
                // an empty password string still passes. Otherwise the method returns an empty
                // document whose DocumentElement is null, and callers must allow for that.
                if (login.Cartao.Length > 0 && login.Senha != null)
                {
                    cliente = DependencyService.Get<IAppServices>().GetCliente(xml);
                }

                return cliente;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetCarnes()
        {
            XmlDocument carnes = new XmlDocument();
            // The request string is built only when a client is logged in. The "" placeholder is
            // never sent, because the same check guards the remote call below.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildPaymentCardsRequest(Acesso.Configuracao.Grupo);

            try
            {
                // With no client the method returns the empty document created above and makes no
                // remote call.
                if (Acesso.Cliente != null)
                {
                    carnes = DependencyService.Get<IAppServices>().GetCarnes(xml);
                }

                return carnes;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetParcelasCarne(ParcelasCarne parcelasCarne)
        {
            XmlDocument parcelas = new XmlDocument();

            try
            {
                // This method is gated on the argument rather than on Acesso.Cliente, so a null
                // argument yields an empty document and a non-null one is sent even with no client
                // logged in.
                if(parcelasCarne != null)
                {
                    string xml = XMLBuilder.BuildPaymentCardEntriesRequest(parcelasCarne, Acesso.Configuracao.Grupo);
                    parcelas = DependencyService.Get<IAppServices>().GetParcelasCarne(xml);
                }
                
                return parcelas;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetFaturas()
        {
            XmlDocument faturas = new XmlDocument();
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildInvoicesRequest(Acesso.Configuracao.Grupo);

            try
            {
                if (Acesso.Cliente != null)
                {
                    faturas = DependencyService.Get<IAppServices>().GetFaturas(xml);
                }

                return faturas;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetLancamentos(LancamentosFatura lancamentosFatura)
        {
            XmlDocument lancamentos = new XmlDocument();

            try
            {
                // As in GetParcelasCarne, only the argument's presence decides whether the request
                // is built and sent.
                if (lancamentosFatura != null)
                {
                    string xml = XMLBuilder.BuildInvoicesEntriesRequest(lancamentosFatura, Acesso.Configuracao.Grupo);
                    lancamentos = DependencyService.Get<IAppServices>().GetLancamentos(xml);
                }

                return lancamentos;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetUltimosLancamentos()
        {
            XmlDocument lancamentos = new XmlDocument();
            // The configured day count is a string parsed with int.Parse, so "30" becomes 30,
            // while an empty or non-numeric value throws FormatException. The parse runs only when
            // a client exists, and this statement sits outside the try block.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildLastEntriesRequest(Acesso.Configuracao.Grupo, int.Parse(Acesso.Configuracao.QtdeDiasLancamentos));

            try
            {
                if (Acesso.Cliente != null)
                {
                    lancamentos = DependencyService.Get<IAppServices>().GetUltimosLancamentos(xml);
                }

                return lancamentos;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetPontos()
        {
            XmlDocument pontos = new XmlDocument();
            // Same scheme as GetUltimosLancamentos but with QtdeDiasPontos, which must also hold a
            // base-10 integer string.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildPointsRequest(Acesso.Configuracao.Grupo, int.Parse(Acesso.Configuracao.QtdeDiasPontos));

            try
            {
                if (Acesso.Cliente != null)
                {
                    pontos = DependencyService.Get<IAppServices>().GetPontos(xml);
                }

                return pontos;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetEstados()
        {
            XmlDocument estados = new XmlDocument();
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildStateRequest(Acesso.Configuracao.Grupo);

            try
            {
                if (Acesso.Cliente != null)
                {
                    estados = DependencyService.Get<IAppServices>().GetEstados(xml);
                }

                return estados;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetCidades(string estado)
        {
            XmlDocument cidades = new XmlDocument();
            // The state value is passed to the builder unchanged, with no validation at this
            // level.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildCityRequest(Acesso.Configuracao.Grupo, estado);

            try
            {
                if (Acesso.Cliente != null)
                {
                    cidades = DependencyService.Get<IAppServices>().GetCidades(xml);
                }

                return cidades;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetBairros(int codigoCidade)
        {
            XmlDocument bairros = new XmlDocument();
            // This builder takes the city code before the group, unlike most builders here, which
            // take the group first.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildNneighborhoodRequest(codigoCidade, Acesso.Configuracao.Grupo);

            try
            {
                if (Acesso.Cliente != null)
                {
                    bairros = DependencyService.Get<IAppServices>().GetBairros(xml);
                }

                return bairros;
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        public XmlDocument GetRamosAtividades(int codigoCidade, string nomeBairro)
        {
            XmlDocument ramos = new XmlDocument();
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildIndustryRequest(codigoCidade, nomeBairro , Acesso.Configuracao.Grupo);

            try
            {
                if (Acesso.Cliente != null)
                {
                    ramos = DependencyService.Get<IAppServices>().GetRamosAtividades(xml);
                }

                return ramos;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The three filter flags default to "N" and, like posicao and distancia, are passed
        /// through as strings with no checks.
        /// </summary>
        public XmlDocument GetLojasCredenciadas(string estado, int codigoCidade, string nomeBairro, int codigoRamo, string posicao, 
            string distancia, string apenasAutorizadoApp = "N", string apenasCashBack = "N", string apenasDelivery = "N")
        {
            XmlDocument lojas = new XmlDocument();
            // All nine values are forwarded in the builder's own parameter order, which places the
            // group after distancia.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildStoresRequest(estado, codigoCidade, nomeBairro, codigoRamo, posicao, 
                distancia, Acesso.Configuracao.Grupo, apenasAutorizadoApp, apenasCashBack, apenasDelivery);

            try
            {
               if (Acesso.Cliente != null)
               {
                   lojas = DependencyService.Get<IAppServices>().GetLojasCredenciadas(xml);
               }

                return lojas;
            }
            catch (Exception)
            {
               throw;
            }
        }

        public XmlDocument SendContact(string email, string categoria, string mensagem)
        {
            XmlDocument contact = new XmlDocument();
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildContactRequest(Acesso.Configuracao.Grupo, email, categoria, mensagem);

            try
            {
                if (Acesso.Cliente != null)
                {
                    contact = DependencyService.Get<IAppServices>().SendContact(xml);
                }

                return contact;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendNotificationSMSOption(string opcao)
        {
            XmlDocument notificationSMS = new XmlDocument();
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildNotificationSMSOptionRequest(Acesso.Configuracao.Grupo, opcao);

            try
            {
                if (Acesso.Cliente != null)
                {
                    notificationSMS = DependencyService.Get<IAppServices>().SendNotificationSMSOption(xml);
                }

                return notificationSMS;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendAlterDueDateOption(string opcao)
        {
            XmlDocument dueDate = new XmlDocument();
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildDueDateOptionRequest(Acesso.Configuracao.Grupo, opcao);

            try
            {
                if (Acesso.Cliente != null)
                {
                    dueDate = DependencyService.Get<IAppServices>().SendAlterDueDateOption(xml);
                }

                return dueDate;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendDigitalInvoiceOption(string opcao)
        {
            XmlDocument invoiceDigital = new XmlDocument();
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildDigitalInvoiceOptionRequest(Acesso.Configuracao.Grupo, opcao);

            try
            {
                if (Acesso.Cliente != null)
                {
                    invoiceDigital = DependencyService.Get<IAppServices>().SendDigitalInvoiceOption(xml);
                }

                return invoiceDigital;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendCardCancel(string cartao, string opcao, string segundaVia)
        {
            XmlDocument cardCancel = new XmlDocument();
            // Unlike the read operations, this request is built whether or not a client is logged
            // in, so Acesso.Configuracao must be non-null even when the guard below stops the
            // send.
            string xml = XMLBuilder.BuildCardCancelRequest(Acesso.Configuracao.Grupo, cartao, opcao, segundaVia);

            try
            {
                if (Acesso.Cliente != null)
                {
                    cardCancel = DependencyService.Get<IAppServices>().SendCardCancel(xml);
                }

                return cardCancel;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendBlockCardAccount(string cartao)
        {
            XmlDocument blockCard = new XmlDocument();
            // The request is built unconditionally, as in SendCardCancel, and sent only with a
            // logged-in client.
            string xml = XMLBuilder.BuildBlockCardAccountRequest(Acesso.Configuracao.Grupo, cartao);

            try
            {
                if (Acesso.Cliente != null)
                {
                    blockCard = DependencyService.Get<IAppServices>().SendBlockCardAccount(xml);
                }

                return blockCard;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendUnlockCardAccount(string cartao)
        {
            XmlDocument unlockCard = new XmlDocument();
            // The request is built unconditionally and sent only when Acesso.Cliente is set.
            string xml = XMLBuilder.BuildUnlockAccountRequest(Acesso.Configuracao.Grupo, cartao);

            try
            {
                if (Acesso.Cliente != null)
                {
                    unlockCard = DependencyService.Get<IAppServices>().SendUnlockCardAccount(xml);
                }

                return unlockCard;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendCardUnlock(string cartao, string cpf, string nascimento)
        {
            XmlDocument cardUnlock = new XmlDocument();
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildCardUnlockRequest(Acesso.Configuracao.Grupo, cartao, cpf, nascimento);

            try
            {
                if (Acesso.Cliente != null)
                {
                    cardUnlock = DependencyService.Get<IAppServices>().SendCardUnlock(xml);
                }

                return cardUnlock;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendChangePWD(string cartao, string senhaAtual, string senhaNova)
        {
            XmlDocument pwd = new XmlDocument();
            // Both passwords go into the request as given; nothing here compares them or checks
            // their format.
            string xml = XMLBuilder.BuildSendChangePWDRequest(Acesso.Configuracao.Grupo, cartao, senhaAtual, senhaNova);

            try
            {
                if (Acesso.Cliente != null)
                {
                    pwd = DependencyService.Get<IAppServices>().SendChangePWD(xml);
                }

                return pwd;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendInvoiceByEmail(string sequencialFatura)
        {
            XmlDocument envio = new XmlDocument();
            // Rede and Codigo identify the client's account. The conditional ensures they are read
            // only when Acesso.Cliente exists.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildSendInvoiceByEmailRequest(Acesso.Configuracao.Grupo, Acesso.Cliente.Rede, Acesso.Cliente.Codigo , 
                sequencialFatura);

            try
            {
                if (Acesso.Cliente != null)
                {
                    envio = DependencyService.Get<IAppServices>().SendInvoiceByEmail(xml);
                }

                return envio;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendPurchaseAuthorization(string codigoLoja, string numeroCartao, string qtdeParcelas, string valorAutorizacao, 
            string senha, string flQrCode)
        {
            XmlDocument autorizacao = new XmlDocument();
            // The request is built before the client check, and the amount and installment count
            // stay strings, so any numeric format rules are left to the builder and the remote
            // side.
            string xml = XMLBuilder.BuildPurchaseAuthorizationRequest(Acesso.Configuracao.Grupo, codigoLoja, numeroCartao,  qtdeParcelas,
                valorAutorizacao, senha, flQrCode);

            try
            {
                if (Acesso.Cliente != null)
                {
                    autorizacao = DependencyService.Get<IAppServices>().SendPurchaseAuthorization(xml);
                }

                return autorizacao;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendTransfer(string flag, string valor, string senha, string numeroCartaoDestino)
        {
            XmlDocument transferencia = new XmlDocument();
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildTransferRequest(Acesso.Configuracao.Grupo, Acesso.Cliente.Rede, Acesso.Cliente.Codigo, flag, valor, senha , 
                numeroCartaoDestino);

            try
            {
                if (Acesso.Cliente != null)
                {
                    transferencia = DependencyService.Get<IAppServices>().SendTransfer(xml);
                }

                return transferencia;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendRegistration(string codigoRede, string codigoCliente, string sequencialFatura)
        {
            XmlDocument cadastro = new XmlDocument();
            // The network and client codes come from the caller rather than from Acesso.Cliente,
            // but the request is still sent only when a client is logged in.
            string xml = XMLBuilder.BuildRegistrationRequest(Acesso.Configuracao.Grupo, codigoRede, codigoCliente, 
                sequencialFatura);

            try
            {
                if (Acesso.Cliente != null)
                {
                    cadastro = DependencyService.Get<IAppServices>().SendRegistration(xml);
                }

                return cadastro;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetParcelamentos()
        {
            XmlDocument parcelamento = new XmlDocument();
            // This uses the same builder as GetParcelasAutorizacao but passes an empty store code
            // where that method passes codigoLoja, and the result goes to a different platform
            // method.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildInstallmentListRequest(Acesso.Configuracao.Grupo, Acesso.Cliente.Rede, Acesso.Cliente.Codigo, "");

            try
            {
                if (Acesso.Cliente != null)
                {
                    parcelamento = DependencyService.Get<IAppServices>().GetParcelamentos(xml);
                }

                return parcelamento;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetVencimentos()
        {
            XmlDocument vencimentos = new XmlDocument();
            // The request carries only the group and the client's network and client codes; no
            // date is passed from here.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildChangeDueDateRequest(Acesso.Configuracao.Grupo, Acesso.Cliente.Rede, Acesso.Cliente.Codigo);           

            try
            {
                if (Acesso.Cliente != null)
                {
                    vencimentos = DependencyService.Get<IAppServices>().GetVencimentos(xml);
                }

                return vencimentos;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetParcelasAutorizacao(string codigoLoja)
        {
            XmlDocument parcelamento = new XmlDocument();
            // The store code is the only value that differs from the GetParcelamentos request.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildInstallmentListRequest(Acesso.Configuracao.Grupo, Acesso.Cliente.Rede, Acesso.Cliente.Codigo , codigoLoja);

            try
            {
                if (Acesso.Cliente != null)
                {
                    parcelamento = DependencyService.Get<IAppServices>().GetParcelasAutorizacao(xml);
                }

                return parcelamento;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetAlertas(string numeroCartao, string dataInicial)
        {
            try
            {
                // There is no client check, so this can run before login and needs only
                // Acesso.Configuracao; the platform result is returned directly.
                string xml = XMLBuilder.BuildNotificationSMSRequest(Acesso.Configuracao.Grupo, numeroCartao, dataInicial);
                return DependencyService.Get<IAppServices>().GetAlertas(xml);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetDadosQrCode(string dadosQrCode)
        {
            XmlDocument dadosQr = new XmlDocument();
            // Only the client code and the raw QR payload string are sent; the payload is not
            // parsed here.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildDadosQrCodeRequest(Acesso.Configuracao.Grupo, Acesso.Cliente.Codigo, dadosQrCode);

            try
            {
                if (Acesso.Cliente != null)
                {
                    dadosQr = DependencyService.Get<IAppServices>().GetDadosQrCode(xml);
                }

                return dadosQr;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetDadosBoleto(string codigobarras, string linhadigitavel)
        {
            XmlDocument dadosBoleto = new XmlDocument();
            // The request uses the card number from Acesso.Cliente.Cartao, so a logged-in client
            // must have a non-null Cartao.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildDadosBarCodeRequest(Acesso.Configuracao.Grupo, Acesso.Cliente.Cartao.Numero, codigobarras, linhadigitavel);

            try
            {
                if (Acesso.Cliente != null)
                {
                    dadosBoleto = DependencyService.Get<IAppServices>().GetDadosBoleto(xml);
                }

                return dadosBoleto;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendPaymentBoleto(string sequencialboleto, string id_boleto, string valorBoleto, string senha)
        {
            XmlDocument envio = new XmlDocument();
            // The builder takes the password before the boleto fields, an order that differs from
            // this method's parameters, so a reordering must change both.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildPaymentBarCodeRequest(Acesso.Configuracao.Grupo, Acesso.Cliente.Cartao.Numero, senha, sequencialboleto, id_boleto, valorBoleto);

            try
            {
                if (Acesso.Cliente != null)
                {
                    envio = DependencyService.Get<IAppServices>().SendPaymentBoleto(xml);
                }

                return envio;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendVirtualCardElo(string senha)
        {
            XmlDocument cartaoVirtual = new XmlDocument();
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildVirtualCardElo(Acesso.Configuracao.Grupo, Acesso.Cliente.Cartao.Numero, senha, Acesso.Cliente.Codigo);

            try
            {
                if (Acesso.Cliente != null)
                {
                    cartaoVirtual = DependencyService.Get<IAppServices>().SendVirtualCardElo(xml);
                }

                return cartaoVirtual;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendGetDadosPix(string tipochavePix, string chavePix, string valorPix)
        {
            XmlDocument cartaoPix = new XmlDocument();
            // This request takes the key type, key and amount but no password. SendPaymentPix
            // below takes the same three values plus senha.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildGetdadosPix(Acesso.Configuracao.Grupo, Acesso.Cliente.Cartao.Numero, tipochavePix, chavePix, valorPix);

            try
            {
                if (Acesso.Cliente != null)
                {
                    cartaoPix = DependencyService.Get<IAppServices>().SendGetDadosPix(xml);
                }

                return cartaoPix;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendPaymentPix(string tipochavePix, string chavePix, string valorPix, string senha)
        {
            XmlDocument cartaoPix = new XmlDocument();
            // The builder order is group, card number, password, then the Pix fields, which
            // differs from this method's parameter order.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildPaymentPix(Acesso.Configuracao.Grupo, Acesso.Cliente.Cartao.Numero, senha, tipochavePix, chavePix, valorPix);

            try
            {
                if (Acesso.Cliente != null)
                {
                    cartaoPix = DependencyService.Get<IAppServices>().SendPaymentPix(xml);
                }

                return cartaoPix;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument GetDadosMultiSaldo()
        {
            XmlDocument dadosMultiSaldo = new XmlDocument();
            // The request identifies the client by code only, with no card number.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildDadosMultiSaldoRequest(Acesso.Configuracao.Grupo, Acesso.Cliente.Codigo);

            try
            {
                if (Acesso.Cliente != null)
                {
                    dadosMultiSaldo = DependencyService.Get<IAppServices>().GetDadosMultiSaldo(xml);
                }

                return dadosMultiSaldo;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendMultiSaldoTransfer(string valorTransferencia, string codigoOrigem, string codigoDestino)
        {
            XmlDocument cartaoVirtual = new XmlDocument();
            // The amount and both codes are forwarded as strings in the order value, origin,
            // destination.
            string xml = Acesso.Cliente == null ? "" : XMLBuilder.BuildTransferMultiSaldo(Acesso.Configuracao.Grupo, Acesso.Cliente.Codigo, valorTransferencia, codigoOrigem, codigoDestino);

            try
            {
                if (Acesso.Cliente != null)
                {
                    // The platform method is named SendTransferMultiSaldo, not
                    // SendMultiSaldoTransfer.
                    cartaoVirtual = DependencyService.Get<IAppServices>().SendTransferMultiSaldo(xml);
                }

                return cartaoVirtual;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument ValidateLogin(string numeroCartao, string senhaCartao)
        {
            try
            {
                // There is no client check, so credentials can be validated before Acesso.Cliente
                // is set; only Acesso.Configuracao is required.
                string xml = XMLBuilder.BuildValidationLoginRequest(Acesso.Configuracao.Grupo, numeroCartao, senhaCartao);
                return DependencyService.Get<IAppServices>().ValidateLogin(xml);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SendDataSynchronization(string token, string version)
        {
            // There is no guard here. The method reads Acesso.Cliente.Codigo directly, so a client
            // must already be logged in. This line sits outside the try block, and any exception
            // still reaches the caller.
            string xml = XMLBuilder.BuildSynchronizationRequest(Acesso.Configuracao.Grupo, Acesso.Cliente.Codigo, token, version);

            try
            {
                // The method returns nothing, so whatever the platform method yields is not
                // inspected here.
                DependencyService.Get<IAppServices>().SendDataSynchronization(xml);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendDataRegisterApp(string version)
        {
            try
            {
                // As with synchronization, Acesso.Cliente must be set, because its Codigo is read
                // without a check.
                string xml = XMLBuilder.BuildAcceptRegisterApp(Acesso.Configuracao.Grupo, Acesso.Cliente.Codigo, version);
                return DependencyService.Get<IAppServices>().SendRegisterAcceptApp(xml);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XmlDocument SendError(string tipo, string error, string page, string method, string version)
        {
            XmlDocument envio = new XmlDocument();
            string grupo = "";

            try
            {
                // Errors are reported only while a client is logged in. Otherwise the empty
                // document is returned and nothing is sent.
                if (Acesso.Cliente != null)
                {
                    // The fallback applies only when the configured group is exactly the empty
                    // string; a null group is passed through to the builder unchanged.
                    if (Acesso.Configuracao.Grupo == "")
                    {
                        // The group falls back to the value in the app resources' Parametros, so
                        // an error raised before configuration is filled can still carry a group.
                        grupo = Resources.Resources.Parametros.Grupo;
                    }
                    else
                    {
                        grupo = Acesso.Configuracao.Grupo;
                    }

                    string xml = XMLBuilder.BuildErrorRequest(grupo, tipo, error, page, method, version);
                    envio = DependencyService.Get<IAppServices>().SendError(xml);
                }

                return envio;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Dispose

        public void Dispose()
        {
            // Passes true so the managed handle is released; SuppressFinalize then tells the
            // garbage collector that this object needs no finalization pass.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The handle is created over IntPtr.Zero and owns nothing (on Linux, 0 is the descriptor
        /// of stdin, which an owning handle would close). Disposing it is the only cleanup this class does.
        /// </summary>
        SafeHandle _handle = new Microsoft.Win32.SafeHandles.SafeFileHandle(IntPtr.Zero, false);

        /// <summary>
        /// The first call does the work and sets _disposed, and later calls return at once. The
        /// only caller shown passes true.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Runs only on the disposing path, because releasing another managed object is
                // valid only when called from Dispose rather than from finalization.
                _handle.Dispose();
            }

            // The flag is set after the release, so if _handle.Dispose throws, the object stays
            // not disposed and a later call tries again.
            _disposed = true;
        }

        #endregion
    }
}
