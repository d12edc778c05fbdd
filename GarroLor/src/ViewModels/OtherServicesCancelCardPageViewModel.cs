/*
 * Cancels one of the client's card copies. On arrival the client's card list is copied into
 * CartoesCollection. The user picks a card, a reason in a radio group and whether to request a
 * replacement. CancelarVia then confirms, sends the cancel request and, on success, removes the
 * card from the client's list and rebuilds the page by calling OnNavigatedTo(null). The reason and
 * replacement inputs come from the static RadioGroup and CheckBoxSegundaVia controls. When no
 * cards remain, the page navigates back.
 */
using GarroLor.Classes;
using static GarroLor.Custom.Util;
using GarroLor.Models;
using static GarroLor.Models.Acesso;
using static GarroLor.Models.MensagemErro;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Commands;
using Plugin.InputKit.Shared.Controls;
using Acr.UserDialogs;
using Plugin.Connectivity;

namespace GarroLor.ViewModels
{
    public class OtherServicesCancelCardPageViewModel : ViewModelBase
    {
        public DelegateCommand CancelarCommand { get; set; }

        public DelegateCommand MotivoCommand { get; set; }

        public DelegateCommand SegundaViaCommand { get; set; }

        /// <summary>
        /// Starts at "5", the value mapped to radio index 0, so it matches the first option before
        /// MotivoCommand ever runs.
        /// </summary>
        private string _opcao = "5";
        /// <summary>
        /// Both static controls are read and written directly by this view model. They must be
        /// assigned before MotivoCommand, SegundaViaCommand or a successful cancel runs, or a
        /// NullReferenceException is thrown.
        /// </summary>
        public static RadioButtonGroupView RadioGroup { get; set; }

        public static CheckBox CheckBoxSegundaVia { get; set; }

        private ObservableCollection<Cartao> _cartoesCollection = new ObservableCollection<Cartao>();
        public ObservableCollection<Cartao> CartoesCollection
        {
            get => _cartoesCollection;
            set => SetProperty(ref _cartoesCollection, value);
        }

        public string Opcao
        {
            get => _opcao;
            set => SetProperty(ref _opcao, value);
        }

        /// <summary>
        /// -1 means no card is chosen. CancelarVia refuses to continue while the index is -1.
        /// </summary>
        private int _cartaoSelectedIndex = -1;
        /// <summary>
        /// Replacement flag sent with the request, either "S" or "N".
        /// </summary>
        private string _segundaVia = "N";

        public string SegundaVia
        {
            get => _segundaVia;
            set => SetProperty(ref _segundaVia, value);
        }

        public int CartaoSelectedIndex
        {
            get => _cartaoSelectedIndex;
            set => SetProperty(ref _cartaoSelectedIndex, value);
        }

        public OtherServicesCancelCardPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
           : base(navigationService, dialogService)
        {
            Titulo = "Cancelar Cartão";
            CancelarCommand = new DelegateCommand(CancelarVia);
            MotivoCommand = new DelegateCommand(OnRadioButtonChecked);
            SegundaViaCommand = new DelegateCommand(SegundaViaChecked);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesCVia");
            Cliente = Acesso.Cliente;

            // With cards present, the list is rebuilt on every call, including the call that
            // follows a successful cancel.
            if (Cliente.CartoesCliente.Cartoes.Count > 0)
            {
                CarregarCartoes();
            }
            else
            {
                // CancelarVia passes null after a successful cancel. If that cancel removed the
                // last card, the page goes back without an alert.
                if (parameters == null)
                {
                    _ = _navigationService.GoBackAsync();
                }
                else
                {
                    // The alert appears only on a fresh navigation. Arriving back at this page
                    // with no cards does nothing.
                    if (parameters.GetNavigationMode() == NavigationMode.New)
                    {
                        Commom.Alert("Atenção", "Não existem mais vias para solicitar cancelamento.", _dialogService);
                        _ = _navigationService.GoBackAsync();
                    }
                }
            }
        }

