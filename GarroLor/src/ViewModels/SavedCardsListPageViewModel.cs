/*
 * Shows the user's saved cards and opens the add-card page. OnNavigatedTo fills
 * SavedCardsCollection from a cartoes navigation parameter when the caller sends one, and
 * otherwise loads the list from _dataAccess. A failed load shows a toast, then the error is added
 * to the base error list and sent.
 */
using GarroLor.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace GarroLor.ViewModels
{
    public class SavedCardsListPageViewModel : ViewModelBase
    {
        private ObservableCollection<Cartao> _savedCardsCollection;
        public ObservableCollection<Cartao> SavedCardsCollection { get => _savedCardsCollection; set => SetProperty(ref _savedCardsCollection, value); }

        INavigationService _navigationServiceButtom;
        /// <summary>
        /// Holds the injected navigation service as a bindable property, set once in the
        /// constructor.
        /// </summary>
        public INavigationService NavigationServiceButtom { get => _navigationServiceButtom; set => SetProperty(ref _navigationServiceButtom, value); }
        public ICommand AddCommand { get; set; }
        public SavedCardsListPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Titulo = "Adicionar Cartão";
            NavigationServiceButtom = navigationService;
            AddCommand = new DelegateCommand(AddNewCard);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("addcards");
            // A cartoes parameter, as sent by the menu's SavedCardsList, is used as is; storage is
            // read only when it is absent.
            if (parameters.ContainsKey("cartoes"))
            {
                List<Cartao> _cartoes = parameters.GetValue<List<Cartao>>("cartoes").ToList();
                SavedCardsCollection = null;
                SavedCardsCollection = new ObservableCollection<Cartao>(_cartoes);
            }
            else
            {
                ObterCartoes();
            }
        }

        private async void AddNewCard()
        {
            NavigationParameters parametros = new NavigationParameters
            {
                { "action", "add" }
            };
            CanNavigateHome = false;
            // Relative navigation pushes AddEditCardsPage with action=add onto the current stack.
            await _navigationService.NavigateAsync("AddEditCardsPage", parametros);
            CanNavigateHome = true;
        }

        private void ObterCartoes()
        {
            try
            {
                SavedCardsCollection = null;
                SavedCardsCollection = new ObservableCollection<Cartao>(_dataAccess.GetSavedCardsList());
            }
            catch (System.AggregateException aggEx)
            {
                // AggregateException only gets a different toast; both catch paths log an entry
                // tagged AddCards/ObterCartoes with the app version and platform, then send the
                // error list.
                Classes.Commom.RedToast("Não foi possível recuperar a lista de cartões.");

                ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("AddCards", "ObterCartoes", _appVersion + " - " + _currentPlatform, aggEx));
                SendListErrors();
            }
            catch (Exception ex)
            {
                // Any other failure while reading the saved cards lands here, leaving
                // SavedCardsCollection null because it was cleared before the read.
                Classes.Commom.RedToast("Erro ao obter a lista de cartões.");

                ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("AddCards", "ObterCartoes", _appVersion + " - " + _currentPlatform, ex));
                SendListErrors();
            }
        }
    }
}
