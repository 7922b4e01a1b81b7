using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using System.Collections;

namespace ELSA.Entities
{
    [Table("beregnung")]
    public class ActionBeregnung : IEntity
    {
        public const string DBKEY = "Beregnung";

        /// <summary>
        /// A new Hashtable is built on every read, so changes to the returned table are lost.
        /// </summary>
        public Hashtable ArtOptions
        {
            get
            {
                var result = new Hashtable();
                result.Add("Feldberegnung", "Feldberegnung");
                result.Add("Tropfbewässerung", "Tropfbewässerung");
                result.Add("Fertigation", "Fertigation");
                result.Add("Sonstiges", "Sonstiges");

                return result;
            }
        }
        
        public ActionBeregnung()
        {

        }

        /// <summary>
        /// Gets the unique database key for this table.
        /// This key is most often equal to the table name, but is not restricted to it. If a table
        /// is a partial implementation of a whole action, than the middle part of the database key
        /// has to be an identifier for the whole action and not equal to the table name itself.
        /// i.e. "Bewuesserung_Tropfbewuesserung" would be partial implementation of the "Bewuesserung" action.
        /// </summary>
        [Ignore]
        public string KEY { get { return DBKEY; } }

        /// <summary>
        /// ID and BuchungId share column bu, so each irrigation row is keyed by its booking's id.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("bu")]
        public int ID { get; set; }

        [ForeignKey(typeof(ActionBuchung)), Column("bu")]
        public int BuchungId { get; set; }

        [OneToOne]
        public ActionBuchung Buchung { get; set; }

        [Column("menge")]
        public string Menge { get; set; }


        [Column("schlag")]
        public string Schlag { get; set; }

        [Column("beart")]
        public string Beregnungsart { get; set; }
    }
}
