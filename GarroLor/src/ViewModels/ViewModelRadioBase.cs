/*
 * Adds to the shared base view model a bindable set of radio options, keyed by int with text
 * labels, and the index of the chosen one; both constructors simply call the matching base
 * constructor.
 */
using GarroLor.Resources;
using Prism.Navigation;
using Prism.Services;
using System.Collections.Generic;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    public class ViewModelRadioBase : ViewModelBase
    {
        /// <summary>
        /// Stays null until a derived view model assigns it.
        /// </summary>
        private Dictionary<int, string> _radioItems;
        private int _selectedIndex;
        public Dictionary<int, string> RadioItems
        {
            get => _radioItems;
            set => SetProperty(ref _radioItems, value);
        }
        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetProperty(ref _selectedIndex, value);
        }
        public ViewModelRadioBase()
        {
        }
        public ViewModelRadioBase(INavigationService navigationService,
                                  IPageDialogService dialogService) : base(navigationService, dialogService)
        {
        }
    }
}
