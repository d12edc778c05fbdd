/*
 * Supplies only the "Web" title to its page. It adds no state, commands or navigation handling
 * beyond ViewModelBase.
 */
using Prism.Navigation;
using Prism.Services;
using GarroLor.Models;
using static GarroLor.Enum.AppEnumerators;

namespace GarroLor.ViewModels
{
    public class OtherServicesWebPageViewModel : ViewModelBase
    {
        public OtherServicesWebPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Web";
        }
    }
}
