/*
 * Re-registers the device for push notifications and reports the new token with the app version to
 * the service. SyncronizeNotification clears Acesso.TokenNotification, asks the platform Firebase
 * implementation for a handshake, waits a fixed five seconds and then checks whether the token is
 * non-empty before sending it.
 */
using Acr.UserDialogs;
using GarroLor.Classes;
using GarroLor.Models;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    public class OtherServicesSynchronizationPageViewModel : ViewModelBase
    {
        #region variáveis de tela

        public ICommand SyncCommand { get; set; }

        #endregion

        #region Constructor

        public OtherServicesSynchronizationPageViewModel(INavigationService navigationService
                            , IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Sincronização";
            SyncCommand = new Command(SyncronizeNotification);
        }

        #endregion

        #region Ações TELA

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicessyncronization");
        }

        private async void SyncronizeNotification(object obj)
        {
            // Cleared first so a token left over from an earlier run cannot count as success.
            Acesso.TokenNotification = "";

            try
            {
                using (UserDialogs.Instance.Loading("Aguarde, sincronizando...", null, null, true))
                {
                    //get new token
                    DependencyService.Get<Interfaces.IAppFirebase>().FireBaseHandShake();
                    // Fixed wait for the token to be filled in; if it arrives later than this, the
                    // attempt is reported as failed and has to be repeated.
                    await Task.Delay(5000);

                    if (!string.IsNullOrEmpty(Acesso.TokenNotification))
                    {
                        // Sends the token with _appVersion; the success alert appears only when
                        // this call returns without throwing.
                        _services.SendDataSynchronization(Acesso.TokenNotification, _appVersion);

                        Commom.Alert("Sucesso", "Sincronização realizada com sucesso !!!");
                    }
                    else
                    {
                        Commom.Alert("Atenção", "Não foi possível realizar a sincronização. Aguarde alguns segundos e tente novamente.");
                    }
                }
            }
            catch (Exception e)
            {
                ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("Sincronização", "SyncronizeNotification", _appVersion + " - " + _currentPlatform, e));
                SendListErrors();

                Commom.Alert("Atenção", "Não foi possível realizar a sincronização. Aguarde alguns segundos e tente novamente.");
            }
        }
        #endregion
    }
}
