/*
 * Backs the other-services menu page by exposing the inherited _outrosServicos list and the
 * injected navigation service for binding. It also records "otherservices" as the current page on
 * each visit.
 */
using System.Collections.Generic;
using Prism.Navigation;
using Prism.Services;

namespace GarroLor.ViewModels
{
    public class OtherServicesPageViewModel : ViewModelBase
    {
        public IList<string> OutrosServicos
        {
            get
            {
                return _outrosServicos;
            }
            set
            {
                SetProperty(ref _outrosServicos, value);
            }
        }

        private INavigationService _navigationServiceButtom;
        public INavigationService NavigationServiceButtom
        {
            get
            {
                return _navigationServiceButtom;
            }
            set
            {
                SetProperty(ref _navigationServiceButtom, value);
            }
        }

        public OtherServicesPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Titulo = "Outros Serviços";

            // Re-exposes the injected navigation service as a bindable property, so the view can
            // navigate with the same service instance.
            NavigationServiceButtom = navigationService;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservices");
        }
    }
}
