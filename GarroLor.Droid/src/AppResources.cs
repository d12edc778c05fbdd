/*
 * Lets shared code read the Android drawable ids of the red, blue and green map pins, and the
 * login and endpoint settings held in Parametros, through the dependency service.
 */
using GarroLor.Droid;
using GarroLor.Interfaces;
using Xamarin.Forms;
using static GarroLor.Resources.Resources;

[assembly: Dependency(typeof(AppResources))]
namespace GarroLor.Droid
{
    /// <summary>
    /// Recursos da plataforma: ids dos pinos do mapa; credenciais e URLs vêm do Resources.xml.
    /// </summary>
    public class AppResources : IAppResources
    {
        /// <summary>
        /// These are compile-time Resource.Drawable constants, meaningful only as Android resource
        /// ids.
        /// </summary>
        public int GetCustomRedPin() => Resource.Drawable.custom_red_pin;

        public int GetCustomBluePin() => Resource.Drawable.custom_blue_pin;

        public int GetCustomGreenPin() => Resource.Drawable.custom_green_pin;

        /// <summary>
        /// Each getter reads Parametros when it is called, so nothing is cached here, and a null
        /// Parametros makes these getters throw NullReferenceException.
        /// </summary>
        public string GetUsuario() => Parametros.Usuario;

        public string GetSenha() => Parametros.Senha;

        public string GetUrlConfiguracao() => Parametros.UrlConfiguracao;

        public string GetGrupoConfiguracao() => Parametros.GrupoConfiguracao;

        public string GetUrlRedundante1() => Parametros.UrlRedundante1;

        public string GetGrupoRedundante1() => Parametros.GrupoRedundante1;

        public string GetUrlRedundante2() => Parametros.UrlRedundante2;

        public string GetGrupoRedundante2() => Parametros.GrupoRedundante2;
    }
}
