/*
 * Status codes start at 1, so the default value 0 matches no named member.
 */
namespace GarroLor.Custom
{
    public class EnumStatusCarne
    {
        public enum Status
        {
            Aberto = 1,
            Pago = 2,
            Acordo = 3,
            Renegociado = 4,
            Cancelado = 5
        }
    }
}
