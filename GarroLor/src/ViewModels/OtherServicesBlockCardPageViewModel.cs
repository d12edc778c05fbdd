/*
 * Blocks or unblocks the client's card account through a switch. On each arrival, OnNavigatedTo
 * reads Cliente.Conta.StatusConta and SetControls uses it to set the label and the two visibility
 * flags. Each toggle picks the unblock or block request from the current status, not from the
 * switch position, and sends it with the card number. On success it writes the new status back to
 * Cliente.Conta.StatusConta and refreshes the controls. The command does nothing while CanExecute
 * is false, which OnDisappearing sets and OnAppearing clears.
 */
using System;
using System.Windows.Input;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using GarroLor.Classes;
using GarroLor.Models;
using static GarroLor.Models.Acesso;
using static GarroLor.Models.MensagemErro;
using Xamarin.Forms;
using Acr.UserDialogs;
using Xamarin.Essentials;
using static GarroLor.Custom.Util;

namespace GarroLor.ViewModels
{
    public class OtherServicesBlockCardPageViewModel : ViewModelBase, IPageLifecycleAware
    {
        private string _textoSwitch;
        private ImageSource _imageSource;
        private bool _statusBlocked;
        private ImageSource _imageSource2;
        /// <summary>
        /// SetControls always sets this flag and RememberAccountStatus2 to opposite values. Before
        /// the first call both are false.
        /// </summary>
        private bool _rememberAccountStatus;
        /// <summary>
        /// Gates ToggleSwitch. While it is false, a toggle is ignored without any message.
        /// </summary>
        private bool _canExecute;
        private bool _rememberAccountStatus2;

        public ICommand ToggleSwitchCommand { get; set; }

        public ImageSource ImageSource
        {
            get => _imageSource;
            set => SetProperty(ref _imageSource, value);
        }

        public bool StatusBlocked
        {
            get => _statusBlocked;
            set => SetProperty(ref _statusBlocked, value);
        }

        public ImageSource ImageSource2
        {
            get => _imageSource2;
            set => SetProperty(ref _imageSource2, value);
        }

        public bool RememberAccountStatus
        {
            get => _rememberAccountStatus;
            set => SetProperty(ref _rememberAccountStatus, value);
        }

        public bool CanExecute
        {
            get => _canExecute;
            set => SetProperty(ref _canExecute, value);
        }

        public bool RememberAccountStatus2
        {
            get => _rememberAccountStatus2;
            set => SetProperty(ref _rememberAccountStatus2, value);
        }

        public string TextoSwitch
        {
            get => _textoSwitch;
            set => SetProperty(ref _textoSwitch, value);
        }

        public OtherServicesBlockCardPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
           : base(navigationService, dialogService)
        {
            // The backing fields are set directly, so no change notification is raised during
            // construction. CanExecute starts true so the first toggle is accepted.
            _textoSwitch = String.Empty;
            _canExecute = true;
            Titulo = "Bloquear Conta Cartão";
            // Cliente is taken once here. OnNavigatedTo reads its status again on every arrival.
            Cliente = Acesso.Cliente;
            ToggleSwitchCommand = new Command(ToggleSwitch);

            // Icones
            FontImageSource icon = new FontImageSource()
            {
                FontFamily = "FAS",
                Glyph = "\uf023",
                Color = Color.FromHex(Resources.Resources.Parametros.IconColor)
            };

            // Both icons share the font family and the color from Parametros.IconColor. Only the
            // glyph differs.
            ImageSource = icon;

            FontImageSource icon2 = new FontImageSource()
            {
                FontFamily = "FAS",
                Glyph = "\uf09c",
                Color = Color.FromHex(Resources.Resources.Parametros.IconColor)
            };

            ImageSource2 = icon2;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The page key is recorded before the controls are set from the status.
            _dataAccess.SetCurrentPage("otherservicesBconta");
            SetControls(Cliente.Conta.StatusConta);             // Seta Status da Conta ao entrar o tela
        }

        /// <summary>
        /// Only the exact, case-sensitive value "Bloqueada" selects the blocked texts and flags.
        /// Any other value, such as "OK" or an empty string, selects the unblocked state. A null
        /// status throws here because Equals is called on it.
        /// </summary>
        private void SetControls(string status)
        {
            if (status.Equals("Bloqueada"))
            {
                TextoSwitch = "Conta\nCartão\nBloqueada"; // Texto informativo para cada estado 
                RememberAccountStatus = true;             // Flag para Controlar visivel bloqueio 
                RememberAccountStatus2 = false;           // Flag para Controlar visivel desbloqueio 
            }
            else
            {
                TextoSwitch = "Conta\nCartão\nDesbloqueada"; 
                RememberAccountStatus = false;              
                RememberAccountStatus2 = true;              
            }
        }

