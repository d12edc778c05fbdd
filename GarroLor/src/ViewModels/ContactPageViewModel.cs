/*
 * Backs a contact form that sends an e-mail address, a chosen category and a message through
 * _services. It also offers a button that opens a WhatsApp chat with a prefilled greeting.
 * SendContact checks connectivity and the fields, calls the service and hands the response element
 * to TratarRetorno, which clears the form only when the status message is "OK". OnNavigatedTo
 * turns WhatsApp support on based on the length of the client's formatted number. Exceptions are
 * recorded in ErrorList and sent with SendListErrors.
 */
using GarroLor.Classes;
using GarroLor.Custom;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Xml;
using Xamarin.Essentials;
using static GarroLor.Custom.Util;
using static GarroLor.Models.Acesso;

namespace GarroLor.ViewModels
{
    public class ContactPageViewModel : ViewModelBase, INavigationAware, INavigatedAware
    {

        #region Field members

        public DelegateCommand SendContactCommand { get; set; }
        public DelegateCommand WhatsAppCommand { get; set; }

        private string _email;
        private string _categoria;
        private string _mensagem;
        private List<string> _categorias;
        private bool _temWhatsApp;

        #endregion

        #region Bound Properties

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);

        }
        public string Categoria
        {
            get => _categoria;
            set => SetProperty(ref _categoria, value);
        }
        public List<string> Categorias
        {
            get => _categorias;
            set => SetProperty(ref _categorias, value);
        }
        public string Mensagem
        {
            get => _mensagem;
            set => SetProperty(ref _mensagem, value);
        }

        public bool TemWhatsApp
        {
            get => _temWhatsApp;
            set => SetProperty(ref _temWhatsApp, value);
        }

        #endregion

        #region Constructors

        public ContactPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Titulo = "Fale Conosco";

            Cliente = Acesso.Cliente;
            Configuracao = Acesso.Configuracao;
            Email = Cliente.Email;
            Mensagem = string.Empty;

            SendContactCommand = new DelegateCommand(SendContact);
            WhatsAppCommand = new DelegateCommand(CallWhatsApp);

            CarregarCategorias();
        }

        #endregion

        #region Overrides

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("contact");

            // Only formatted numbers of 12 or 13 characters turn WhatsApp on, and nothing here
            // sets it back to false.
            if (Cliente.NumeroWhatsappFormatado.Length == 13 || Cliente.NumeroWhatsappFormatado.Length == 12)
            {
                TemWhatsApp = true;
            }
        }

        #endregion

        #region helpers

        private void CarregarCategorias()
        {
            Categorias = new List<string>(new[]
            {
                "Aumento de Limite",
                "Elogio",
                "Pedido",
                "Reclamação",
                "Solicitar 2a Via",
                "Sugestão",
                "Outro",
                "Desbloqueio de Conta"
            });

            // Sorting uses the current culture, so "Desbloqueio de Conta", listed last, ends up
            // between "Aumento de Limite" and "Elogio".
            Categorias.Sort();
        }
        private void SendContact()
        {
            if (Commom.DoIHaveConnection())
            {
                try
                {
                    // All three fields are required, and Categoria stays null until one is picked.
                    // A null Email throws here and is handled by the catch below.
                    if (Email.Length > 0 && Categoria != null && Mensagem.Length > 0)
                    {
                        if (ValidarEmail(Email))
                        {
                            var contatoXml = _services.SendContact(Email, Categoria, Mensagem).DocumentElement;

                            TratarRetorno(contatoXml);
                            
                        }
                        else
                        {
                            Commom.RedToast("Informe um e-mail válido.");
                        } 
                    }
                    else
                    {
                        Commom.RedToast("Preencha todos os campos antes de enviar.");
                    }
                    
                        
                }
                catch (Exception ex)
                {
                    Commom.RedToast("Erro ao enviar o fale conosco.");

                    ErrorList.Add(
                        MensagemErrorFactory.NovaMensagemError("Contact", "SendContact",
                            _appVersion + " - " + _currentPlatform, ex)
                    );

                    SendListErrors();
                }
            }
            else
            {
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        private void TratarRetorno(XmlElement element)
        {
            try
            {
                RetornoEnvio _retornoEnvio = new RetornoEnvio();

                if (element != null)
                {
                    // Fills _retornoEnvio from the "erro" elements of the response. Success
                    // depends only on a status message equal to "OK".
                    ListBuilder<RetornoEnvio>.Build(element, "erro", ref _retornoEnvio);

                    if (_retornoEnvio.Status.Mensagem != "OK")
                    {
                        Commom.RedToast(_retornoEnvio.Status.Mensagem, "Não foi possível enviar a mensagem.", 0);
                    }
                    else
                    {
                        

                        // After a successful send, the e-mail is reset to the client's address,
                        // the category is cleared and the message is emptied.
                        Email = Cliente.Email.Length > 0 ? Cliente.Email : "";
                        Categoria = null;
                        Mensagem = string.Empty;
                        Commom.Alert("Fale Conosco", _retornoEnvio.Status.Mensagem, "Mensagem enviada com sucesso.", _dialogService);
                    }
                }
                else
                {
                    Commom.RedToast("Não foi possível enviar a mensagem. Tente mais tarde.");
                }
            }
            catch (Exception ex)
            {
                ErrorList.Add(
                        MensagemErrorFactory.NovaMensagemError("Contact", "TratarRetorno",
                            _appVersion + " - " + _currentPlatform, ex)
                    );

                throw ex;
            }
        }
        
        private void CallWhatsApp()
        {
            if (Commom.DoIHaveConnection())
            {
                // Falls back to the abbreviated name when Nome is empty.
                string lNomeExibicao = Cliente.Nome.Length > 0 ? Cliente.Nome : Cliente.NomeAbreviado;
                string lTextoMensagem = MontarCumprimento() +
                                        ", \n\nMeu nome é " + lNomeExibicao +
                                        " e preciso de um atendimento para o meu cartão " + Configuracao.Bandeira +
                                        ".\n\nObrigado";

                // The greeting text is appended to the chat URI as built. The launch task is not
                // awaited, so the method neither waits for the app nor checks whether it opened.
                Launcher.TryOpenAsync(new Uri("https://wa.me/" + Cliente.NumeroWhatsappFormatado + "/?text=" + lTextoMensagem));
            }
            else
            {
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        #endregion

    }
}
