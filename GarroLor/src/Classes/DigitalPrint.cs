/*
 * Wraps Plugin.Fingerprint to put login and other pages behind a fingerprint prompt. Every
 * prompting method first runs VerificarDisponibilidadeBiometria, which classifies the device's
 * availability, alerts through the shared dialog service and can clear the 'Biometria' preference.
 * When the check passes, the method shows the prompt. Each result status then maps to an alert, a
 * timed loading overlay, or navigation through Commom helpers to the login page, the greeting page
 * or a requested page. Two of the login flows also clear 'BiometriaCanceladaPorLogin' on success.
 * VerificarDisponibilidadeBiometriaStatus repeats the availability check without any alerts.
 */
using GarroLor.Database;
using GarroLor.Models;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Prism.Navigation;
using Acr.UserDialogs;
using Prism.Services;
using System.Threading.Tasks;
using GarroLor.DatabaseModels;
using System;
using Xamarin.Essentials;

namespace GarroLor.Classes
{
    public class DigitalPrint
    {
        /// <summary>
        /// Receives every alert this class raises; it stays null when the parameterless constructor
        /// is used.
        /// </summary>
        IPageDialogService _dialogService;
        /// <summary>
        /// Per-instance data access, read only to inspect the Saved flag of each stored login.
        /// </summary>
        private readonly DataAccess _dataAccess = new DataAccess();

        /// <summary>
        /// Leaves _dialogService unset, so alerts from this instance are given a null dialog
        /// service.
        /// </summary>
        public DigitalPrint()
        {

        }

        public DigitalPrint(IPageDialogService dialogService)
        {
            _dialogService = dialogService;
        }



        //Verifica se exite Biometria Fingerpint disponível no aparelho no início do app
        public async void TratarLoginBiometrico1Cartao(INavigationService navigationService, Login login, string mensagem = null, string origem = null)
        {
            // Being async void, this flow cannot be awaited by callers. The availability check
            // starts here and the login page is requested next. Result then blocks for the check's
            // outcome, so the login page is already requested before any prompt appears, and only
            // success navigates elsewhere.
            var validacaoBiometria = VerificarDisponibilidadeBiometria();

            Commom.GoToLoginPage(navigationService, login);

            // Unavailable biometrics skip the prompt entirely; the check itself already raised the
            // matching alert.
            if (validacaoBiometria.Result == true)
            {
                // Every prompt in this class uses this same title, message and cancel button
                // title.
                AuthenticationRequestConfiguration ByometricOptions = new AuthenticationRequestConfiguration("Autenticação Biométrica", "Toque no sensor de impressão digital para validar.")
                {
                    CancelTitle = "Cancelar"
                };

                FingerprintAuthenticationResult ByometricResult = await CrossFingerprint.Current.AuthenticateAsync(ByometricOptions);

                // Shows the prompt one more time when the first attempt returned an error message
                // other than the cancel button's title. The second result replaces the first.
                if (!(ByometricResult.ErrorMessage == null) && ByometricResult.ErrorMessage != string.Empty && ByometricResult.ErrorMessage != "Cancelar")
                {
                    ByometricResult = await CrossFingerprint.Current.AuthenticateAsync(ByometricOptions);
                }

                // Too many attempts: the alert appears under a loading overlay that stays up for
                // 30000 ms (30 s). After that the user stays on the login page requested earlier.
                if (ByometricResult.Status == FingerprintAuthenticationResultStatus.TooManyAttempts)
                {
                    using (UserDialogs.Instance.Loading("Aguarde para realizar o seu login...", null, null, true, null))
                    {
                        Commom.Alert("Atenção", "Não foi possível realizar a sua Autenticação Biométrica, por erro ou cancelamento. Informe a senha para acessar.", _dialogService);

                        await Task.Delay(30000);
                    }
                }
                else if (ByometricResult.Status == FingerprintAuthenticationResultStatus.Canceled ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.Unknown ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.UnknownError ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.Failed)
                {
                    // Canceled, Unknown, UnknownError and Failed only alert. Any status not tested
                    // here leads to no alert and no navigation.
                    Commom.Alert("Atenção", "Não foi possível realizar a sua Autenticação Biométrica, por erro ou cancelamento. Informe a senha para acessar.", _dialogService);
                }
                else if (ByometricResult.Status == FingerprintAuthenticationResultStatus.Succeeded)
                {
                    // Holds a loading overlay for 2000 ms (2 s) before the greeting page is
                    // requested.
                    using (UserDialogs.Instance.Loading("Aguarde, realizando login biométrico...", null, null, true, null))
                    {
                        await Task.Delay(2000);

                        // Success clears this flag before moving to the greeting page without
                        // parameters.
                        Preferences.Remove("BiometriaCanceladaPorLogin");

                        Commom.GoToGreetingPage(navigationService);
                    }
                }
            }
            else
            {
                // With biometrics unavailable, the login page is requested a second time only when
                // the caller passed origem "login".
                if (origem == "login")
                {
                    Commom.GoToLoginPage(navigationService, login);
                }
            }
        }

