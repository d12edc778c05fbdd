/*
 * Holds a phone type as free text, with no XML reading.
 */
namespace GarroLor.Models
{
    public class TipoTelefone : ModelBase
    {
        #region Atributo / Propriedades

        public string Tipo { get; set; }

        #endregion
    }
}
