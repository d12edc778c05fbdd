/*
 * Changes the password of one of the client's cards. Each arrival copies the client's card list
 * into CartoesCollection, or navigates back with an alert when the list is empty. AlterarSenha
 * checks the selected card and the three password fields, asks for confirmation, then sends the
 * card number with the current and new passwords. A successful change clears the selection and all
 * fields. A refused change keeps them so the user can correct them and retry.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GarroLor.Classes;
using static GarroLor.Custom.Util;
using GarroLor.Models;
using static GarroLor.Models.Acesso;
using static GarroLor.Models.MensagemErro;
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using Plugin.InputKit.Shared.Controls;
using Acr.UserDialogs;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    public class OtherServicesChangePWDPageViewModel : ViewModelBase
    { 
        public ICommand AlterarSenhaCommand { get; set; }

        private ObservableCollection<Cartao> _cartoesCollection = new ObservableCollection<Cartao>();
        public ObservableCollection<Cartao> CartoesCollection
        {
            get => _cartoesCollection;
            set => SetProperty(ref _cartoesCollection, value);
        }

        /// <summary>
        /// -1 means no card is chosen. AlterarSenha stops with a toast while the index is -1.
        /// </summary>
        private int _cartaoSelectedIndex = -1;
        public int CartaoSelectedIndex
        {
            get => _cartaoSelectedIndex;
            set => SetProperty(ref _cartaoSelectedIndex, value);
        }

        /// <summary>
        /// The three password fields start as empty strings, so the Length checks in AlterarSenha
        /// can run before any input.
        /// </summary>
        private string _senhaAtual = string.Empty;
        public string SenhaAtual
        {
            get => _senhaAtual;
            set => SetProperty(ref _senhaAtual, value);
        }

        private string _novaSenha = string.Empty;
        public string NovaSenha
        {
            get => _novaSenha;
            set => SetProperty(ref _novaSenha, value);
        }

        private string _novaSenhaConfirmada = string.Empty;
        public string NovaSenhaConfirmada
        {
            get => _novaSenhaConfirmada;
            set => SetProperty(ref _novaSenhaConfirmada, value);
        }

        public OtherServicesChangePWDPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Alterar Senha";
            AlterarSenhaCommand = new Command(AlterarSenha);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesAPwd1");
            Cliente = Acesso.Cliente;

            if (Cliente.CartoesCliente.Cartoes.Count > 0)
            {
                CarregarCartoes();
            }
            else
            {
                // The alert appears on any arrival with no cards, including a return by back
                // navigation. It is issued after the back navigation has started.
                _ = _navigationService.GoBackAsync();
                Commom.Alert("Atenção", "Não existem vias para solicitar a alteração de senha.", _dialogService);
            }
        }

        private void CarregarCartoes()
        {
            // A new copy of the client's card list. The selected index refers to a position in
            // this copy.
            CartoesCollection = new ObservableCollection<Cartao>(Cliente.CartoesCliente.Cartoes);
        }

        private async void AlterarSenha()
        {
            // Checks run in order: selected card, three non-empty fields, matching new passwords.
            // The first check that fails shows an orange toast and stops the method.
            if (CartaoSelectedIndex != -1)
            {
                if (SenhaAtual.Length > 0 && NovaSenha.Length > 0 && NovaSenhaConfirmada.Length > 0 )
                {
                    // string.Equals compares ordinally and case-sensitively, so "Abc1" and "abc1"
                    // do not match.
                    if(string.Equals(NovaSenha,NovaSenhaConfirmada))
                    {
                        bool result = await UserDialogs.Instance.ConfirmAsync(
                          new ConfirmConfig
                          {
                              Title = "Atenção",
                              Message = $"Você deseja realmente alterar a senha ?",
                              OkText = "Sim",
                              CancelText = "Não"
                          }
                        );

                        // Declining the confirmation leaves the page, and the typed passwords go
                        // with it.
                        if (result)
                        {
                            if (Commom.DoIHaveConnection())
                            {
                                RetornoEnvio re = new RetornoEnvio();
                                Cartao cartao = CartoesCollection[CartaoSelectedIndex];
                                try
                                {
                                    ListBuilder<RetornoEnvio>.Build(_services.SendChangePWD(cartao.Numero, SenhaAtual, NovaSenha).DocumentElement, "erro", ref re);
                                }
                                catch (Exception)
                                {
                                    // An exception shows an alert and returns. The selection and
                                    // all fields are kept.
                                    Commom.Alert("Atenção", "Não foi possível alterar a senha.", _dialogService);
                                    return;
                                }

                                if (re.Status.Mensagem != "OK")
                                {
                                    // A refused change shows only a red toast. The fields stay
                                    // filled for another attempt.
                                    Commom.RedToast(re.Status.Mensagem, "Não foi possível alterar a senha.");
                                }
                                else
                                {
                                    Commom.GreenToast(re.Status.Mensagem, "Senha alterada com sucesso.", 2);

                                    // After a success the selection and all three fields are
                                    // cleared, so a repeated tap stops at the card check.
                                    CartaoSelectedIndex = -1;
                                    SenhaAtual = string.Empty;
                                    NovaSenha = string.Empty;
                                    NovaSenhaConfirmada = string.Empty;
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
                        Commom.OrangeToast("Confirme corretamente a nova senha.");
                    }
                }
                else
                {
                    Commom.OrangeToast("Preencha corretamente os campos de senha.");
                }
            }
            else 
            {
                Commom.OrangeToast("Selecione uma via do cartão.");
            }
        }
    }
}