        /// <summary>
        /// Same flow for a chosen card: the login page is requested first, then the prompt is
        /// shown. Every failure path returns to the login page, and success hands the card to the
        /// greeting page under the key "cartao". Unlike TratarLoginBiometrico1Cartao, an error
        /// message does not trigger a second prompt.
        /// </summary>
        public async void TratarLoginBiometrico(INavigationService navigationService, Login login, Cartao cartao)
        {
            var validacaoBiometria = VerificarDisponibilidadeBiometria();

            Commom.GoToLoginPage(navigationService, login);

            if (validacaoBiometria.Result == true)
            {
                AuthenticationRequestConfiguration ByometricOptions = new AuthenticationRequestConfiguration("Autenticação Biométrica", "Toque no sensor de impressão digital para validar.")
                {
                    CancelTitle = "Cancelar"
                };

                FingerprintAuthenticationResult ByometricResult = await CrossFingerprint.Current.AuthenticateAsync(ByometricOptions);

                // Waits 30 s under the overlay, then requests the login page again before the
                // overlay closes.
                if (ByometricResult.Status == FingerprintAuthenticationResultStatus.TooManyAttempts)
                {
                    using (UserDialogs.Instance.Loading("Aguarde para realizar nova tentativa...", null, null, true, null))
                    {
                        Commom.Alert("Atenção", "Não foi possível realizar a sua Autenticação Biométrica, por erro ou cancelamento. Informe a senha para acessar.", _dialogService);

                        await Task.Delay(30000);

                        Commom.GoToLoginPage(navigationService, login);
                    }
                }
                else if (ByometricResult.Status == FingerprintAuthenticationResultStatus.Canceled ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.TooManyAttempts ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.Unknown ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.UnknownError ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.Failed)
                {
                    // Failure statuses alert and go back to the login page right away.
                    Commom.Alert("Atenção", "Não foi possível realizar a sua Autenticação Biométrica, por erro ou cancelamento. Informe a senha para acessar.", _dialogService);

                    Commom.GoToLoginPage(navigationService, login);
                }
                else if (ByometricResult.Status == FingerprintAuthenticationResultStatus.Succeeded)
                {
                    using (UserDialogs.Instance.Loading("Aguarde, realizando login biométrico...", null, null, true, null))
                    {
                        await Task.Delay(2000);

                        Preferences.Remove("BiometriaCanceladaPorLogin");

                        // The card travels to the greeting page under the key "cartao".
                        var navigationParameters = new NavigationParameters();
                        navigationParameters.Add("cartao", cartao);

                        Commom.GoToGreetingPage(navigationService, navigationParams: navigationParameters);
                    }
                }
            }
        }

