/*
 * Lists the payment proofs stored locally for the logged-in client's card, reloading them on every
 * navigation to the page. Tapping an item opens the platform share sheet with that proof's file.
 * When no proofs exist, the page shows an alert and goes back.
 */
using System;
using System.Collections.ObjectModel;
using GarroLor.Classes;
using GarroLor.DatabaseModels;
using GarroLor.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;

namespace GarroLor.ViewModels
{
    public class OtherServicesProofPaymentsPageViewModel : ViewModelBase
    {
        #region Variably

        private ObservableCollection<Comprovante> _comprovantesCollection;
        private DelegateCommand<Comprovante> _itemTappedCommand;

        private string _tituloComprovante;
        private string _imagemComprovante;
        private string _dataCadastroComprovante;

        #endregion

        #region Getters Setters

        public ObservableCollection<Comprovante> ComprovantesCollection { get => _comprovantesCollection; set => SetProperty(ref _comprovantesCollection, value); }
        public string TituloComprovante { get => _tituloComprovante; set => SetProperty(ref _tituloComprovante, value); }
        public string ImagemComprovante { get => _imagemComprovante; set => SetProperty(ref _imagemComprovante, value); }
        public string DataCadastroComprovante { get => _dataCadastroComprovante; set => SetProperty(ref _dataCadastroComprovante, value); }

        #endregion

        public OtherServicesProofPaymentsPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Titulo = "Comprovantes de Pagto";
        }

        /// <summary>
        /// The command is created on first access and the same instance is returned afterwards.
        /// </summary>
        public DelegateCommand<Comprovante> ItemTappedCommand
        {
            get
            {
                if (_itemTappedCommand == null)
                    _itemTappedCommand = new DelegateCommand<Comprovante>(OnItemTappedCommandExecuted);

                return _itemTappedCommand;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("paymentproofs");

            // Proofs are filtered by the card number of the current client held in the static
            // Acesso.
            var listaComprovantes = _dataAccess.GetComprovantes(Acesso.Cliente.Cartao.Numero);

            // The collection is replaced only when proofs exist. With none, the previous
            // collection is left as it was.
            if (listaComprovantes.Count > 0)
            {
                ComprovantesCollection = new ObservableCollection<Comprovante>(listaComprovantes);
            }
            else
            {
                Commom.Alert("Atenção", "Não existem comprovantes de pagamento até o momento.", _dialogService);
                // OnNavigatedTo is synchronous, so navigation back is started without awaiting it.
                _ = _navigationService.GoBackAsync();
            }
        }

        private async void OnItemTappedCommandExecuted(Comprovante comprovante)
        {
            // A null tapped item is ignored, so no empty share request is made.
            if (comprovante != null)
            {
                // The file at FullFilePath is handed to the OS share sheet titled "Comprovante de
                // Pagamento".
                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = "Comprovante de Pagamento",
                    File = new ShareFile(comprovante.FullFilePath)
                });
            }


        }
    }
}
