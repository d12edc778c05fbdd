/*
 * Maps the Versao table: an auto-numbered Id and the text VersaoApp.
 */
using SQLite;

namespace GarroLor.DatabaseModels
{
    [Table("Versao")]
    public class Versao
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string VersaoApp { get; set; }
    }
}
