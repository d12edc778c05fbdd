/*
 * Drives a page that either adds a new saved card or edits an existing one, depending on the
 * "action" navigation parameter. OnNavigatedTo stores that action in _acao and, when editing,
 * stores the passed Cartao in _cartao. SaveCard and DeleteCard both read those fields, so
 * navigation must run before either command. Adding checks the form, rejects numbers already
 * stored through _dataAccess, validates the number and password with _services, and then inserts a
 * Login. Editing overwrites the stored Login. Deleting asks for confirmation and, on success,
 * rebuilds navigation to the saved cards list.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using GarroLor.Classes;
using GarroLor.Custom;
using GarroLor.DatabaseModels;
using GarroLor.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    public class AddEditCardsPageViewModel : ViewModelBase
    {

        private string _apresentacao = string.Empty;
        public string Apresentacao
        {
            get => _apresentacao;
            set => SetProperty(ref _apresentacao, value);
        }

        private string _buttonLabel = string.Empty;
        public string ButtonLabel
        {
            get => _buttonLabel;
            set => SetProperty(ref _buttonLabel, value);
        }

        private string _nomeCartao = string.Empty;
        public string NomeCartao
        {
            get => _nomeCartao;
            set => SetProperty(ref _nomeCartao, value);
        }

        private string _numeroCartao = string.Empty;
        public string NumeroCartao
        {
            get => _numeroCartao;
            set => SetProperty(ref _numeroCartao, value);
        }

        private string _senhaCartao = string.Empty;
        public string SenhaCartao
        {
            get => _senhaCartao;
            set => SetProperty(ref _senhaCartao, value);
        }

        private bool _deleteButtonVisible = false;
        public bool DeleteButtonVisible
        {
            get => _deleteButtonVisible;
            set => SetProperty(ref _deleteButtonVisible,value);
        }

        private bool _numeroIsEnabled = false;
        public bool NumeroIsEnabled
        {
            get => _numeroIsEnabled;
            set => SetProperty(ref _numeroIsEnabled,value);
        }

        private bool _senhaIsEnabled = false;
        public bool SenhaIsEnabled
        {
            get => _senhaIsEnabled;
            set => SetProperty(ref _senhaIsEnabled,value);
        }

        private bool _rememberLoginStatus = false;
        public bool RememberLoginStatus
        {
            get => _rememberLoginStatus;
            set => SetProperty(ref _rememberLoginStatus,value);
        }

        private bool _eyeEnabled = true;
        public bool EyeEnabled
        {
            get => _eyeEnabled;
            set => SetProperty(ref _eyeEnabled,value);
        }

        public ICommand SaveCommand { get; set; }

        public ICommand DeleteCommand { get; set; }

        private string _acao = string.Empty;
        /// <summary>
        /// Replaced by the "cartao" parameter in edit mode; the add branch of SaveCard never reads
        /// it.
        /// </summary>
        private Cartao _cartao = new Cartao();

        public AddEditCardsPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            SaveCommand = new DelegateCommand(SaveCard);
            DeleteCommand = new DelegateCommand(DeleteCard);
        }

        #region Funções sobrecarregadas

        public override void OnNavigatedTo(INavigationParameters parameters)
        {

            _dataAccess.SetCurrentPage("addeditcards");
            
            // Without an "action" key nothing is set and _acao stays empty, so a later SaveCard
            // takes the update branch.
            if (parameters.ContainsKey("action"))
            {
                _acao = parameters.GetValue<string>("action");

                if (_acao == "add")
                {
                    // Non-Android platforms get the same texts, with four leading spaces on the
                    // title and button label.
                    if (Device.RuntimePlatform == "Android")
                    {
                        Titulo  = "Adicionar Cartão";
                        Apresentacao = "Informe os dados do novo cartão.";
                        ButtonLabel = "Salvar Novo Cartão";
                    }
                    else
                    {
                        Titulo  = "    Adicionar Cartão";
                        Apresentacao = "Informe os dados do novo cartão.";
                        ButtonLabel = "    Salvar Novo Cartão";
                    }

                    // A card being added has nothing stored to delete yet, and every entry field
                    // is open for typing.
                    DeleteButtonVisible = false;
                    NumeroIsEnabled = true;
                    SenhaIsEnabled = true;
                    EyeEnabled = true;
                }
                else
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        Titulo  = "Atualizar Cartão";
                        Apresentacao = "Atualize os dados do cartão.";
                        ButtonLabel = "Atualizar Cartão";
                    }
                    else
                    {
                        Titulo  = "    Atualizar Cartão";
                        Apresentacao = "Atualize os dados do cartão.";
                        ButtonLabel = "    Atualizar Cartão";
                    }

                    // In update mode the number and password cannot be edited. SaveCard reuses
                    // _cartao.Numero, so the masked text shown in NumeroCartao is never saved
                    // back.
                    NumeroIsEnabled = false;
                    SenhaIsEnabled = false;
                    EyeEnabled = false;

                    if(parameters.ContainsKey("cartao"))
                    {
                        _cartao = parameters.GetValue<Cartao>("cartao");

                        NomeCartao = _cartao.NomeInterno;
                        NumeroCartao = Util.FormatarCartaoAsterisco(_cartao.Numero);
                        SenhaCartao = _cartao.Senha;

                        // The card that matches Acesso.Cliente.Cartao by both number and password
                        // cannot be deleted from this page; any other card shows the delete
                        // button.
                        if (Acesso.Cliente.Cartao.Numero.Equals(_cartao.Numero) && Acesso.Cliente.Cartao.Senha.Equals(_cartao.Senha))
                        {
                            DeleteButtonVisible = false;
                        }   
                        else
                        {
                            DeleteButtonVisible = true;
                        }

                        if (_cartao.Saved == true)
                        {
                            RememberLoginStatus = true;
                        }
                        else
                        {
                            RememberLoginStatus = false;
                        }
                    }
                    else
                    {
                        // Without a "cartao" parameter the page reports the problem and navigates
                        // back. GoBackAsync is not awaited, so this method returns first.
                        Commom.Alert("Não foi possível carregar os dados do cartão selecionado. Tente novamente.", _dialogService);
                        _navigationService.GoBackAsync();
                    }

                    
                }
            }        
        }

        #endregion

        private void SaveCard()
        {
            if (_acao == "add")
            {
                // Dots are removed before the length test, so "1234.5678.9012.3456" counts as 16
                // digits and passes. Fifteen digits, an empty name or an empty password stop here.
                if (NomeCartao.Length == 0 || NumeroCartao.Replace(".","").Length != 16 || SenhaCartao.Length == 0)
                {
                    Commom.Alert("Atenção", "Informe corretamente os dados do cartão.", _dialogService);
                    Commom.RedToast("Erro ao inserir novo cartão.");
                    return;
                }

                // The duplicate check against stored logins runs before the remote validation, so
                // a card that is already saved is rejected without a service call.
                if (_dataAccess.ExistLogin(NumeroCartao.Replace(".", "")))
                {
                    Commom.Alert("Atenção", $"Este cartão já está cadastrado.", _dialogService);
                    Commom.RedToast("Erro ao inserir novo cartão.");
                    return;
                }

                /* Certifica que o cartão é válido */
                ValidacaoLogin login = new ValidacaoLogin(_services.ValidateLogin(NumeroCartao.Replace(".", ""), SenhaCartao).DocumentElement);
                // Only status code "0" from the service counts as a valid card. Any other code
                // shows the service's own message and inserts nothing.
                if (login.Status.Codigo == "0")
                {
                    // The name is stored in upper case and the number without dots, the same form
                    // that ExistLogin received above.
                    Login _login = new Login
                    {
                        Nome = NomeCartao.ToUpper(),
                        Cartao = NumeroCartao.Replace(".", ""),
                        Senha = SenhaCartao,
                        Saved = RememberLoginStatus
                    };

                    _dataAccess.InsertLogin(_login);
                    Commom.Alert("Cartão adicionado com sucesso.", _dialogService);
                    Commom.GreenToast("Cadastro realizado com sucesso.");
                    _navigationService.GoBackAsync();
                }
                else
                {
                    Commom.Alert("Atenção", login.Status.Mensagem, _dialogService);
                }
            }
            else /* Atualizar cartão */
            {
                // Looks up the stored login by the original number and the current password, then
                // overwrites its fields; the edited name is again upper-cased.
                Login _login = _dataAccess.GetLogin(_cartao.Numero, SenhaCartao);

                _login.Nome = NomeCartao.ToUpper();
                _login.Cartao = _cartao.Numero;
                _login.Senha = SenhaCartao;
                _login.Saved = RememberLoginStatus;
                
                _dataAccess.UpdateLogin(_login);
                Commom.Alert("Cartão atualizado com sucesso.", _dialogService);
                Commom.GreenToast("Atualização realizada com sucesso.");
                _navigationService.GoBackAsync();
            }
        }

        private async void DeleteCard()
        {
            // Dots are removed before the lookup. When no login matches, the method ends silently
            // without a prompt.
            Login login = _dataAccess.GetLogin(_cartao.Numero.Replace(".", ""), SenhaCartao);

            if (login != null)
            {
                ConfirmConfig confirmConfig = new ConfirmConfig()
                {
                    Title = "Atenção",
                    Message = "Confirma exclusão do cartão " + login.Nome + ", final " + login.Cartao.Substring(12,4) + " ?",
                    OkText = "Sim",
                    CancelText = "Não"
                };

                if (await UserDialogs.Instance.ConfirmAsync(confirmConfig))
                {
                    // Only a return value of 1 counts as success; any other value skips the
                    // messages and the navigation.
                    if (_dataAccess.DeleteLogin(login) == 1)
                    {
                        Commom.Alert("Cartão removido com sucesso.", _dialogService);
                        Commom.GreenToast("Remoção realizada com sucesso.");

                        using (UserDialogs.Instance.Loading(_loadingMessage, null, null, true, null))
                        {
                            await Task.Delay(100);
                            await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage/SavedCardsListPage");
                        }
                    }
                }
            }
        }
    }
}
