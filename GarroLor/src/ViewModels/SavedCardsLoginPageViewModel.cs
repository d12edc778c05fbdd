/*
 * Backs a page that lists saved Cartao cards and lets the user add a card or delete them all. On
 * arrival it records the current page, shows any "mensagem" alert, and fills SavedCardsCollection
 * either from a "cartoes" navigation parameter or from DataAccess. Both commands navigate to
 * LoginPage with a flag telling it which action was chosen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GarroLor.Classes;
using GarroLor.Database;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace GarroLor.ViewModels
{
    public class SavedCardsLoginPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Sets the page title, keeps the navigation service in a bindable property as well, and
        /// binds each command to its handler.
        /// </summary>
        public SavedCardsLoginPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(
            navigationService, dialogService)
        {
            Titulo = "Escolher Cartão";
            NavigationServiceButtom = navigationService;
            NewCardCommand = new DelegateCommand(AddNewCard);
            DeleteAllCardCommand = new DelegateCommand(DeleteAllCards);
        }

        private ObservableCollection<Cartao> _savedCardsCollection;

        public ObservableCollection<Cartao> SavedCardsCollection
        {
            get => _savedCardsCollection;
            set => SetProperty(ref _savedCardsCollection, value);
        }

        private INavigationService _navigationServiceButtom;

        public INavigationService NavigationServiceButtom
        {
            get => _navigationServiceButtom;
            set => SetProperty(ref _navigationServiceButtom, value);
        }

        public ICommand NewCardCommand { get; set; }

        public ICommand DeleteAllCardCommand { get; set; }

        /// <summary>
        /// Each view model instance creates its own DataAccess, which is used for page tracking,
        /// card loading and deletion.
        /// </summary>
        protected DataAccess _dataAccess = new DataAccess();

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Runs on every arrival, before the alert and the card loading.
            _dataAccess.SetCurrentPage("savedcardsList");

            if (parameters.ContainsKey("mensagem"))
            {
                Commom.Alert(parameters.GetValue<string>("mensagem"), _dialogService);
            }

            // Cards passed in by the previous page take precedence, so the saved list is read only
            // when no "cartoes" parameter was given.
            if (parameters.ContainsKey("cartoes"))
            {
                var savedCardsList = parameters.GetValue<List<Cartao>>("cartoes").ToList();
                SavedCardsCollection =
                    new ObservableCollection<Cartao>(savedCardsList);
            }
            else
            {
                ObterCartoes();
            }
        }

        /// <summary>
        /// On failure the collection keeps its previous value, and the error is queued in ErrorList
        /// with app version and platform and then sent.
        /// </summary>
        private void ObterCartoes()
        {
            try
            {
                SavedCardsCollection =
                    new ObservableCollection<Cartao>(_dataAccess.GetSavedCardsList().ToList());
            }
            catch (AggregateException exception)
            {
                Commom.RedToast("Não foi possível recuperar a lista de cartões.");
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError(
                    "SavedCardsList", "ObterCartoes", _appVersion + " - " + _currentPlatform, exception));
                SendListErrors();
            }
            catch (Exception exception)
            {
                Commom.RedToast("Erro ao obter a lista de cartões.");
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError(
                    "SavedCardsList", "ObterCartoes", _appVersion + " - " + _currentPlatform, exception));
                SendListErrors();
            }
        }

        private async void AddNewCard()
        {
            var navigationParameters = new NavigationParameters
            {
                {
                    "addnewcard", true
                }
            };

            // CanNavigateHome is false during the await and set back to true after it.
            CanNavigateHome = false;
            await _navigationService.NavigateAsync("LoginPage", navigationParameters);
            CanNavigateHome = true;
        }
        
        private async void DeleteAllCards()
        {
            // Runs before navigation, so LoginPage receives "deleteallcards" after DeleteLogin has
            // been called.
            _dataAccess.DeleteLogin();            
            
            var navigationParameters = new NavigationParameters
            {
                {
                    "deleteallcards", true
                }
            };

            CanNavigateHome = false;
            await _navigationService.NavigateAsync("LoginPage", navigationParameters);
            CanNavigateHome = true;
        }
    }
}