        private void OnRadioButtonChecked()
        {
            // Indexes 0, 1 and 2 map to the reason codes sent in the request. Any other index
            // leaves Opcao unchanged.
            switch (RadioGroup.SelectedIndex)
            {
                case 0:
                    Opcao = "5"; // Cancelar via func. adicional
                    break;
                case 1:
                    Opcao = "6"; // Cancelar via func. normal
                    break;
                case 2:
                    Opcao = "9"; // Cancelar via por outros motivos
                    break;
                default:
                    break;
            }
        }

        private void SegundaViaChecked()
        {
            SegundaVia = CheckBoxSegundaVia.IsChecked ? "S" : "N";
        }

        private void CarregarCartoes()
        {
            // A new copy of the client's list is made each time. A card removed from
            // Cliente.CartoesCliente.Cartoes stays on screen until this runs again.
            CartoesCollection = new ObservableCollection<Cartao>(Cliente.CartoesCliente.Cartoes);
        }

        private async void CancelarVia()
        {
            if (_cartaoSelectedIndex != -1)
            {
                string strAlert = string.Empty;
                Cartao cartao = CartoesCollection[CartaoSelectedIndex];
                // Takes four characters starting at index 12. For a 16-digit number such as
                // 1234567812345678 this gives 5678. A number shorter than 16 characters makes
                // Substring throw.
                string lastDigitos = cartao.Numero.Substring(12, 4);
                string portador = cartao.Nome;

                if (SegundaVia == "S") // Ativa Flag para segunda via
                    strAlert = $"Deseja cancelar a via do cartão final {lastDigitos} de {portador} e solicitar uma nova via ?";

                else
                    strAlert = $"Deseja cancelar a via do cartão final {lastDigitos} de {portador} ?\n\nObservação: não será solicitada nova via.";
                
                // Aviso para confirmar o cancelamento
                bool result = await UserDialogs.Instance.ConfirmAsync(
                  new ConfirmConfig
                  {
                      Title = "Atenção",
                      Message = strAlert,
                      OkText = "Sim",
                      CancelText = "Não"
                  }
                );

                // Declining the confirmation leaves the page rather than returning to the form.
                if (result)
                {
                    if (Commom.DoIHaveConnection())
                    {
                        RetornoEnvio re = new RetornoEnvio();
                        Cartao card = CartoesCollection[CartaoSelectedIndex];
                        try
                        {
                            ListBuilder<RetornoEnvio>.Build(_services.SendCardCancel(card.Numero, Opcao, SegundaVia).DocumentElement, "erro", ref re);
                        }
                        catch (Exception)
                        {
                            // A failed request shows an alert and returns without inspecting re.
                            // The selection and inputs stay as they were.
                            Commom.Alert("Atenção", "Não foi possível cancelar a via.", _dialogService);
                            return;
                        }

                        // A refused cancel keeps the card and all inputs, so the user can retry.
                        if (re.Status.Mensagem != "OK")
                        {
                            Commom.Alert("Atenção", re.Status.Mensagem, "Não foi possível cancelar a via.", _dialogService);
                            Commom.RedToast(re.Status.Mensagem, "Não foi possível cancelar a via.");
                        }
                        else
                        {
                            Commom.Alert("Atenção", re.Status.Mensagem, $"Cartão final {lastDigitos} de {portador}, cancelado com sucesso.", _dialogService);
                            Commom.GreenToast(re.Status.Mensagem, $"Cartão final {lastDigitos} de {portador}, cancelado com sucesso.", 2);
                            
                            // The card is removed from the client's own list by reference.
                            // OnNavigatedTo(null) below then rebuilds CartoesCollection from that
                            // list, or goes back if it is now empty.
                            Cliente.CartoesCliente.Cartoes.Remove(card);
                            
                            CartaoSelectedIndex = -1;                           // Reset flag item selecionado
                            // Opcao itself is not assigned here. It changes only when
                            // MotivoCommand runs.
                            RadioGroup.SelectedIndex = 0;                       // Reset Radio Button para primeiro item
                            SegundaVia = "N";                                   // Reset flag para segunda via
                            CheckBoxSegundaVia.IsChecked = false;               // Reseta check para segunda via

                            OnNavigatedTo(null);
                        }
                    }
                    else
                    {
                        Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
                    }
                }
                else
                {
                    await _navigationService.GoBackAsync();
                }
            }
            else
            {
                Commom.OrangeToast("Selecione uma via do cartão.");
            }
        }
    }
}
