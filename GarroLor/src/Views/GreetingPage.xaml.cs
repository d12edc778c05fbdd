/*
 * Page that finds the button named btnDetalhes in its loaded XAML and sets its text color from a
 * configured hex value whenever it is released.
 */
using System;
using GarroLor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GreetingPage : ContentPage
    {
        Button btnPageDetalhes;
        public GreetingPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because the named button exists only once the XAML
            // is loaded.
            btnPageDetalhes = this.FindByName<Button>("btnDetalhes");
            btnPageDetalhes.Released += OnButtonReleased;
        }

        /// <summary>
        /// Casts sender to Button, so it should only be attached to Button events.
        /// </summary>
        void OnButtonReleased(object sender, EventArgs e)
        {
            ((Button)sender).TextColor = Color.FromHex(GarroLor.Resources.Resources.Parametros.GreetingLimiteTotalColor);
        }
    }
}
