using System.Threading.Tasks;
using GarroLor.Views;
using WsInterfaceAtendimento;
using Xunit;
using static GarroLor.Tests.Aparelho;

namespace GarroLor.Tests
{
    /// <summary>The start (J1) and the login (J2) from MainActivity, against the back-end stand-in.</summary>
    public class InicioTests
    {
        [Fact]
        public async Task Start_with_no_saved_card_shows_the_login_page()
        {
            Iniciar();

            var login = await Esperar<LoginPage>();

            Assert.IsType<ViewModels.LoginPageViewModel>(login.BindingContext);
        }

        [Fact]
        public async Task Login_with_card_and_password_reaches_the_home_page_with_the_client()
        {
            var inicio = await Entrar("6062820000000029", "246810");

            var vm = VM<ViewModels.GreetingPageViewModel>(inicio);
            Assert.Contains("MARIA", vm.Cumprimento);
        }
    }
}
