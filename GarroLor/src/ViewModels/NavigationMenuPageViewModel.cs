/*
 * Empty Prism bindable view model for the menu page, holding no state or commands.
 */
using Prism.Mvvm;
using Prism.Navigation;
using GarroLor.Models;

namespace GarroLor.ViewModels
{
    public class NavigationMenuPageViewModel : BindableBase
    {
        public NavigationMenuPageViewModel()
        {
        }
    }
}
