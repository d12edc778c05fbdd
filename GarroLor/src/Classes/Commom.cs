/*
 * Static helpers shared across the app: navigation to the login, greeting, saved-card, card-edit
 * and other-service pages, loading a card's configuration and client record from AppServices into
 * the static Acesso state, and toast, alert, vibration, connectivity and error-report utilities.
 * The greeting routes build a Cartao from a stored DatabaseModels.Login, call
 * RecuperarConfiguracoes and then GetCliente, navigate to GreetingPage, and open PdfAcceptPage
 * when the loaded client has a PDF file name. Failures on that path come back as
 * ArgumentException, which goes straight to GoLoginPageFromError, or as other exceptions, which
 * are first reported through SendErrorCompleted. Session data lives in Acesso, and GoToLoginPage
 * and GoLoginPageFromError clear the same set of its fields before leaving. The navigation methods
 * are async void, so callers cannot await them or see when navigation finishes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using GarroLor.Resources;
using GarroLor.Models;
using Acr.UserDialogs;
using System.Text.RegularExpressions;
using Prism.Navigation;
using GarroLor.Database;
using GarroLor.ViewModels;
using System.Threading.Tasks;
using Plugin.Vibrate;
using Plugin.Connectivity;
using Prism.Services;
using Plugin.Fingerprint;
using GarroLor.Services;
using GarroLor.Interfaces;
namespace GarroLor.Classes
{
    public static class Commom
    {
        #region declaração

        /// <summary>
        /// Read only by the catch block of the Cartao overload of GoToLoginPage, which goes back
        /// through this service rather than through the navigationService argument.
        /// </summary>
        public static INavigationService _navigationService { get; set; }

        /// <summary>
        /// One shared store of saved logins, used for the GetLogin overloads, DeleteLogin and
        /// GetCount.
        /// </summary>
        private static readonly DataAccess _dataAccess = new DataAccess();
        /// <summary>
        /// One shared service client for configuration, client and error-report calls.
        /// </summary>
        private static AppServices _services = new AppServices();
        /// <summary>
        /// Read once from the resource parameters when the type initializes, then used to tag error
        /// reports.
        /// </summary>
        private static string _appVersion = Resources.Resources.Parametros.Versao;
        /// <summary>
        /// Starts empty. It is appended to the version in error reports and logged as the platform
        /// by SendErrorCompleted.
        /// </summary>
        private static string _currentPlatform = string.Empty;
        private static string _loadingMessage = Resources.Resources.Parametros.Loading;
        private static string _noInternetTitle = Resources.Resources.Parametros.NoInternetTitle;
        private static string _noInternetMessage = Resources.Resources.Parametros.NoInternetMessage;
        /// <summary>
        /// A new DigitalPrint is created each time GoToOtherServices finds biometrics enabled.
        /// </summary>
        private static DigitalPrint _digitalPrint;
        /// <summary>
        /// DoIReachHost derives the host name to probe from this URL.
        /// </summary>
        private static string _urlConfiguracao = Resources.Resources.Parametros.UrlConfiguracao;

        #endregion

        #region Navegações
        /// <summary>
        /// Chooses the parameters from the login. A null login sends "login" null. A login whose
        /// Senha is exactly "" also sends "digitalprint" true. Any other login is sent as is. All
        /// three cases set "logged" true. It then clears the session and resets the stack to
        /// LoginPage under NavigationMenuPage.
        /// </summary>
        public static async void GoToLoginPage(INavigationService navigationService, DatabaseModels.Login login = null)
        {
            // This initial value is always replaced by one of the three branches below.
            NavigationParameters navigationParams = new NavigationParameters();

            if (login == null)
            {
                navigationParams = new NavigationParameters
                {
                    { "login", null },
                    { "logged",true}
                };
            }
            else if (login.Senha == "")
            {
                navigationParams = new NavigationParameters
                {
                    { "login", login },
                    { "logged",true},
                    { "digitalprint",true},
                };
            }
            else
            {
                navigationParams = new NavigationParameters
                {
                    { "login", login },
                    { "logged",true}
                };
            }
            // Clears the same Acesso fields that GoLoginPageFromError clears, so no data from the
            // previous card survives the return to login. Keep the two lists matched when Acesso
            // gains session state.
            Acesso.Cliente = null;
            Acesso.Configuracao = null;
            Acesso.Lancamentos = null;
            Acesso.Pontos = null;
            Acesso.LojasCredenciadas = null;
            Acesso.ParcelasCarne = null;
            Acesso.InvoicesVisible = false;
            Acesso.LastEntriesVisible = false;
            Acesso.PointsVisible = false;
            Acesso.OtherServicesVisible = false;
            Acesso.PaymentCardsVisible = false;
            Acesso.StoresVisible = false;
            Acesso.WhatsAppInstalled = false;
            await navigationService.NavigateAsync("app:///NavigationMenuPage/LoginPage", navigationParams);
        }

        /// <summary>
        /// Pushes LoginPage relative to the current page, with the card under "cartao". On Android
        /// this runs inside a loading dialog and first waits 100 ms, which gives the dialog time to
        /// show. Other platforms navigate at once.
        /// </summary>
        public static async void GoToLoginPage(INavigationService navigationService, Cartao cartao)
        {
            try
            {
                NavigationParameters navigationParams;
                if (Device.RuntimePlatform == "Android")
                {
                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    {
                        await Task.Delay(100);
                        navigationParams = new NavigationParameters
                        {
                            { "cartao", cartao }
                        };
                        await navigationService.NavigateAsync("LoginPage", navigationParams);
                   }
                }
                else
                {
                    navigationParams = new NavigationParameters
                    {
                        { "cartao", cartao }
                    };
                    await navigationService.NavigateAsync("LoginPage", navigationParams);
                }
            }
            catch (Exception ex)
            {
                RedToast("Não foi possível redirecionar para a tela de login - " + ex.Message + ".");
                await _navigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// Finds the login first. With no parameters it uses the parameterless GetLogin. Otherwise
        /// it reads the Cartao under "cartao" and looks the login up by that card's number and
        /// password. The loading flag only decides whether the configuration and client calls run
        /// under a loading dialog; both branches do the same work.
        /// </summary>
        public static async void GoToGreetingPage(INavigationService navigationService, bool loading = false, NavigationParameters navigationParams = null)
        {
            DatabaseModels.Login login;
            Cartao cartao;
            if (navigationParams == null)
            {
                login = _dataAccess.GetLogin();
            }
            else
            {
                cartao = navigationParams.GetValue<Cartao>("cartao");
                login = _dataAccess.GetLogin(cartao.Numero, cartao.Senha);
            }

            try
            {
                if (loading)
                {
                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    {
                        // NumeroReduzido keeps the last four characters, so a card
                        // "1234567890123456" gives "3456". A card number shorter than four
                        // characters makes Substring throw, which the general catch reports.
                        cartao = new Cartao
                        {
                            Numero = login.Cartao,
                            NumeroReduzido = login.Cartao.Substring(login.Cartao.Length - 4, 4),
                            Senha = login.Senha,
                            Grupo = login.Grupo
                        };
                        await Task.Delay(100);
                        // The order is the same on every greeting path: configuration first, then
                        // client. Either call throws on a rejected card, which skips the
                        // navigation below.
                        RecuperarConfiguracoes(cartao);
                        GetCliente(cartao, login);
                    }
                }
                else
                {
                    cartao = new Cartao
                    {
                        Numero = login.Cartao,
                        NumeroReduzido = login.Cartao.Substring(login.Cartao.Length - 4, 4),
                        Senha = login.Senha,
                        Grupo = login.Grupo
                    };
                    RecuperarConfiguracoes(cartao);
                    GetCliente(cartao, login);
                }
                // Parameters passed in by the caller are forwarded unchanged, still holding
                // "cartao". Only this default set adds "refresh", "login" and "logged".
                if (navigationParams == null)
                {
                    navigationParams = new NavigationParameters
                    {
                        { "refresh", "N" },
                        { "login", login },
                        { "logged",true}
                    };
                }
                // Always goes to GreetingPage first. If the client record names a PDF file, a
                // second absolute navigation then replaces the stack with PdfAcceptPage, using the
                // same parameters.
                await navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage", navigationParams);
                if (!string.IsNullOrEmpty(Acesso.Cliente.NomeArquivoPdfAceite))
                {
                    await navigationService.NavigateAsync("app:///NavigationPage/PdfAcceptPage", navigationParams);
                }
            }
            catch (ArgumentException aex)
            {
                GoLoginPageFromError(navigationService, aex.Message);
            }
            catch (Exception ex)
            {
                SendErrorCompleted("App", "GoToGreetingPage", _appVersion + " - " + _currentPlatform, ex);
                GoLoginPageFromError(navigationService, ex.Message);
            }
        }

        /// <summary>
        /// Checks the network before loading anything. It first tests the device connection, then
        /// whether the configuration host answers. Unlike the other overload, it passes the
        /// caller's Cartao, not one rebuilt from the login, to RecuperarConfiguracoes and
        /// GetCliente.
        /// </summary>
        public static async void GoToGreetingPage(INavigationService navigationService, Cartao cartao)
        {
            try
            {
                using (UserDialogs.Instance.Loading(_loadingMessage))
                {
                    await Task.Delay(100);
                    bool rede = DoIHaveConnection();
                    bool link = await DoIReachHost();
                    // link.Equals(false) is the same test as !link. Failing either check shows the
                    // no-internet alert and stops without navigating.
                    if (!rede || link.Equals(false))
                    {
                        AlertLogin(_noInternetTitle, _noInternetMessage);
                        // Returning here leaves the using block, which closes the loading dialog
                        // after the alert has been queued.
                        return;
                    }
                }
                // Looks up the saved login by the card's number and password. The result goes to
                // GetCliente and into the navigation parameters.
                DatabaseModels.Login login = _dataAccess.GetLogin(cartao.Numero, cartao.Senha);
                using (UserDialogs.Instance.Loading(_loadingMessage))
                {
                    await Task.Delay(100);
                    RecuperarConfiguracoes(cartao);
                    GetCliente(cartao, login);
                }
                NavigationParameters navigationParams = new NavigationParameters
                {
                    { "login", login },
                    { "logged",true}
                };
                await navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage", navigationParams);
                if (!string.IsNullOrEmpty(Acesso.Cliente.NomeArquivoPdfAceite))
                {
                    await navigationService.NavigateAsync("app:///NavigationPage/PdfAcceptPage", navigationParams);
                }
            }
            catch (ArgumentException aex)
            {
                GoLoginPageFromError(navigationService, aex.Message);
            }
            catch (Exception ex)
            {
                SendErrorCompleted("App", "GoToGreetingPage", _appVersion + " - " + _currentPlatform, ex);
                GoLoginPageFromError(navigationService, ex.Message);
            }
        }

        /// <summary>
        /// Turns each saved login into a Cartao, copying Nome into NomeInterno along with the Saved
        /// flag. It passes the list as "cartoes" and resets the stack to SavedCardsLoginPage. An
        /// empty list still navigates, with an empty "cartoes". The loading flag only wraps the
        /// conversion loop in a dialog.
        /// </summary>
        public static async void GoToListCards(INavigationService navigationService, List<DatabaseModels.Login> logins, bool loading)
        {
            List<Cartao> cartadeCredito = new List<Cartao>();
            try
            {
                if (loading)
                {
                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    {
                        for (int i = 0; i < logins.Count; i++)
                        {
                            Cartao cartao = new Cartao
                            {
                                Numero = logins[i].Cartao,
                                NumeroReduzido = logins[i].Cartao.Substring(logins[i].Cartao.Length - 4, 4),
                                Senha = logins[i].Senha,
                                Grupo = logins[i].Grupo,
                                NomeInterno = logins[i].Nome,
                                Saved = logins[i].Saved
                            };
                            cartadeCredito.Add(cartao);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < logins.Count; i++)
                    {
                        Cartao cartao = new Cartao
                        {
                            Numero = logins[i].Cartao,
                            NumeroReduzido = logins[i].Cartao.Substring(logins[i].Cartao.Length - 4, 4),
                            Senha = logins[i].Senha,
                            Grupo = logins[i].Grupo,
                            NomeInterno = logins[i].Nome,
                            Saved = logins[i].Saved
                        };
                        cartadeCredito.Add(cartao);
                    }
                }
                NavigationParameters navigationParams = new NavigationParameters
                {
                    { "cartoes",cartadeCredito }
                };
                await navigationService.NavigateAsync("app:///NavigationPage/SavedCardsLoginPage", navigationParams);
            }
            catch (ArgumentException aex)
            {
                GoLoginPageFromError(navigationService, aex.Message);
            }
            catch (Exception ex)
            {
                SendErrorCompleted("App", "GoToListCards", _appVersion + " - " + _currentPlatform, ex);
                GoLoginPageFromError(navigationService, ex.Message);
            }
        }

        /// <summary>
        /// Pushes AddEditCardsPage relative to the current page, with the card and "action" set to
        /// "edit".
        /// </summary>
        public static async void GoToEditionCards(INavigationService navigationService, Cartao cartao)
        {
            try
            {
                NavigationParameters navigationParams = new NavigationParameters
                {
                    { "cartao", cartao },
                    { "action", "edit" }
                };
                await navigationService.NavigateAsync("AddEditCardsPage", navigationParams);
            }
            catch (ArgumentException aex)
            {
                GoLoginPageFromError(navigationService, aex.Message);
            }
            catch (Exception ex)
            {
                SendErrorCompleted("App", "GoToGreetingPage", _appVersion + " - " + _currentPlatform, ex);
                GoLoginPageFromError(navigationService, ex.Message);
            }
        }

        /// <summary>
        /// When the "Biometria" preference is true (it defaults to false), navigation is handed to
        /// DigitalPrint.TratarVisualizacaoOtherServices along with the page name. Otherwise the
        /// method pushes viewpage directly.
        /// </summary>
        public static async void GoToOtherServices(INavigationService navigationService, string viewpage)
        {
            try
            {
                if (Xamarin.Essentials.Preferences.Get("Biometria", false))
                {
                    _digitalPrint = new DigitalPrint();
                    _digitalPrint.TratarVisualizacaoOtherServices(navigationService, viewpage);
                }
                else
                {
                    await navigationService.NavigateAsync(viewpage);
                }                
            }
            catch (ArgumentException aex)
            {
                GoLoginPageFromError(navigationService, aex.Message);
            }
            catch (Exception ex)
            {
                SendErrorCompleted("App", "GoToGreetingPage", _appVersion + " - " + _currentPlatform, ex);
                GoLoginPageFromError(navigationService, ex.Message);
            }
        }
        #endregion

        #region ChamadaServiçoCartõe
        /// <summary>
        /// Asks the service for this card's configuration. It sends the card number, the main URL
        /// and group, two fallback URL and group pairs, and two empty strings. The XML root becomes
        /// a Configuracao stored in Acesso.Configuracao before it is checked, so a rejected result
        /// stays there until the session is cleared.
        /// </summary>
        public static void RecuperarConfiguracoes(Cartao cartao)
        {
            string versao = Resources.Resources.Parametros.Versao;
            string urlConf = Resources.Resources.Parametros.UrlConfiguracao;
            string grupoConf = Resources.Resources.Parametros.GrupoConfiguracao;
            string urlReserva1 = Resources.Resources.Parametros.UrlRedundante1;
            string grupoReserva1 = Resources.Resources.Parametros.GrupoRedundante1;
            string urlReserva2 = Resources.Resources.Parametros.UrlRedundante2;
            string grupoReserva2 = Resources.Resources.Parametros.GrupoRedundante2;
            try
            {
                Acesso.Configuracao = new Configuracao(_services.GetConfiguracao(
                                                                     cartao.Numero
                                                                   , urlConf
                                                                   , grupoConf
                                                                   , urlReserva1
                                                                   , grupoReserva1
                                                                   , urlReserva2
                                                                   , grupoReserva2
                                                                   , ""
                                                                   , "").DocumentElement);

                // A result with an empty Grupo or Url counts as a rejected card.
                if (Acesso.Configuracao == null || Acesso.Configuracao.Grupo.Length == 0 || Acesso.Configuracao.Url.Length == 0)
                {
                    string mensagem;
                    // The service message is used only when Status.Codigo is not "0" and the
                    // message is longer than two characters. For example, Codigo "0" or a message
                    // such as "OK" falls back to the fixed text.
                    if (Acesso.Configuracao.Status.Codigo != "0" && Acesso.Configuracao.Status.Mensagem.Length > 2)
                    {
                        mensagem = Acesso.Configuracao.Status.Mensagem;
                    }
                    else
                    {
                        mensagem = "Cartão Inválido ou Inexistente";
                    }
                    // Deletes the saved login for this card number, if there is one, before
                    // throwing. GoLoginPageFromError then counts saved logins after this delete,
                    // which can change whether it opens LoginPage or SavedCardsLoginPage.
                    DatabaseModels.Login login = _dataAccess.GetLogin(cartao.Numero);
                    if (login != null) { _dataAccess.DeleteLogin(login); }
                    throw new ArgumentException(mensagem);
                }

            }
            catch (ArgumentException aex)
            {
                // Wraps the rejection in an ArgumentException with a generic message and keeps the
                // service message as InnerException. Callers that show aex.Message therefore
                // display the generic text.
                throw new ArgumentException("Erro na recuperação das configurações", aex);
            }
            catch (Exception ex)
            {
                // Any other failure is reported with the bare version string, without the platform
                // suffix used elsewhere, and then rethrown wrapped in a plain Exception.
                SendErrorCompleted("App", "RecuperarConfiguracoes", versao, ex);
                throw new Exception("Erro na recuperação das configurações", ex);
            }
        }

        /// <summary>
        /// Loads the client for the login. It sends the stored push token, or an empty string when
        /// there is none, plus the flag "N", and stores the parsed Cliente in Acesso.Cliente before
        /// checking it. A Status.Codigo other than "0" throws an ArgumentException, so
        /// Acesso.Cliente keeps the rejected record.
        /// </summary>
        public static void GetCliente(Cartao cartao, DatabaseModels.Login login)
        {
            try
            {
                string token = Acesso.TokenNotification ?? "";
                Acesso.Cliente = new Cliente(_services.GetCliente(login, token, "N").DocumentElement);
                if (Acesso.Cliente != null)
                {
                    if (Acesso.Cliente.Status.Codigo != "0")
                    {
                        string mensagem;
                        if (Acesso.Cliente.Status.Codigo != "0" && Acesso.Cliente.Status.Mensagem.Length > 2)
                        {
                            mensagem = Acesso.Cliente.Status.Mensagem;
                        }
                        else
                        {
                            // Used when the service message has two or fewer characters.
                            mensagem = "Cartão inválido";
                        }
                        throw new ArgumentException(mensagem);
                    }
                    else
                    {
                        // On success, attaches the caller's Cartao to the client and copies the
                        // login's Nome into it. This changes the Cartao object the caller passed
                        // in.
                        Acesso.Cliente.Cartao = cartao;
                        Acesso.Cliente.Cartao.NomeInterno = login.Nome;
                    }
                }
                else
                {
                    string mensagem = string.Empty;
                    if (Acesso.Cliente != null)
                    {
                        mensagem = (Acesso.Cliente.Status.Codigo != "0" && Acesso.Cliente.Status.Mensagem.Length > 2 ? Acesso.Cliente.Status.Mensagem : "Cliente Inválido ou Inexistente");
                    }
                    else
                    {
                        mensagem = "Cliente Inválido ou Inexistente";
                    }
                    throw new ArgumentException(mensagem);
                }
            }
            catch (ArgumentException aex)
            {
                // Rejections are reported too, unlike in RecuperarConfiguracoes. They are rethrown
                // as a new ArgumentException that carries only the message, so callers see the
                // service text directly.
                SendErrorCompleted("App", "GetCliente", _appVersion + " - " + _currentPlatform, aex);
                throw new ArgumentException(aex.Message);
            }
            catch (Exception ex)
            {
                SendErrorCompleted("App", "GetCliente", _appVersion + " - " + _currentPlatform, ex);
                throw new Exception("Erro na recuperação do cliente", ex);
            }
        }
        #endregion

        #region Toasts 
        /// <summary>
        /// Sends the user back to login after a failure. It passes "loggederror" and the message,
        /// and clears the same Acesso fields as GoToLoginPage. Zero or one saved login opens
        /// LoginPage. Two or more open SavedCardsLoginPage. Both reset the stack under
        /// NavigationPage, not under NavigationMenuPage as GoToLoginPage does.
        /// </summary>
        public async static void GoLoginPageFromError(INavigationService navigationService, string mensagem)
        {
            NavigationParameters navigationParams = new NavigationParameters
            {
                { "login", null },
                { "loggederror",true},
                { "mensagem",mensagem }
            };
            Acesso.Cliente = null;
            Acesso.Configuracao = null;
            Acesso.Lancamentos = null;
            Acesso.Pontos = null;
            Acesso.LojasCredenciadas = null;
            Acesso.ParcelasCarne = null;
            Acesso.InvoicesVisible = false;
            Acesso.LastEntriesVisible = false;
            Acesso.PointsVisible = false;
            Acesso.OtherServicesVisible = false;
            Acesso.PaymentCardsVisible = false;
            Acesso.StoresVisible = false;
            Acesso.WhatsAppInstalled = false;
            if (_dataAccess.GetCount() <= 1)
            {
                await navigationService.NavigateAsync("app:///NavigationPage/LoginPage", navigationParams);
            }
            else
            {
                await navigationService.NavigateAsync("app:///NavigationPage/SavedCardsLoginPage", navigationParams);
            }
        }

        /// <summary>
        /// Shows a red toast at the bottom for 3 seconds with the info icon, then vibrates using
        /// Vibrate's default length.
        /// </summary>
        public static void RedToast(string mensagem)
        {
            ToastConfig config = new ToastConfig(mensagem)
            {
                Position = ToastPosition.Bottom,
                Duration = TimeSpan.FromMilliseconds(3000),
                BackgroundColor = System.Drawing.Color.Red,
                Icon = "ic_info_white_18dp.png"
            };
            UserDialogs.Instance.Toast(config);
            Vibrate();
        }

        /// <summary>
        /// Uses the service message only when it is longer than tamanho, and otherwise uses the
        /// backup. With the default of 0, any non-empty message wins. With tamanho 2, "OK" falls
        /// back. A null mensagemDoServico throws when its Length is read.
        /// </summary>
        public static void RedToast(string mensagemDoServico, string mensagemBackup, int tamanho = 0)
        {
            string mensagem;
            if (mensagemDoServico.Length > tamanho)
            {
                mensagem = mensagemDoServico;
            }
            else
            {
                mensagem = mensagemBackup;
            }
            ToastConfig config = new ToastConfig(mensagem)
            {
                Position = ToastPosition.Bottom,
                Duration = TimeSpan.FromMilliseconds(3000),
                BackgroundColor = System.Drawing.Color.Red,
                Icon = "ic_info_white_18dp.png"
            };
            UserDialogs.Instance.Toast(config);
            Vibrate();
        }

        /// <summary>
        /// Same as RedToast but with an orange background. It also vibrates.
        /// </summary>
        public static void OrangeToast(string mensagem)
        {
            ToastConfig config = new ToastConfig(mensagem)
            {
                Position = ToastPosition.Bottom,
                Duration = TimeSpan.FromMilliseconds(3000),
                BackgroundColor = System.Drawing.Color.Orange,
                Icon = "ic_info_white_18dp.png"
            };
            UserDialogs.Instance.Toast(config);
            Vibrate();
        }

        /// <summary>
        /// Picks the message with the same length rule as the RedToast overload, then shows it in
        /// orange and vibrates.
        /// </summary>
        public static void OrangeToast(string mensagemDoServico, string mensagemBackup, int tamanho = 0)
        {
            string mensagem;
            if (mensagemDoServico.Length > tamanho)
            {
                mensagem = mensagemDoServico;
            }
            else
            {
                mensagem = mensagemBackup;
            }
            ToastConfig config = new ToastConfig(mensagem)
            {
                Position = ToastPosition.Bottom,
                Duration = TimeSpan.FromMilliseconds(3000),
                BackgroundColor = System.Drawing.Color.Orange,
                Icon = "ic_info_white_18dp.png"
            };
            UserDialogs.Instance.Toast(config);
            Vibrate();
        }

        /// <summary>
        /// Green toast with the check icon. Unlike the red and orange toasts, it does not vibrate.
        /// </summary>
        public static void GreenToast(string mensagem)
        {
            ToastConfig config = new ToastConfig(mensagem)
            {
                Position = ToastPosition.Bottom,
                Duration = TimeSpan.FromMilliseconds(3000),
                BackgroundColor = System.Drawing.Color.Green,
                Icon = "ic_check_circle_white_18dp.png"
            };
            UserDialogs.Instance.Toast(config);
        }

        /// <summary>
        /// Picks the message with the same length rule as the other toast overloads. It does not
        /// vibrate.
        /// </summary>
        public static void GreenToast(string mensagemDoServico, string mensagemBackup, int tamanho = 0)
        {
            string mensagem;
            if (mensagemDoServico.Length > tamanho)
            {
                mensagem = mensagemDoServico;
            }
            else
            {
                mensagem = mensagemBackup;
            }
            ToastConfig config = new ToastConfig(mensagem)
            {
                Position = ToastPosition.Bottom,
                Duration = TimeSpan.FromMilliseconds(3000),
                BackgroundColor = System.Drawing.Color.Green,
                Icon = "ic_check_circle_white_18dp.png"
            };
            UserDialogs.Instance.Toast(config);
        }

        /// <summary>
        /// Shows a single-button alert labelled "Fechar" through UserDialogs. The call is not
        /// awaited, so the method returns while the alert is still open.
        /// </summary>
        public static void AlertLogin(string titulo, string mensagemDoServico)
        {
            AlertConfig alert = new AlertConfig();
            alert.SetOkText("Fechar");
            alert.SetMessage(mensagemDoServico);
            alert.SetTitle(titulo);
            UserDialogs.Instance.Alert(alert);
        }

        /// <summary>
        /// Builds the same alert as AlertLogin.
        /// </summary>
        public static void Alert(string titulo, string mensagemDoServico)
        {
            AlertConfig alert = new AlertConfig();
            alert.SetOkText("Fechar");
            alert.SetMessage(mensagemDoServico);
            alert.SetTitle(titulo);
            UserDialogs.Instance.Alert(alert);
        }

        /// <summary>
        /// Uses the service message when it is longer than two characters, and the backup
        /// otherwise. On iOS it shows the message through the Prism dialog service under the fixed
        /// title "Atenção", ignoring titulo. On Android it uses UserDialogs with titulo. Other
        /// platforms show nothing.
        /// </summary>
        public static void Alert(string titulo, string mensagemDoServico, string mensagemBackup, IPageDialogService dialogService)
        {
            AlertConfig alert = new AlertConfig();
            string mensagem;
            if (mensagemDoServico.Length > 2)
            {
                mensagem = mensagemDoServico;
            }
            else
            {
                mensagem = mensagemBackup;
            }
            alert.SetOkText("Fechar");
            alert.SetMessage(mensagem);
            alert.SetTitle(titulo);
            if (Device.RuntimePlatform == "iOS")
            {
                dialogService.DisplayAlertAsync("Atenção", mensagem, "Fechar");
            }
            else if (Device.RuntimePlatform == "Android")
            {
                UserDialogs.Instance.Alert(alert);
            }
        }

        /// <summary>
        /// Splits by platform like the overload above, but passes titulo on both. The iOS dialog
        /// task is not awaited.
        /// </summary>
        public static void Alert(string titulo, string mensagem, IPageDialogService dialogService)
        {
            AlertConfig alert = new AlertConfig();
            alert.SetOkText("Fechar");
            alert.SetMessage(mensagem);
            alert.SetTitle(titulo);
            if (Device.RuntimePlatform == "iOS")
            {
                dialogService.DisplayAlertAsync(titulo, mensagem, "Fechar");
            }
            else if (Device.RuntimePlatform == "Android")
            {
                UserDialogs.Instance.Alert(alert);
            }
        }

        /// <summary>
        /// Has no title on Android. On iOS it uses the fixed title "Atenção".
        /// </summary>
        public static void Alert(string mensagem, IPageDialogService dialogService)
        {
            AlertConfig alert = new AlertConfig();
            alert.SetOkText("Fechar");
            alert.SetMessage(mensagem);
            if (Device.RuntimePlatform == "iOS")
            {
                dialogService.DisplayAlertAsync("Atenção", mensagem, "Fechar");
            }
            else if (Device.RuntimePlatform == "Android")
            {
                UserDialogs.Instance.Alert(alert);
            }
        }
        #endregion

        #region AUXILIARES

        /// <summary>
        /// On Android, vibrates for the given number of milliseconds (500 by default). On every
        /// other platform it vibrates for one second, whatever value is passed.
        /// </summary>
        public static void Vibrate(long miliseconds = 500)
        {
            if (Device.RuntimePlatform == "Android")
            {
                CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(miliseconds));
            }
            else
            {
                Xamarin.Essentials.Vibration.Vibrate(TimeSpan.FromSeconds(1));
            }
        }

        /// <summary>
        /// Builds a framed text report with the version, page, method, platform, message, full
        /// inner exception and stack trace. It sends this report with the exception's type name
        /// through SendError. If building or sending fails, a second SendError is sent under "Erro
        /// Extremo" with the new exception's message. That second call is outside any try, so its
        /// own failure reaches the caller.
        /// </summary>
        public static void SendErrorCompleted(string page, string method, string version, Exception exception)
        {
            StringBuilder sb = new StringBuilder();
            System.Xml.XmlCDataSection cData = null;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            try
            {
                sb.AppendLine("==========================================================");
                sb.AppendLine("- Versão............ - " + version);
                sb.AppendLine("- Pagina............ - " + page);
                sb.AppendLine("- Metodo............ - " + method);
                sb.AppendLine("- Plataforma........ - " + Commom._currentPlatform);
                sb.AppendLine("- Mensagem de Erro.. - " + exception.Message);
                if (exception.InnerException != null)
                    sb.AppendLine("- InnerException - " + exception.InnerException.ToString());
                if (exception.StackTrace != null)
                {
                    // Placing the stack trace in a CDATA section means OuterXml writes it as
                    // <![CDATA[...]]>, so its angle brackets and ampersands stay literal inside
                    // the report.
                    cData = doc.CreateCDataSection(exception.StackTrace);
                    sb.AppendLine("- StackTrace - " + cData.OuterXml);
                }
                sb.AppendLine("==========================================================");
                sb.AppendLine("");
                // Reading DocumentElement forces the response to be used, but its content is
                // discarded.
                _ = _services.SendError(exception.GetType().Name, sb.ToString(), page, method, version).DocumentElement;
            }
            catch (Exception ex)
            {
                _services.SendError("Erro Extremo", ex.Message, "App", "SendErrorCompleted", version);
            }
        }

        /// <summary>
        /// Returns true when the connectivity plugin is not supported on the platform, so the check
        /// never blocks there. Otherwise it returns the current connection state.
        /// </summary>
        public static bool DoIHaveConnection()
        {
            if (!CrossConnectivity.IsSupported)
                return true;

            return CrossConnectivity.Current.IsConnected;
        }

        public static async Task<bool> DoIReachHost()
        {
            var reach = CrossConnectivity.Current;
            string host = string.Empty;

            if (!reach.IsConnected)
                return false;

            if (_urlConfiguracao.Contains(@"https://"))
                host = _urlConfiguracao.Replace(@"https://", "");

            if (_urlConfiguracao.Contains(@"http://"))
                host = _urlConfiguracao.Replace(@"http://", "");

            host = host.Split('/')[0];

            return await reach.IsRemoteReachable(host, 80, 1000);
        }

        /// <summary>
        /// Copies the stream from its current position to the end and returns the bytes. The input
        /// stream is left open for the caller.
        /// </summary>
        public static Byte[] StreamToByteArray(System.IO.Stream input)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            input.CopyTo(ms);
            return ms.ToArray();
        }

        /// <summary>
        /// Keeps the first 6 and last 4 characters, fills the middle with '*', inserts '.' after
        /// every 4 characters and drops the final character. For 16 digits, "1234567890123456"
        /// becomes "1234.56**.****.3456". Input shorter than 10 characters throws.
        /// </summary>
        public static string CardMask(string numeroCartao)
        {
            string primeiros = numeroCartao.Substring(0, 6);
            string ultimos = numeroCartao.Substring(numeroCartao.Length - 4, 4);
            string asteriscos = new string('*', numeroCartao.Length - primeiros.Length - ultimos.Length);
            string resultado = Regex.Replace(primeiros + asteriscos + ultimos, ".{4}", "$0.");
            return resultado.Substring(0, resultado.Length - 1);
        }

        /// <summary>
        /// Does nothing when a push token is already stored. Otherwise, on iOS or Android it calls
        /// FireBaseHandShake on the IAppFirebase implementation registered with DependencyService.
        /// Other platforms are skipped.
        /// </summary>
        public static void IsTokenSaved()
        {
            if (String.IsNullOrEmpty(Acesso.TokenNotification))
            {

                if (Device.RuntimePlatform == "iOS")
                {
                    DependencyService.Get<IAppFirebase>().FireBaseHandShake();

                }
                else if (Device.RuntimePlatform == "Android")
                {
                    DependencyService.Get<IAppFirebase>().FireBaseHandShake();
                }
            }
        }
        #endregion

    }
}
