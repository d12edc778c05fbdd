/*
 * Code-behind for a contact page that moves keyboard focus from each email entry to its message
 * entry and records "back" through DataAccess when the user leaves the page.
 */
using GarroLor.Custom;
using GarroLor.Database;
using GarroLor.Resources;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : ContentPage
    {
        protected DataAccess _dataAccess = new DataAccess();
        public ContactPage()
        {
            InitializeComponent();
            // Pressing return in an email entry moves focus to its paired message entry.
            Email1.ReturnCommand = new Command(() => Mensagem1.Focus());
            Email2.ReturnCommand = new Command(() => Mensagem2.Focus());
        }
        protected override bool OnBackButtonPressed()
        {
            // Stores "back" before the default back handling runs, and returns that handling's
            // result unchanged.
            _dataAccess.SetCurrentPage("back");
            return base.OnBackButtonPressed();
        }


        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Stores the same "back" value as the back button handler.
            _dataAccess.SetCurrentPage("back");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
