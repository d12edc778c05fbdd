/*
 * Maps Comprovante rows. DataAccess filters them by Cartao, orders them by DataCadastro, and
 * deletes the file at FullFilePath when a row is evicted.
 */
using SQLite;
using System;

namespace GarroLor.DatabaseModels
{
    [Table("Comprovante")]
    public class Comprovante
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Titulo { get; set; }

        public string FileName { get; set; }

        public string FullFilePath { get; set; }

        public string Cartao { get; set; }

        public DateTime DataCadastro { get; set; }
    }
}
