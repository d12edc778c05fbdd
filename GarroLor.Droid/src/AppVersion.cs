using GarroLor.Droid;
using GarroLor.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(AppVersion))]
namespace GarroLor.Droid
{
    /// <summary>
    /// Versão do app (a do Resources.xml) e build (número principal da versão do assembly do app Android, como o versionCode).
    /// </summary>
    public class AppVersion : IAppVersion
    {
        public string GetVersion() => GarroLor.Resources.Resources.Parametros?.Versao ?? string.Empty;

        public string GetBuild() => typeof(AppVersion).Assembly.GetName().Version.Major.ToString();
    }
}
