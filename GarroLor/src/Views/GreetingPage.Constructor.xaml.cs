namespace GarroLor.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GreetingPage : ContentPage
    {
        public GreetingPage()
        {
            // Builds the compiled XAML layout; named elements are null until then.
            this.InitializeComponent();
        }
    }
}
