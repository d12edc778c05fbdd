/*
 * Drives the login page for card access: it sets up the form from navigation parameters, validates
 * the typed card, and saves or updates a local login record before signing in. Login fetches
 * configuration on a worker thread, stores or renames a DatabaseModels.Login row, and hands it to
 * ExecuteLogin. ExecuteLogin fetches the client through GetCliente, then goes to the greeting
 * page, the PDF acceptance page or biometric handling. Shared state lives in the static
 * Models.Acesso (Cliente, Configuracao, visibility flags) and in Preferences keys such as
 * "BiometriaCanceladaPorLogin", which carries the biometric choice across navigations. Every
 * failure ends in RedirecionarErroLogin, which alerts and rebuilds the navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Essentials;

using GarroLor.Models;
using static GarroLor.Models.MensagemErro;
using GarroLor.Resources;

using Prism.AppModel;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;

using Acr.UserDialogs;

namespace GarroLor.ViewModels
{
    /// <summary>
    /// Also implements IPageLifecycleAware so Prism calls OnAppearing, where an error message
    /// captured in OnNavigatedTo is finally shown to the user.
    /// </summary>
    public class LoginPageViewModel : ViewModelBase, IPageLifecycleAware
    {
        public ICommand LoginCommand { get; set; }        
        public ICommand GreetingPageCommand { get; set; }

        private bool _rememberLoginStatus;
        private string _rememberLoginStatusMessage;
        /// <summary>
        /// Holds the login record that Login last read or wrote; the SQLiteException handler
        /// re-inserts this same object after recreating the table.
        /// </summary>
        private DatabaseModels.Login _login;
        private bool _isCardProtected;
        private bool _rememberLoginStatusEnabled = true;
        /// <summary>
        /// Created in the constructor with the dialog service and used only for the biometric
        /// hand-off in ExecuteLogin; ExecuteLogin builds a separate instance just to check
        /// availability.
        /// </summary>
        private Classes.DigitalPrint _digitalPrint;
        private bool _cartaoEnabled = true;
        private bool _senhaEnabled = true;
        private bool _eyeEnabled = true;
        /// <summary>
        /// Starts empty rather than null because OnAppearing tests its Length; it is set only when
        /// the page was reached after a reload or logged-in error.
        /// </summary>
        private string _mensagemErrorLogin = string.Empty;
        /// <summary>
        /// Set only by the "addnewcard" navigation; Login then deletes any stored record with the
        /// same number before saving, so the card is re-registered from scratch.
        /// </summary>
        private bool _recadastramentoCartao;
        public static Button btnAcessar { get; set; }


        public bool RememberLoginStatus
        {
            get { return _rememberLoginStatus; }
            set { SetProperty(ref _rememberLoginStatus, value); }
        }

        public string RememberLoginStatusMessage
        {
            get { return _rememberLoginStatusMessage; }
            set { SetProperty(ref _rememberLoginStatusMessage, value); }
        }

        public bool RememberLoginStatusEnabled
        {
            get { return _rememberLoginStatusEnabled; }
            set { SetProperty(ref _rememberLoginStatusEnabled, value); }
        }

        public bool CartaoEnabled
        {
            get { return _cartaoEnabled; }
            set { SetProperty(ref _cartaoEnabled, value); }
        }

        public bool SenhaEnabled
        {
            get { return _senhaEnabled; }
            set { SetProperty(ref _senhaEnabled, value); }
        }

        public bool IsCardProtected
        {
            get { return _isCardProtected; }
            set { SetProperty(ref _isCardProtected, value); }
        }

        public bool EyeEnabled
        {
            get { return _eyeEnabled; }
            set { SetProperty(ref _eyeEnabled, value); }
        }

        public LoginPageViewModel()
        {

        }
        
        /// <summary>
        /// Starts with an empty Cartao so the form bindings have an object before OnNavigatedTo
        /// fills or clears it.
        /// </summary>
        public LoginPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {            
            Cartao = new Models.Cartao();

            LoginCommand = new Command(Login);

            GreetingPageCommand = new Command(() => GreetingPage(null));

            // Resets the shared section-visibility flags on Models.Acesso on every construction,
            // so a new login page never inherits them from a previous session.
            Models.Acesso.InvoicesVisible = false;
            Models.Acesso.LastEntriesVisible = false;
            Models.Acesso.PointsVisible = false;

            _digitalPrint = new Classes.DigitalPrint(dialogService);
        }

        /// <summary>
        /// The navigation keys are checked in a fixed priority: "addnewcard", then
        /// "deleteallcards", "cartao", "hard", and finally the "login" value (with or without
        /// "soft"). Only the first matching branch runs. The "digitalprint" key only changes the
        /// page name recorded through _dataAccess.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("digitalprint"))
            {
                _dataAccess.SetCurrentPage("digitalprint");
            }
            else
            {
                _dataAccess.SetCurrentPage("dynamic_login");
            }

            // When re-adding a card, "remember me" is forced on and locked, so the Login branch
            // that writes a Saved record always runs.
            if(parameters.ContainsKey("addnewcard"))
            {
                Classes.Commom.Alert("Atenção", "Você pode informar um novo cartão ou repetir um dos cartões que já constam cadastrados no aplicativo.\n\nSerá feito o reparo do cartão, caso o mesmo apresente algum problema de acesso.\n\nA opção 'Mantenha-me Conectado' ficará habilitada e não poderá ser modificada nesse momento.");

                RememberLoginStatus = true;
                RememberLoginStatusEnabled = false;
                _recadastramentoCartao = true;
            }
            else if(parameters.ContainsKey("deleteallcards"))
            {
                Classes.Commom.Alert("Atenção", "Todos os cartões salvos anteriormente, foram removidos.\n\nInforme um novo número de cartão e senha.");

                RememberLoginStatus = false;
                RememberLoginStatusEnabled = true;
            }
            else if (parameters.ContainsKey("cartao"))
            {
                // Copies the passed card field by field into a new Cartao, which keeps this view
                // model from sharing the caller's instance.
                Cartao = new Models.Cartao
                {
                    Numero = parameters.GetValue<Models.Cartao>("cartao").Numero,
                    NumeroReduzido = parameters.GetValue<Models.Cartao>("cartao").NumeroReduzido,
                    Grupo = parameters.GetValue<Models.Cartao>("cartao").Grupo,
                    Saved = parameters.GetValue<Models.Cartao>("cartao").Saved,
                    Senha = parameters.GetValue<Models.Cartao>("cartao").Senha
                };

                // A card already saved goes straight to the greeting page, but the field locks
                // below are still applied to this page.
                if (Cartao.Saved)
                {
                    Classes.Commom.GoToGreetingPage(_navigationService, Cartao);
                }

                IsCardProtected = true;
                CartaoEnabled = false;
                SenhaEnabled = false;                
                RememberLoginStatus = true;
                RememberLoginStatusEnabled = false;
            }
            else if(parameters.ContainsKey("hard"))
            {
                // The "hard" reset deletes the stored login through _dataAccess and then clears
                // and unlocks the form.
                _dataAccess.DeleteLogin();

                Cartao.Numero = string.Empty;
                Cartao.NumeroReduzido = string.Empty;
                Cartao.Senha = string.Empty;

                CartaoEnabled = true;
                SenhaEnabled = true;
                RememberLoginStatus = false;
                RememberLoginStatusEnabled = true;
            }
            else
            {
                // A null login, which RedirecionarErroLogin passes on purpose, leads to the final
                // else branch that clears the form and may capture an error message.
                DatabaseModels.Login login = parameters.GetValue<DatabaseModels.Login>("login");

                if(parameters.ContainsKey("soft"))
                {
                    if(login != null)
                    {
                        // NumeroReduzido keeps the last four characters, so a stored number
                        // "1234567890123456" becomes "3456". The stored number must have at least
                        // four characters.
                        Cartao = new Models.Cartao
                        {
                            Numero = login.Cartao,
                            NumeroReduzido = login.Cartao.Substring(login.Cartao.Length - 4, 4),
                            Senha = login.Senha,
                            Grupo = login.Grupo
                        };

                        IsCardProtected = true;
                        CartaoEnabled = false;
                        SenhaEnabled = false;
                        RememberLoginStatus = true;
                        RememberLoginStatusEnabled = false;
                    }
                }
                else if(login != null)
                {
                    // A login that is not Saved changes nothing here: the form keeps whatever
                    // Cartao and flags it already had.
                    if (login.Saved)
                    {
                        Cartao = new Models.Cartao
                        {
                            Numero = login.Cartao,
                            NumeroReduzido = login.Cartao.Substring(login.Cartao.Length - 4, 4),
                            Senha = login.Senha,
                            Grupo = login.Grupo
                        };

                        IsCardProtected = true;
                        RememberLoginStatus = true;
                        RememberLoginStatusEnabled = false;

                        // A saved card with an empty Senha unlocks only the password field and its
                        // visibility toggle, so the user can type the password while the number
                        // stays fixed.
                        if (Cartao.Senha != "")
                        {
                            CartaoEnabled = false;
                            SenhaEnabled = false;
                            EyeEnabled = false;
                        }
                        else
                        {
                            CartaoEnabled = false;
                            SenhaEnabled = true;
                            EyeEnabled = true;
                        }
                    }
                }
                else
                {
                    Cartao.Numero = string.Empty;
                    Cartao.NumeroReduzido = string.Empty;
                    Cartao.Senha = string.Empty;

                    CartaoEnabled = true;
                    EyeEnabled = true;
                    
                    RememberLoginStatus = false;
                    RememberLoginStatusEnabled = true;

                    // The message is only captured here; it is displayed by OnAppearing, once the
                    // page is visible.
                    if (parameters.ContainsKey("reloaderror") || parameters.ContainsKey("loggederror"))
                    {
                        _mensagemErrorLogin = parameters.GetValue<string>("mensagem");
                    }
                }
            }
        }

        public void OnAppearing()
        {
            // Shows the alert on every appearance while the field is non-empty, because nothing
            // here resets it after display.
            if(_mensagemErrorLogin.Length > 0)
            {
                Classes.Commom.AlertLogin("Atenção", _mensagemErrorLogin);
            }
        }

        public void OnDisappearing()
        {
            
        }

        /// <summary>
        /// Bound to LoginCommand. It checks connectivity, validates the card and fetches
        /// configuration. It then stores or updates the local login record, choosing the branch by
        /// RememberLoginStatus, and finally calls ExecuteLogin. Configuration failures are turned
        /// into a plain Exception with a fixed message, which the outer catch(Exception) logs,
        /// sends and shows.
        /// </summary>
        private async void Login()
        {
            _dataAccess.SetCurrentPage("manual_login");

            if (Classes.Commom.DoIHaveConnection())
            {
                try
                {
                    // When the resource parameter Teste is "S", the typed values are replaced by
                    // the configured test card before validation.
                    if (Resources.Resources.Parametros.Teste == "S")
                    {
                        Cartao.Numero = Resources.Resources.Parametros.CartaoTeste;
                        Cartao.Senha = Resources.Resources.Parametros.SenhaTeste;
                    }

                    // Dots are ignored when counting, so "1234.5678.9012.3456" passes with 16
                    // digits. A Senha of 3 characters or fewer is rejected.
                    if (Cartao.Numero.Replace(".", "").Length != 16 || Cartao.Senha.Length <= 3)
                    {
                        RedirecionarErroLogin("Cartão inválido");

                        return;
                    }

                    // The stored number is the dot-free form. Every later lookup, insert and the
                    // "savedcard" preference use this value.
                    Cartao.Numero = Cartao.Numero.Replace(".", "");
                    Cartao.NumeroReduzido = Cartao.Numero.Substring(Cartao.Numero.Length - 4, 4);

                    // Replaces the shared client with one that holds only the card;
                    // RecuperarConfiguracoes and the record-building code below read the card from
                    // here.
                    Models.Acesso.Cliente = new Cliente
                    {
                        Cartao = Cartao
                    };

                    // The cleaned number is written to preferences before configuration is
                    // checked, so it is kept even if this login later fails.
                    Preferences.Set("savedcard", Cartao.Numero);

                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    {                    
                        try
                        {
                            // Runs the configuration fetch on a worker thread. The continuation
                            // rethrows t.Exception, so the await surfaces an AggregateException,
                            // which the catch below converts.
                            await Task.Run(() => RecuperarConfiguracoes(Models.Acesso.Cliente.Cartao)).ContinueWith((t) =>
                            {
                                if (t.IsFaulted)
                                {
                                    throw t.Exception;
                                }
                            });
                            
                            // A null configuration after a successful fetch is treated as an
                            // invalid card.
                            if (Models.Acesso.Configuracao != null)
                            {
                                if (RememberLoginStatus)
                                {
                                    // The null-conditional makes a null Numero compare as false,
                                    // so a missing number and an empty one both reach the "Cartão
                                    // inválido" branch.
                                    if (Models.Acesso.Cliente.Cartao.Numero?.Length > 0 && Models.Acesso.Cliente.Cartao.Senha != null)
                                    {
                                        if (_recadastramentoCartao)
                                        {
                                            _login = _dataAccess.GetLogin(Models.Acesso.Cliente.Cartao.Numero);

                                            if (_login != null)
                                            {
                                                _dataAccess.DeleteLogin(_login);
                                            }
                                        }

                                        // With no stored records, the first card is inserted under
                                        // the plain Bandeira name, without a counter suffix.
                                        if (_dataAccess.GetCount() == 0)
                                        {
                                            _login = new DatabaseModels.Login
                                            {
                                                Grupo = Models.Acesso.Configuracao.Grupo,
                                                Cartao = Models.Acesso.Cliente.Cartao.Numero,
                                                Senha = Models.Acesso.Cliente.Cartao.Senha,
                                                Nome = Models.Acesso.Configuracao.Bandeira,
                                                Url = Models.Acesso.Configuracao.Url,
                                                Versao = _appVersion,
                                                Saved = true
                                            };

                                            _dataAccess.InsertLogin(_login);
                                        }
                                        else
                                        {
                                            // Exists and GetLogin match on both number and
                                            // password. A known pair is only refreshed: it is
                                            // marked Saved and gets the current configuration Url.
                                            if (_dataAccess.Exists(Models.Acesso.Cliente.Cartao.Numero, Models.Acesso.Cliente.Cartao.Senha))
                                            {
                                                _login = _dataAccess.GetLogin(Models.Acesso.Cliente.Cartao.Numero, Models.Acesso.Cliente.Cartao.Senha);

                                                if (!_login.Saved)
                                                {
                                                    _login.Saved = true;
                                                }

                                                _login.Url = Models.Acesso.Configuracao.Url;

                                                _dataAccess.UpdateLogin(_login);
                                            }
                                            else
                                            {
                                                // Builds a display-name suffix. Matches by card
                                                // number take precedence; otherwise matches by
                                                // Bandeira name are used. With 2 rows for the same
                                                // Bandeira and none for the number, num is 3 and
                                                // Nome becomes "Bandeira (3)". With no matches it
                                                // stays 0 and no suffix is added.
                                                int num = 0;

                                                int numCardsByNumber = _dataAccess.GetNumCardsByNumber(Models.Acesso.Cliente.Cartao.Numero);
                                                int numCardsByName = _dataAccess.GetNumCardsByName(Models.Acesso.Configuracao.Bandeira);

                                                if (numCardsByNumber > 0)
                                                {
                                                    num = numCardsByNumber + 1;
                                                }
                                                else
                                                {
                                                    if (numCardsByName > 0)
                                                    {
                                                        num = numCardsByName + 1;
                                                    }
                                                }

                                                _login = new DatabaseModels.Login
                                                {
                                                    Grupo = Models.Acesso.Configuracao.Grupo,
                                                    Cartao = Models.Acesso.Cliente.Cartao.Numero,
                                                    Senha = Models.Acesso.Cliente.Cartao.Senha,
                                                    Nome = (num > 0) ? Models.Acesso.Configuracao.Bandeira + " (" + num.ToString() + ")" : Models.Acesso.Configuracao.Bandeira,
                                                    Url = Models.Acesso.Configuracao.Url,
                                                    Versao = _appVersion,
                                                    Saved = true
                                                };

                                                _dataAccess.InsertLogin(_login);
                                            }
                                        }

                                        // Copies the stored display name onto the shared card so
                                        // later pages can show the same name as the saved record.
                                        Models.Acesso.Cliente.Cartao.NomeInterno = _login.Nome;
                                    }
                                    else
                                    {
                                        RedirecionarErroLogin("Cartão inválido");

                                        return;
                                    }
                                }
                                else
                                {
                                    // Without "remember me", records are still written, but new
                                    // ones get Saved = false. A known number and password pair
                                    // only gets its Url refreshed.
                                    if (_dataAccess.Exists(Models.Acesso.Cliente.Cartao.Numero, Models.Acesso.Cliente.Cartao.Senha))
                                    {
                                        _login = _dataAccess.GetLogin(Models.Acesso.Cliente.Cartao.Numero, Models.Acesso.Cliente.Cartao.Senha);

                                        // Exists reported a match, but GetLogin may still return
                                        // null; in that case a fresh unsaved record is inserted
                                        // instead of updating.
                                        if (_login == null)
                                        {
                                            _login = new DatabaseModels.Login
                                            {
                                                Grupo = Models.Acesso.Configuracao.Grupo,
                                                Cartao = Models.Acesso.Cliente.Cartao.Numero,
                                                Senha = Models.Acesso.Cliente.Cartao.Senha,
                                                Nome = Models.Acesso.Configuracao.Bandeira,
                                                Url = Models.Acesso.Configuracao.Url,
                                                Versao = _appVersion,
                                                Saved = false
                                            };

                                            _dataAccess.InsertLogin(_login);
                                        }
                                        else
                                        {
                                            _login.Url = Models.Acesso.Configuracao.Url;

                                            _dataAccess.UpdateLogin(_login);
                                        }
                                    }
                                    else
                                    {
                                        // Same suffix rule as the remembered branch: a number
                                        // match wins over a Bandeira name match, and the count
                                        // plus one is appended.
                                        int num = 0;

                                        int numCardsByNumber = _dataAccess.GetNumCardsByNumber(Models.Acesso.Cliente.Cartao.Numero);
                                        int numCardsByName = _dataAccess.GetNumCardsByName(Models.Acesso.Configuracao.Bandeira);

                                        if (numCardsByNumber > 0)
                                        {
                                            num = numCardsByNumber + 1;
                                        }
                                        else
                                        {
                                            if (numCardsByName > 0)
                                            {
                                                num = numCardsByName + 1;
                                            }
                                        }

                                        _login = new DatabaseModels.Login
                                        {
                                            Grupo = Models.Acesso.Configuracao.Grupo,
                                            Cartao = Models.Acesso.Cliente.Cartao.Numero,
                                            Senha = Models.Acesso.Cliente.Cartao.Senha,
                                            Nome = (num > 0) ? Models.Acesso.Configuracao.Bandeira + " (" + num.ToString() + ")" : Models.Acesso.Configuracao.Bandeira,
                                            Url = Models.Acesso.Configuracao.Url,
                                            Versao = _appVersion,
                                            Saved = false
                                        };

                                        _dataAccess.InsertLogin(_login);
                                    }

                                    Models.Acesso.Cliente.Cartao.NomeInterno = _login.Nome;
                                }

                                // Called only when a record has been stored or refreshed;
                                // ExecuteLogin takes over the loading dialog, the server call and
                                // the navigation.
                                ExecuteLogin(_login);
                            }
                            else
                            {
                                RedirecionarErroLogin("Cartão inválido");

                                return;
                            }
                        }
                        catch (AggregateException)
                        {
                            // Replaces the aggregated configuration error with a fixed user-facing
                            // message, which the outer catch(Exception) logs and shows.
                            throw new Exception("Erro na recuperação das configurações. Tente novamente.");
                        }
                    }
                }
                catch (AggregateException ex)
                {
                    // Each handler logs to ErrorList, sends the list, and redirects with the
                    // exception message as the alert text.
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Login", "Login", _appVersion + " - " + _currentPlatform, ex, "AggregateException"));
                    SendListErrors();

                    RedirecionarErroLogin(ex.Message);
                }
                catch (ArgumentException ex)
                {
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Login", "Login", _appVersion + " - " + _currentPlatform, ex, "ArgumentException"));
                    SendListErrors();

                    RedirecionarErroLogin(ex.Message);
                }
                catch(SQLite.SQLiteException)
                {
                    // On a SQLite error, the Login table is dropped and recreated with an
                    // auto-increment key, which removes every stored login. Then _login is
                    // inserted again and the login continues.
                    _sqlLiteConnection.DropTable<DatabaseModels.Login>();
                    _sqlLiteConnection.CreateTable<DatabaseModels.Login>(SQLite.CreateFlags.AutoIncPK);

                    _dataAccess.InsertLogin(_login);

                    ExecuteLogin(_login);
                }
                catch(Exception ex)
                {
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Login", "Login", _appVersion + " - " + _currentPlatform, ex, "Exception"));
                    SendListErrors();

                    RedirecionarErroLogin(ex.Message);
                }
            }
            else
            {
                // Without a connection nothing is validated or stored; only the no-internet alert
                // is shown.
                Classes.Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        /// <summary>
        /// This overload forwards a backup message to the alert along with the service message.
        /// Unlike the single-message overload, it leaves the "BiometriaCanceladaPorLogin"
        /// preference in place.
        /// </summary>
        private async void RedirecionarErroLogin(string mensagemDoServico, string mensagemBackup)
        {
            Classes.Commom.Vibrate(500L);
            Classes.Commom.Alert("Atenção", mensagemDoServico, mensagemBackup, _dialogService);

            NavigationParameters parameters = new NavigationParameters
            {
                { "login", null }
            };

            // With at most one stored record the user returns to this login page; otherwise they
            // go to the saved-cards list. The "login" parameter is null, so the login page opens
            // in its cleared state.
            if (_dataAccess.GetCount() <= 1)
            {
                await _navigationService.NavigateAsync("app:///NavigationPage/LoginPage", parameters);
            }
            else
            {
                await _navigationService.NavigateAsync("app:///NavigationPage/SavedCardsLoginPage", parameters);
            }
        }

        /// <summary>
        /// The general error exit: it vibrates, alerts, clears the biometric flag and resets the
        /// stack to a login screen chosen by the stored record count.
        /// </summary>
        private async void RedirecionarErroLogin(string mensagem)
        {
            Classes.Commom.Vibrate(500L);
            Classes.Commom.Alert("Atenção", mensagem, _dialogService);

            // Removing this flag ensures the next successful login does not skip biometric
            // handling because of an earlier, failed attempt.
            Preferences.Remove("BiometriaCanceladaPorLogin");

            NavigationParameters parameters = new NavigationParameters
            {
                { "login", null }
            };

            if (_dataAccess.GetCount() <= 1)
            {
                await _navigationService.NavigateAsync("app:///NavigationPage/LoginPage", parameters);
            }
            else
            {
                await _navigationService.NavigateAsync("app:///NavigationPage/SavedCardsLoginPage", parameters);
            }
        }

        /// <summary>
        /// Fetches the client for the given record under a loading dialog, then picks the next
        /// page. A status code "0" means success. Biometric login runs when the platform reports it
        /// available and the "Biometria" preference is on. A pending PDF acceptance takes priority
        /// over both biometric handling and the greeting page.
        /// </summary>
        public async void ExecuteLogin(DatabaseModels.Login login)
        {
            bool biometria = false;

            if (Classes.Commom.DoIHaveConnection())
            {                
                try
                {                    
                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    {
                        try
                        {
                            // Same rethrow pattern as in Login. The inner catch rethrows
                            // unchanged, so the outer AggregateException handler sees the original
                            // GetCliente error as InnerException.
                            await Task.Run(() => GetCliente(login)).ContinueWith((t) =>
                            {
                                if (t.IsFaulted)
                                {
                                    throw t.Exception;
                                }
                            });
                        }
                        catch(AggregateException)
                        {
                            throw;
                        }
                    }

                    // GetCliente has replaced Models.Acesso.Cliente with the server's client
                    // object; success is read from its Status.Codigo.
                    if(Models.Acesso.Cliente != null)
                    {
                        if(Models.Acesso.Cliente.Status.Codigo == "0")
                        {
                            // Puts the page's card back on the fresh client object, because the
                            // object built from the server response replaced the one Login had
                            // filled.
                            Models.Acesso.Cliente.Cartao = Cartao;

                            Classes.DigitalPrint digitalPrint = new Classes.DigitalPrint();

                            bool statusBiometria = false;

                            // Waits for the availability check synchronously before reading the
                            // "Biometria" preference, which is consulted only when biometrics are
                            // available.
                            statusBiometria = digitalPrint.VerificarDisponibilidadeBiometriaStatus().Result;
                                
                            if (statusBiometria)
                            {                                        
                                biometria = Preferences.Get("Biometria", false);
                            }

                            NavigationParameters parameters = new NavigationParameters
                            {
                                { "refresh", "N" },
                                { "logged", true },
                                { "mensagem", Models.Acesso.Cliente.Status.Mensagem }
                            };

                            // The flag set before a biometric hand-off marks that the user
                            // returned here after it. The flag is cleared, and login then goes
                            // straight to the greeting page, skipping biometrics and the PDF
                            // check.
                            if (Preferences.Get("BiometriaCanceladaPorLogin", false))
                            {
                                Preferences.Remove("BiometriaCanceladaPorLogin");

                                GreetingPage(parameters);

                                return;
                            }

                            // Sets the flag before leaving, so a return to this page after
                            // biometric handling takes the direct-greeting path above.
                            if (biometria)
                            {
                                Preferences.Set("BiometriaCanceladaPorLogin", true);

                                // The password is blanked on the record that is passed to
                                // biometric handling.
                                login.Senha = string.Empty;

                                // If the client has a non-blank acceptance PDF name, the app goes
                                // to PdfAcceptPage instead of biometric handling.
                                if (!string.IsNullOrWhiteSpace(Models.Acesso.Cliente.NomeArquivoPdfAceite))
                                {
                                    await _navigationService.NavigateAsync("app:///NavigationPage/PdfAcceptPage", null, true, true);
                                    
                                    return;
                                }

                                _digitalPrint.TratarLoginBiometrico(_navigationService, login, Models.Acesso.Cliente.Cartao);
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(Models.Acesso.Cliente.NomeArquivoPdfAceite))
                                {
                                    await _navigationService.NavigateAsync("app:///NavigationPage/PdfAcceptPage", null, true, true);

                                    return;
                                }

                                GreetingPage(parameters);
                            }
                        }
                        else
                        {
                            RedirecionarErroLogin(Cliente.Status.Mensagem, "Dados Inválidos do Cartão.");
                        }
                    }                    
                }
                catch (AggregateException ex)
                {
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Login", "ExecuteLogin", _appVersion + " - " + _currentPlatform, ex));
                    
                    // For a GetCliente rejection this shows the server message carried by its
                    // ArgumentException, or the fallback text when that message is empty.
                    RedirecionarErroLogin(ex.InnerException.Message.Length > 0 ? ex.InnerException.Message : "Erro no login. Verifique o cartão utilizado");
                }
                catch (Exception ex)
                {
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Login", "ExecuteLogin", _appVersion + " - " + _currentPlatform, ex));
                    SendListErrors();

                    RedirecionarErroLogin("Não foi possível realizar o login - erro : " + ex.Message);
                }
            }
            else
            {
                Classes.Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        /// <summary>
        /// Runs on a worker thread from ExecuteLogin. It calls the service with the login and
        /// notification token, builds Models.Acesso.Cliente from the XML root, and throws
        /// ArgumentException for any non-zero status. Errors are logged and rethrown for the
        /// caller.
        /// </summary>
        private void GetCliente(DatabaseModels.Login login)
        {
            try
            {
                // Makes sure the notification token is in place before its value is sent with the
                // client request.
                Classes.Commom.IsTokenSaved();

                Console.WriteLine(Models.Acesso.TokenNotification);

                Models.Acesso.Cliente = new Cliente(_services.GetCliente(login, Models.Acesso.TokenNotification, "N").DocumentElement);

                // On rejection, the server's message is used only when it is longer than 2
                // characters; otherwise "Cartão inválido" is used. The local record is deleted
                // before the throw, so a refused card is not kept.
                if (Models.Acesso.Cliente.Status.Codigo != "0")
                {
                    string message = (Models.Acesso.Cliente.Status.Codigo != "0" && Models.Acesso.Cliente.Status.Mensagem.Length > 2)
                        ? Models.Acesso.Cliente.Status.Mensagem
                        : "Cartão inválido";

                    _dataAccess.DeleteLogin(login);

                    throw new ArgumentException(message);
                }
            }
            catch (ArgumentException ex)
            {
                // Both handlers only log and rethrow. Sending the list and showing the error are
                // left to ExecuteLogin.
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Login", "GetCliente", _appVersion + " - " + _currentPlatform, ex));
                
                throw;
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Login", "GetCliente", _appVersion + " - " + _currentPlatform, ex));
                
                throw;
            }
        }

        private async void GreetingPage(INavigationParameters parameters = null)
        {
            try
            {
                await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage", parameters);
            }
            catch(Exception ex)
            {
                Classes.Commom.Alert("GreetingPage", ex.Message, _dialogService);
            }
        }

        /// <summary>
        /// Runs on a worker thread from Login. It delegates to
        /// Classes.Commom.RecuperarConfiguracoes, which is expected to fill
        /// Models.Acesso.Configuracao. Any failure is logged and rethrown, so Login's continuation
        /// sees it as a faulted task.
        /// </summary>
        private void RecuperarConfiguracoes(Models.Cartao cartao)
        {
            try
            {
                Classes.Commom.RecuperarConfiguracoes(cartao);
            }
            catch(ArgumentException ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Login", "RecuperarConfiguracoes", _appVersion + " - " + _currentPlatform, ex));
                
                throw ex;
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Login", "RecuperarConfiguracoes", _appVersion + " - " + _currentPlatform, ex));

                throw ex;
            }
        }
    }
}
