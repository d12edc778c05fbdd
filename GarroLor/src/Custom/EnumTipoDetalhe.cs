/*
 * Page kinds are numbered 1 to 4; the default value 0 matches none of them.
 */
namespace GarroLor.Custom
{
    public class EnumTipoDetalhe
    {
        public enum Pagina
        {
            Faturas = 1,
            FaturaDetalhe = 2,            
            Lancamentos = 3,
            Pontos = 4
        }
    }
}
