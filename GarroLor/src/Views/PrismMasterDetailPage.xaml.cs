using MagicGradients;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrismMasterDetailPage : MasterDetailPage
    {
        public PrismMasterDetailPage()
        {
            // Must run before any named XAML element is used.
            InitializeComponent();
            ((ContentPage)Master).ControlTemplate = CreateGradientTemplate();
            // The template takes the menu's content out of the inherited view model, which the page
            // only hands on again when its own binding context is set.
            Master.BindingContext = BindingContext;
        }

        /// <summary>
        /// Handles Released of a menu button; resets its text to white, so any Pressed color change
        /// does not persist.
        /// </summary>
        void OnButtonReleased(object sender, EventArgs e)
        {
            (sender as Button).TextColor = Color.White;
        }
    }
}
