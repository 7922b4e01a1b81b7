/*
 * Maps the maschinen table, in which each row names a machine and a procedure for a field and
 * points to one booking through bu.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace ELSA.Entities
{
    [Table("maschinen")]
    public class ActionMaschinen : IEntity
    {
        public const string DBKEY = "Maschinen";

        public ActionMaschinen()
        {

        }

        /// <summary>
        /// Unlike the aussaat table, this table has its own id primary key, so bu is a plain
        /// foreign key column here.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("id")]
        public int ID { get; set; }

        [ForeignKey(typeof(ActionBuchung)), Column("bu")]
        public int BuchungId { get; set; }

        [OneToOne]
        public ActionBuchung Buchung { get; set; }

        [Column("verfahren")]
        public string Verfahren { get; set; }

        [Column("name")]
        public string Name { get; set; }

        [Column("maschine")]
        public string Maschine { get; set; }

        [Column("schlag")]
        public string Schlag { get; set; }
    }
}
