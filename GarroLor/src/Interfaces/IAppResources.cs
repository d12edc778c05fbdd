/*
 * Declares synchronous getters: three return int values for the custom pins, and eight return
 * strings.
 */
namespace GarroLor.Interfaces
{
    public interface IAppResources
    {
        int GetCustomRedPin();

        int GetCustomBluePin();

        int GetCustomGreenPin();

        string GetUsuario();

        string GetSenha();

        /// <summary>
        /// The Url and Grupo getters come in three matched pairs: a configuration pair and two
        /// redundant pairs.
        /// </summary>
        string GetUrlConfiguracao();

        string GetGrupoConfiguracao();

        string GetUrlRedundante1();

        string GetGrupoRedundante1();

        string GetUrlRedundante2();

        string GetGrupoRedundante2();
    }
}