        /// <summary>
        /// Both branches follow the same steps: connectivity check, loading dialog held by the
        /// using block until the request finishes, request, then parsing the "erro" node into a
        /// RetornoEnvio. Success is decided only by re.Status.Mensagem being exactly "OK".
        /// </summary>
        private async void ToggleSwitch(object obj)
        {
            if (CanExecute)
            {
                // Desbloqueio da Conta
                if (Cliente.Conta.StatusConta.Equals("Bloqueada"))
                {
                    // The unblock path continues only when the stored "CanExecute" preference is
                    // true or absent, since the default is true. When it is false the tap does
                    // nothing.
                    if (Preferences.Get("CanExecute" , true))
                    {
                        if (Commom.DoIHaveConnection())
                        {
                            using (UserDialogs.Instance.Loading(_loadingMessage))
                            {
                                try
                                {
                                    RetornoEnvio re = new RetornoEnvio();
                                    // The service returns an XML document. Its root element is
                                    // handed to ListBuilder, which fills re from the "erro" node.
                                    ListBuilder<RetornoEnvio>.Build(_services.SendUnlockCardAccount(Cliente.Cartao.Numero).DocumentElement, "erro", ref re);
                                    if (re.Status.Mensagem != "OK")
                                    {
                                        Commom.Alert("Atenção", re.Status.Mensagem, "Não foi possível desbloquear sua Conta Cartão. Por favor tente novamente mais tarde.", _dialogService);
                                        Commom.RedToast(re.Status.Mensagem, "Não foi possível desbloquear a Conta Cartão. Por favor tente novamente mais tarde.");
                                        // When the request is refused, the alert and the red toast
                                        // are followed by leaving the page. The status and the
                                        // controls stay as they were.
                                        await _navigationService.GoBackAsync();
                                    }
                                    else
                                    {
                                        Commom.GreenToast(re.Status.Mensagem, "Sua Conta Cartão foi desbloqueada com sucesso.", 2);
                                        // The status is written back before SetControls, so the
                                        // next toggle takes the block branch. "OK" is the value
                                        // this page uses for an unblocked account.
                                        Cliente.Conta.StatusConta = "OK";
                                        SetControls("OK");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception from the request or the parsing only shows a
                                    // toast. The page stays, and the status and controls are
                                    // unchanged.
                                    Commom.RedToast(ex.Message, "Não foi possível realizar a operação, tente novamente.");
                                }
                            }
                        }
                        else
                        {
                            Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
                        }
                    }
                }
                else // Bloqueio da Conta
                {
                    // Blocking does not check the "CanExecute" preference that the unblock path
                    // checks.
                    if (Commom.DoIHaveConnection())
                    {
                        using (UserDialogs.Instance.Loading(_loadingMessage))
                        {
                            try
                            {
                                RetornoEnvio re = new RetornoEnvio();
                                ListBuilder<RetornoEnvio>.Build(_services.SendBlockCardAccount(Cliente.Cartao.Numero).DocumentElement, "erro", ref re);
                                if (re.Status.Mensagem != "OK")
                                {
                                    Commom.Alert("Atenção", re.Status.Mensagem, "Não foi possível bloquear sua Conta Cartão. Por favor tente novamente mais tarde.", _dialogService);
                                    Commom.RedToast(re.Status.Mensagem, "Não foi possível bloquear a Conta Cartão. Por favor tente novamente mais tarde.");
                                    await _navigationService.GoBackAsync();
                                }
                                else
                                {
                                    Commom.GreenToast(re.Status.Mensagem, "Sua Conta Cartão foi bloqueada com sucesso.", 2);
                                    // Writing "Bloqueada" makes the next toggle take the unblock
                                    // branch and makes SetControls show the blocked state.
                                    Cliente.Conta.StatusConta = "Bloqueada";
                                    SetControls("Bloqueada");
                                }
                            }
                            catch (Exception ex)
                            {
                                Commom.RedToast(ex.Message, "Não foi possível realizar a operação, tente novamente.");
                            }
                        }
                    }
                    else
                    {
                        Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
                    }
                }
            }
        }

        // Libera Switch para execução caso volte da tela de segurança
        public void OnAppearing()
        {
            if (CanExecute == false)
                CanExecute = true;
        }

        // Desabilita Switch para execução quando entrar na tela de segurança
        public void OnDisappearing()
        {
            CanExecute = false;
        }
    }
}
