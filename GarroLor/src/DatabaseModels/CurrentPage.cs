/*
 * Single-row table for the last page name. Id isn't auto-numbered, and SetCurrentPage inserts 1.
 */
using SQLite;

namespace GarroLor.DatabaseModels
{
    [Table("CurrentPage")]
    public class CurrentPage
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string PageViewName { get; set; }
    }
}
