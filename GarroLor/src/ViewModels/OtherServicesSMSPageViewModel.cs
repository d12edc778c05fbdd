/*
 * Lets the client turn SMS alerts on or off with a two-option radio group and sends the choice to
 * the service. OnNavigatedTo sets the group from the stored Cliente.TipoEnvioSMS.
 * TipoAlertaCommand asks for confirmation, then either sends the new option through SendOption or
 * restores the stored one by calling OnNavigatedTo again. Index 0 maps to "S" and index 1 to "N"
 * in both directions, and the static RadioGroup must be assigned before navigation since both the
 * handler and OnNavigatedTo read it.
 */
using Acr.UserDialogs;
using GarroLor.Classes;
using static GarroLor.Custom.Util;
using GarroLor.Models;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Plugin.InputKit.Shared.Controls;
using static GarroLor.Models.MensagemErro;
using static GarroLor.Models.Acesso;

namespace GarroLor.ViewModels
{
    public class OtherServicesSMSPageViewModel : ViewModelBase
    {
        #region variáveis de tela

        private bool _alterou = false;

        public ICommand TipoAlertaCommand { get; set; }

        /// <summary>
        /// Static, so every instance of this view model reads and writes the last group assigned
        /// here.
        /// </summary>
        public static RadioButtonGroupView RadioGroup { get; set; }

        /// <summary>
        /// Set only after the user confirms; SendOption does nothing unless it is true and clears
        /// it once the service has answered.
        /// </summary>
        public bool Alterou { get => _alterou; set => SetProperty(ref _alterou, value); }

        #endregion

        #region Constructor

        public OtherServicesSMSPageViewModel(INavigationService navigationService
                                , IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Alertas/SMS";
            TipoAlertaCommand = new Command(() => OnRadioButtonChecked());
        }

        #endregion

        #region Ações TELA

        private async void OnRadioButtonChecked()
        {
            string tipo = string.Empty;

            switch (RadioGroup.SelectedIndex)
            {
                case 0: { tipo = "RECEBER alertas em seu celular.\n\nConfirma alteração ?"; break; }
                case 1: { tipo = "NÃO RECEBER alertas em seu celular.\n\nConfirma alteração ?"; break; }
            }

            var confirmConfig = new ConfirmConfig
            {
                Title = "Atenção",
                Message = "Você está optando por " + tipo,
                OkText = "Sim",
                CancelText = "Não",
            };

            if (await UserDialogs.Instance.ConfirmAsync(confirmConfig))
            {
                Alterou = true;
                SendOption();
            }
            else
            {
                // Declining puts the radio selection back to the value stored on Cliente.
                this.OnNavigatedTo(null);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesSMS");
            Cliente = Acesso.Cliente;

            switch (Cliente.TipoEnvioSMS)
            {
                case "S": RadioGroup.SelectedIndex = 0; break;
                case "N": RadioGroup.SelectedIndex = 1; break;
                // Any value other than "S" or "N", null included, is shown as receiving alerts.
                default: RadioGroup.SelectedIndex = 0; break;
            }
        }

        /// <summary>
        /// Calls the service synchronously on the calling thread and reads the status from the
        /// "erro" element of the response.
        /// </summary>
        private void SendOption()
        {
            if (Commom.DoIHaveConnection())
            {
                RetornoEnvio retornoErro = new RetornoEnvio();

                try
                {
                    if (this.Alterou)
                    {
                        string tipo = string.Empty;

                        switch (RadioGroup.SelectedIndex)
                        {
                            case 0: { tipo = "S"; break; }
                            case 1: { tipo = "N"; break; }
                        }

                        ListBuilder<RetornoEnvio>.Build(_services.SendNotificationSMSOption(tipo).DocumentElement, "erro", ref retornoErro);

                        // "OK" in Status.Mensagem means accepted. Only then is Cliente updated, so
                        // a later cancelled change reverts to the new value.
                        if (retornoErro.Status.Mensagem != "OK")
                        {
                            Commom.RedToast(retornoErro.Status.Mensagem, "Não foi possível enviar a opção de alerta.", 0);
                        }
                        else
                        {
                            Cliente.TipoEnvioSMS = tipo;
                            Commom.GreenToast(retornoErro.Status.Mensagem, "Alerta alterado com sucesso.", 2);
                        }

                        Alterou = false;
                    }
                }
                catch (Exception e)
                {
                    Commom.RedToast("Erro ao enviar a opção de alerta.");

                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outras Serviços - Alerta", "SendOption", _appVersion + " - " + _currentPlatform, e));
                    SendListErrors();
                }
            }
            else
            {
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }
        #endregion
    }
}
