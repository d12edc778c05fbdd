/*
 * Lets the user turn biometric login on or off and keeps that choice in the "Biometria"
 * preference. The constructor starts an availability check without awaiting it. That check can
 * show an alert, clear the preference and navigate back before the page is used. OnNavigatedTo
 * reads the preference into _biometricOn and sets the switch and its label from it. The toggle
 * command asks for a fingerprint only when the switch is on and the preference is not yet stored.
 * A successful check stores the flag, and any failure clears it and resets the switch. Turning the
 * switch off always clears the flag.
 */
using System;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using GarroLor.Classes;
using Xamarin.Essentials;
using Plugin.Fingerprint.Abstractions;
using Plugin.Fingerprint;
using Xamarin.Forms;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace GarroLor.ViewModels
{
    public class OtherServicesFingerPrintAuthenticationViewModel : ViewModelBase
    {
        /// <summary>
        /// Bound switch state; it can differ from _biometricOn while the user is being asked to
        /// authenticate.
        /// </summary>
        private bool _rememberBiometricStatus;
        /// <summary>
        /// Copy of the stored "Biometria" flag; ToggleSwitch uses it to skip the fingerprint prompt
        /// when biometrics are already enabled.
        /// </summary>
        private bool _biometricOn;

        public ICommand ToggleSwitchCommand { get; set; }

        public bool RememberBiometricStatus
        {
            get
            {
                return _rememberBiometricStatus;
            }
            set
            {
                SetProperty(ref _rememberBiometricStatus, value);
            }
        }

        /// <summary>
        /// Three-line label under the switch, with parts separated by "\n"; it is rewritten
        /// wherever the enabled state changes.
        /// </summary>
        private string _textoSwitch = "";
        public string TextoSwitch
        {
            get
            {
                return _textoSwitch;
            }
            set
            {
                SetProperty(ref _textoSwitch, value);
            }
        }

        public OtherServicesFingerPrintAuthenticationViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Titulo = "Biometria";

            ToggleSwitchCommand = new Command(ToggleSwitch);
            // Not awaited (async void), so the constructor returns at once and any alert or
            // navigation back from the check happens later.
            VerificarDisponibilidadeBiometria();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesadigital");

            // A key that was removed or never set reads as false here.
            _biometricOn = Xamarin.Essentials.Preferences.Get("Biometria", defaultValue: false);
            if (_biometricOn)
            {
                TextoSwitch = "Habilitada\nAutenticação\nBiométrica";
                // Only the enabled case touches the switch; when the flag is off,
                // RememberBiometricStatus keeps whatever value it already had.
                RememberBiometricStatus = true;
            }
            else
            {
                TextoSwitch = "Não Habilitada\nAutenticação\nBiométrica";
            }
        }

        private async void ToggleSwitch(object obj)
        {
            // A switch that is on starts enrolment; a switch that is off clears the stored flag
            // with no prompt.
            if (RememberBiometricStatus)
            {
                // When the flag is already stored, nothing happens, so a switch that is already on
                // does not ask for the fingerprint again.
                if (!_biometricOn)
                {
                    var result = await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration("Autenticação Biométrica", "Toque no sensor de impressão digital para validar.")
                    {
                        CancelTitle = "Cancelar"
                    });

                    // Too many attempts resets everything as on failure but stays on this page,
                    // keeping the loading overlay up for 30 seconds before another try can be
                    // made.
                    if (result.Status == FingerprintAuthenticationResultStatus.TooManyAttempts)
                    {
                        using (UserDialogs.Instance.Loading("Aguarde para realizar nova tentativa..."))
                        {
                            Commom.Alert("Atenção", "Não foi possível realizar a sua Autenticação Biométrica, por erro ou cancelamento.", _dialogService);
                            Xamarin.Essentials.Preferences.Remove("Biometria");
                            TextoSwitch = "Não Habilitada\nAutenticação\nBiométrica";
                            RememberBiometricStatus = false;
                            _biometricOn = false;

                            await Task.Delay(30000); // 30 segundos
                        }
                    }
                    else if (result.Status == FingerprintAuthenticationResultStatus.Canceled || result.Status == FingerprintAuthenticationResultStatus.TooManyAttempts || result.Status == FingerprintAuthenticationResultStatus.Unknown || result.Status == FingerprintAuthenticationResultStatus.UnknownError || result.Status == FingerprintAuthenticationResultStatus.Failed)
                    {
                        // Cancel, unknown results and failed reads clear the flag, reset the
                        // switch and return to the services list.
                        Commom.Alert("Atenção", "Não foi possível realizar a sua Autenticação Biométrica, por erro ou cancelamento.", _dialogService);
                        Xamarin.Essentials.Preferences.Remove("Biometria");
                        RememberBiometricStatus = false;
                        _biometricOn = false;
                        TextoSwitch = "Não Habilitada\nAutenticação\nBiométrica";
                        Voltar();
                    }
                    else if (result.Status == FingerprintAuthenticationResultStatus.Succeeded)
                    {
                        Commom.Alert("Parabéns !", "A partir de agora, o seu aplicativo será autenticado por meio da sua biometria digital.\n\nSempre que realizar o seu login, será solicitada a sua digital, para uma maior segurança no acesso.", _dialogService);
                        // Stores the key that OnNavigatedTo reads back on later visits.
                        Xamarin.Essentials.Preferences.Set("Biometria", true);
                        _biometricOn = true;
                        TextoSwitch = "Habilitada\nAutenticação\nBiométrica";
                    }
                }
            }
            else
            {
                // Removing the key, rather than storing false, makes Preferences.Get fall back to
                // its default of false.
                Xamarin.Essentials.Preferences.Remove("Biometria");
                _biometricOn = false;
                TextoSwitch = "Não Habilitada\nAutenticação\nBiométrica";
            }
        }

        private async void VerificarDisponibilidadeBiometria()
        {
            // With allowAlternativeAuthentication false, only biometric availability counts, not
            // device credentials such as a PIN.
            var availability = await CrossFingerprint.Current.GetAvailabilityAsync(allowAlternativeAuthentication: false);
            switch (availability)
            {
                // Device or API cannot do biometrics: alert and leave, without touching the stored
                // flag.
                case FingerprintAvailability.NoApi:
                case FingerprintAvailability.NoSensor:
                case FingerprintAvailability.Denied:
                case FingerprintAvailability.NoImplementation:
                    Commom.Alert("Atenção", "O seu aparelho ou não suporta o uso de Biometria (login por impressão digital) ou o recurso está desligado.", _dialogService);
                    Voltar();
                    break;
                // Biometrics exist but are not permitted or enrolled: the stored flag is also
                // cleared before leaving.
                case FingerprintAvailability.NoPermission:
                case FingerprintAvailability.NoFingerprint:
                case FingerprintAvailability.NoFallback:
                    Commom.Alert("Atenção", "Para utilizar o recurso de Biometria (login por impressão digital) no aplicativo, é preciso que você autorize/habilite o mesmo no seu aparelho.", _dialogService);
                    Xamarin.Essentials.Preferences.Remove("Biometria");
                    _biometricOn = false;
                    TextoSwitch = "Não Habilitada\nAutenticação\nBiométrica";
                    Voltar();
                    break;
                // Biometrics are available, but every saved login must have Saved set. Each one
                // that does not repeats the alert, clears the flag and navigates back.
                case FingerprintAvailability.Available:
                    foreach (var item in _dataAccess.GetSavedLoginsList())
                    {
                        if (!item.Saved)
                        {
                            Commom.Alert("Atenção", "Para habilitar o recurso de Biometria (login por impressão digital), é necessário que todos os cartões de acesso, cadastrados aqui no aplicativo, estejam configurados para 'Conexão Automática'.\n\nPara definir essa conexão automática para todos os seus cartões, acesse o menu 'Outros Serviços/Adicionar Cartão'", _dialogService);
                            Xamarin.Essentials.Preferences.Remove("Biometria");
                            RememberBiometricStatus = false;
                            _biometricOn = false;
                            Voltar();
                        }
                    }
                    break;
            }
        }

        private void Voltar()
        {
            var op = new NavigationParameters();
            op.Add("outros_servicos", _outrosServicos);
            _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage/OtherServicesPage", op);
        }
    }
}
