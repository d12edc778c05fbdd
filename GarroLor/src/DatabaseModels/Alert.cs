/*
 * Maps the Alert table that SetNewAlert fills: an auto-numbered Id, title, message and the local
 * time of insertion.
 */
using SQLite;
using System;

namespace GarroLor.DatabaseModels
{
    [Table("Alert")]
    public class Alert
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Titulo { get; set; }

        public string Mensagem { get; set; }

        public DateTime DataAlerta { get; set; }
    }
}