        //Verifica se exite Biometria Fingerpint disponível no aparelho
        public async void TratarLoginBiometrico(INavigationService navigationService, Cartao cartao, NavigationParameters navigationParameters = null)
        {
            // Unlike the overload above, nothing navigates before the prompt. The login page is
            // reached only on failure, through the GoToLoginPage overload that takes the card.
            // When biometrics are unavailable the method only leaves the check's alerts behind.
            var validacaoBiometria = VerificarDisponibilidadeBiometria();

            if (validacaoBiometria.Result == true)
            {
                AuthenticationRequestConfiguration ByometricOptions = new AuthenticationRequestConfiguration("Autenticação Biométrica", "Toque no sensor de impressão digital para validar.")
                {
                    CancelTitle = "Cancelar"
                };

                FingerprintAuthenticationResult ByometricResult = await CrossFingerprint.Current.AuthenticateAsync(ByometricOptions);

                if (ByometricResult.Status == FingerprintAuthenticationResultStatus.TooManyAttempts)
                {
                    using (UserDialogs.Instance.Loading("Aguarde para realizar nova tentativa...", null, null, true, null))
                    {
                        Commom.Alert("Atenção", "Não foi possível realizar a sua Autenticação Biométrica, por erro ou cancelamento. Informe a senha para acessar.", _dialogService);

                        // After the 30 s wait, returns to the login page for this card.
                        await Task.Delay(30000);

                        Commom.GoToLoginPage(navigationService, cartao);
                    }
                }
                else if (ByometricResult.Status == FingerprintAuthenticationResultStatus.Canceled ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.TooManyAttempts ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.Unknown ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.UnknownError ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.Failed)
                {
                    Commom.Alert("Atenção", "Não foi possível realizar a sua Autenticação Biométrica, por erro ou cancelamento. Informe a senha para acessar.", _dialogService);

                    Commom.GoToLoginPage(navigationService, cartao);
                }
                else if (ByometricResult.Status == FingerprintAuthenticationResultStatus.Succeeded)
                {
                    // Success goes straight to the greeting page with the card. There is no
                    // loading overlay, and 'BiometriaCanceladaPorLogin' is left as is.
                    var navigationParametersConst = new NavigationParameters();
                    navigationParametersConst.Add("cartao", cartao);

                    Commom.GoToGreetingPage(navigationService, navigationParams: navigationParametersConst);
                }
            }
        }

        /// <summary>
        /// Puts navigation to viewpage behind a fingerprint prompt. Failures only alert, without
        /// the password hint used by the login flows, and no navigation takes place. Success
        /// navigates to viewpage with the parameter "digitalprint" set to true.
        /// </summary>
        public async void TratarVisualizacaoOtherServices(INavigationService navigationService, string viewpage)
        {
            var validacaoBiometria = VerificarDisponibilidadeBiometria();

            if (validacaoBiometria.Result == true)
            {
                AuthenticationRequestConfiguration ByometricOptions = new AuthenticationRequestConfiguration("Autenticação Biométrica", "Toque no sensor de impressão digital para validar.")
                {
                    CancelTitle = "Cancelar"
                };

                FingerprintAuthenticationResult ByometricResult = await CrossFingerprint.Current.AuthenticateAsync(ByometricOptions);

                if (ByometricResult.Status == FingerprintAuthenticationResultStatus.TooManyAttempts)
                {
                    using (UserDialogs.Instance.Loading("Aguarde para realizar nova tentativa...", null, null, true, null))
                    {
                        Commom.Alert("Atenção", "Não foi possível realizar a sua Autenticação Biométrica, por erro ou cancelamento.", _dialogService);

                        // Only waits; no navigation follows the 30 s delay.
                        await Task.Delay(30000);
                    }
                }
                else if (ByometricResult.Status == FingerprintAuthenticationResultStatus.Canceled ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.TooManyAttempts ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.Unknown ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.UnknownError ||
                     ByometricResult.Status == FingerprintAuthenticationResultStatus.Failed)
                {
                    Commom.Alert("Atenção", "Não foi possível realizar a sua Autenticação Biométrica, por erro ou cancelamento.", _dialogService);
                }
                else if (ByometricResult.Status == FingerprintAuthenticationResultStatus.Succeeded)
                {
                    var navigationParameters = new NavigationParameters();
                    navigationParameters.Add("digitalprint", true);

                    // viewpage is passed unchanged as the Prism navigation target.
                    await navigationService.NavigateAsync(viewpage, parameters: navigationParameters);
                }
            }
        }

