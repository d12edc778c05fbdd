/*
 * Unlocks one of the client's blocked cards after the user types its number, the holder's
 * identifier and the holder's birth date. OnNavigatedTo picks the prompt text, and which
 * identifier field to show, from the client's identification type in the shared Models.Acesso
 * state. DesbloquearVia validates the inputs locally, looks the card up among the client's blocked
 * cards, asks for confirmation and sends the request on a worker thread. The reply's
 * Status.Mensagem decides the outcome. On success the card moves from the blocked list to the
 * client's card list in Models.Acesso, the fields are cleared and the prompt is rebuilt.
 */
using Acr.UserDialogs;
using GarroLor.Classes;
using GarroLor.Custom;
using GarroLor.Enum;
using GarroLor.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;

namespace GarroLor.ViewModels
{
    public class OtherServicesUnlockCardPageViewModel : ViewModelBase
    {
        #region Propriedades bindadas à view

        private string _numero = string.Empty;
        public string Numero
        {
            get => _numero;
            set => SetProperty(ref _numero, value);
        }

        private string _identificador = string.Empty;
        public string Identificador
        {
            get => _identificador;
            set => SetProperty(ref _identificador, value);
        }

        private string _nascimento = string.Empty;
        public string Nascimento
        {
            get => _nascimento;
            set => SetProperty(ref _nascimento, value);
        }

        private bool _showCPF;
        public bool ShowCPF
        {
            get => _showCPF;
            set => SetProperty(ref _showCPF, value);
        }

        private bool _showID;
        public bool ShowID
        {
            get => _showID;
            set => SetProperty(ref _showID, value);
        }

        private string _textoTipoIdentificador = string.Empty;
        public string TextoTipoIdentificador
        {
            get => _textoTipoIdentificador;
            set => SetProperty(ref _textoTipoIdentificador, value);
        }

        private AppEnumerators.TipoIdentificacao _tipo;
        public AppEnumerators.TipoIdentificacao Tipo
        {
            get => _tipo;
            set => SetProperty(ref _tipo, value);
        }

        public DelegateCommand DesbloquearCommand { get; set; }

        #endregion

        #region Construtor
        public OtherServicesUnlockCardPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Desbloquear Cartão";
            DesbloquearCommand = new DelegateCommand(DesbloquearVia);
        }

        /// <summary>
        /// Neither ShowCPF nor ShowID is set back to false in this class. The parameters argument
        /// is not read, which lets DesbloquearVia call this method with null after a successful
        /// unlock.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesDVia");

            if (Models.Acesso.Cliente.TipoIdentificacao.Equals(AppEnumerators.TipoIdentificacao.CPF))
            {
                ShowCPF = true;
                TextoTipoIdentificador = $"Digite o número do cartão que deseja desbloquear, {Environment.NewLine} o CPF e data de nascimento do titular do cartão.";
            }
            else
            {
                ShowID = true;
                TextoTipoIdentificador = $"Digite o número do cartão que deseja desbloquear, {Environment.NewLine} o número identificador e data de nascimento do titular do cartão.";
            }
        }
        #endregion

        #region Métodos Privados
        private async void DesbloquearVia()
        {
            // The cheap length checks run first. A birth date shorter than ten characters is
            // rejected before its format is checked; "01/02/1990", for example, has exactly ten.
            if (Numero.Length == 0 || Identificador.Length == 0 || Nascimento.Length < 10)
            {
                Commom.OrangeToast("Preencha os dados corretamente.");
                return;
            }

            //verifica se o cartão existe
            Cartao _cartaoSelecionado = Models.Acesso.Cliente.CartoesBloqueados.Cartoes.Find(x => x.Numero == Numero.Replace(".", ""));

            // The typed number, with its dots removed, is matched only against the blocked cards.
            // An active card, or a number that does not match after removing dots, lands here and
            // clears the number field.
            if (_cartaoSelecionado == null)
            {
                Commom.Alert("Atenção", "Cartão inválido ou incorreto.", _dialogService);
                Commom.RedToast("Cartão inválido ou incorreto.");
                Numero = string.Empty;
                return;
            }

            // The CPF check applies only to clients identified by CPF. For other identifier types
            // any non-empty text passes.
            if (Models.Acesso.Cliente.TipoIdentificacao == AppEnumerators.TipoIdentificacao.CPF && !Util.IsCpf(Identificador))
            {
                Commom.Alert("Atenção", "CPF inválido.", _dialogService);
                Commom.RedToast("CPF inválido.");
                Identificador = string.Empty;
                return;
            }

            if (!Util.IsDate(Nascimento))
            {
                Commom.Alert("Atenção", "Data de Nascimento inválida.", _dialogService);
                Commom.RedToast("Data de Nascimento inválida.");
                Nascimento = string.Empty;
                return;
            }

            // Takes characters 12 to 15 of the stored number, which are the last four for a
            // 16-character number. A stored number shorter than 16 characters makes Substring
            // throw.
            string lastDigitos = _cartaoSelecionado.Numero.Substring(12, 4);
            string portador = _cartaoSelecionado.Nome;

                        // Declining goes back to the previous page. The connection is checked only
                        // after the user agrees.
                        if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                        {
                            Title = $"Atenção",
                            Message = $"Confirma o desbloqueio do cartão final {lastDigitos} de {portador} ?",
                            OkText = "Sim",
                            CancelText = "Não",
                        }))
            {
                if (Commom.DoIHaveConnection())
                {
                    RetornoEnvio Retorno = new RetornoEnvio();
                    try
                    {
                        // The service call runs on a worker thread, and ListBuilder turns the
                        // reply's "erro" element into Retorno. An exception from either step shows
                        // a retry alert and returns, with nothing added to ErrorList.
                        var resposta = await Task.Run(() => _services.SendCardUnlock(_cartaoSelecionado.Numero, Identificador, Nascimento));
                        Util.ListBuilder<RetornoEnvio>.Build(resposta.DocumentElement, "erro", ref Retorno);
                    }
                    catch (Exception)
                    {
                        Commom.Alert("Atenção", "Não foi possível desbloquear o cartão. Tente novamente.", _dialogService);
                        return;
                    }

                    // Success is decided by the message text being exactly "OK", not by a status
                    // code. Any other message is shown to the user as the reason.
                    if (Retorno.Status.Mensagem != "OK")
                    {
                        Commom.Alert("Atenção", $"{Retorno.Status.Mensagem}", $"Não foi possível desbloquear a via. Verifique os dados informados.", _dialogService);
                        Commom.RedToast($"{Retorno.Status.Mensagem}", $"Não foi possível desbloquear a via. Verifique os dados informados.");
                    }
                    else
                    {
                        Commom.Alert("Atenção", $"{Retorno.Status.Mensagem}", $"Cartão final {lastDigitos} de {portador}, desbloqueado com sucesso.", _dialogService);
                        Commom.GreenToast($"{Retorno.Status.Mensagem}", $"Cartão final {lastDigitos} de {portador}, desbloqueada com sucesso.");

                        //remove o cartão bloqueado
                        Models.Acesso.Cliente.CartoesBloqueados.Cartoes.Remove(_cartaoSelecionado);

                        //adiciona o cartão desbloqueado
                        Models.Acesso.Cliente.CartoesCliente.Cartoes.Add(_cartaoSelecionado);

                        // Clearing the fields and calling OnNavigatedTo(null) resets the form so
                        // another card can be unlocked.
                        Numero = string.Empty;
                        Identificador = string.Empty;
                        Nascimento = string.Empty;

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
        #endregion
    }
}
