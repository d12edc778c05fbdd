/*
 * Phases are numbered 1 to 3; the default value 0 matches no member.
 */
namespace GarroLor.Custom
{
    public class EnumTipoFatura
    {
        public enum Fase
        {
            Aberta = 1,
            Fechada = 2,
            Anterior = 3
        }
    }
}
