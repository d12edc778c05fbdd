/*
 * Maps saved logins. DataAccess matches rows on Cartao and Senha and deletes rows whose Nome,
 * Cartao or Senha is empty.
 */
using SQLite;

namespace GarroLor.DatabaseModels
{
    [Table("Login")]
    public class Login
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [MaxLength(20)]
        public string Nome { get; set; }

        public string Url { get; set; }

        public string Grupo { get; set; }

        public string Cartao { get; set; }

        public string Senha { get; set; }

        public string Versao { get; set; }

        public bool Saved { get; set; }
    }
}
