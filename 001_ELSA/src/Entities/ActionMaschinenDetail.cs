/*
 * Maps a row of the maschinendetail table, one entry linked to a Buchung through column bu. Times
 * and durations are kept as strings, so any parsing happens outside this type.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace ELSA.Entities
{
	[Table("maschinendetail")]
    public class ActionMaschinenDetail : IEntity
	{
		public ActionMaschinenDetail()
		{
            
		}

        /// <summary>
        /// The row's own key uses column id2, because column id belongs to MaschineId.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("id2")]
        public int ID { get; set; }

        [ForeignKey(typeof(ActionBuchung))]
        [Column("bu")]
        public int BuchungId { get; set; }

        // Loads the Buchung element with the same Id
        [OneToOne]
        public ActionBuchung Buchung { get; set; }

        /// <summary>
        /// Holds the machine's id, which is separate from this row's own key in ID.
        /// </summary>
        [Column("id")]
        public int MaschineId { get; set; }
        [Column("maschine")]
        public string Maschine { get; set; }
        [Column("mitarbeiter")]
        public string Mitarbeiter { get; set; }
        [Column("beginn")]
        public string Beginn { get; set; }
        [Column("dauer")]
        public string Dauer { get; set; }
        [Column("bem")]
        public string Bemerkung { get; set; }
    }
}