        /// <summary>
        /// Returns true only when biometrics can be used and no saved login blocks them, and each
        /// false result raises an alert. Example: NoSensor alerts and returns false, leaving
        /// 'Biometria' alone. NoFingerprint shows mensagem (or the default text) and removes
        /// 'Biometria'. Available with one login whose Saved is false alerts, removes 'Biometria'
        /// and returns false.
        /// </summary>
        public async Task<bool> VerificarDisponibilidadeBiometria(string mensagem = null)
        {
            // The false argument does not let alternative, non-biometric authentication count as
            // available.
            FingerprintAvailability Availability = await CrossFingerprint.Current.GetAvailabilityAsync(false);

            // The device or platform cannot offer biometrics at all; the 'Biometria' preference is
            // not touched in this case.
            if (Availability == FingerprintAvailability.NoApi ||
                Availability == FingerprintAvailability.NoSensor ||
                Availability == FingerprintAvailability.Unknown ||
                Availability == FingerprintAvailability.NoImplementation)
            {
                Commom.Alert("Atenção", "O seu aparelho ou não suporta o uso de Biometria (login por impressão digital) ou o recurso está desligado.", _dialogService);

                return false;
            }

            // Hardware exists but permission or enrolment is missing. The caller's mensagem, when
            // given, replaces the default alert text.
            if (Availability == FingerprintAvailability.NoPermission ||
                Availability == FingerprintAvailability.NoFingerprint ||
                Availability == FingerprintAvailability.Denied)
            {
                if (mensagem == null)
                {
                    Commom.Alert("Atenção", "Para utilizar o recurso de Biometria (login por impressão digital) no aplicativo, é preciso que você autorize/habilite o mesmo no seu aparelho.", _dialogService);
                }
                else
                {
                    Commom.Alert("Atenção", mensagem, _dialogService);
                }

                Preferences.Remove("Biometria");

                return false;
            }

            if (Availability == FingerprintAvailability.Available)
            {
                // Stops at the first login whose Saved is false; an empty list passes the check.
                foreach (var itemLogins in _dataAccess.GetSavedLoginsList())
                {
                    if (!itemLogins.Saved)
                    {
                        Commom.Alert("Atenção", "Para habilitar o recurso de Biometria (login por impressão digital), é necessário que todos os cartões de acesso, cadastrados aqui no aplicativo, estejam configurados para 'Conexão Automática'.\n\nPara definir essa conexão automática para todos os seus cartões, acesse o menu 'Outros Serviços/Adicionar Cartão'", _dialogService);

                        Preferences.Remove("Biometria");

                        return false;
                    }
                }
            }

            // Also reached for any availability value not listed above, so such a value counts as
            // available.
            return true;
        }


        /// <summary>
        /// Silent version of VerificarDisponibilidadeBiometria: the same classification with no
        /// alerts and no mensagem. Unlike the alerting version, it removes 'Biometria' on every
        /// false result, including missing hardware or API.
        /// </summary>
        public async Task<bool> VerificarDisponibilidadeBiometriaStatus()
        {
            FingerprintAvailability Availability = await CrossFingerprint.Current.GetAvailabilityAsync(false);

            if (Availability == FingerprintAvailability.NoApi ||
                Availability == FingerprintAvailability.NoSensor ||
                Availability == FingerprintAvailability.Unknown ||
                Availability == FingerprintAvailability.NoImplementation)
            {
                Preferences.Remove("Biometria");

                return false;
            }

            if (Availability == FingerprintAvailability.NoPermission ||
                Availability == FingerprintAvailability.NoFingerprint ||
                Availability == FingerprintAvailability.Denied)
            {
                Preferences.Remove("Biometria");

                return false;
            }

            if (Availability == FingerprintAvailability.Available)
            {
                // Any login with Saved false makes biometrics unusable; an empty list leaves them
                // usable.
                foreach (var itemLogins in _dataAccess.GetSavedLoginsList())
                {
                    if (!itemLogins.Saved)
                    {
                        Preferences.Remove("Biometria");

                        return false;
                    }
                }

                return true;
            }

            // Availability values not listed above also yield true.
            return true;
        }
    }
}
