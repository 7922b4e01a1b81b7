/*
 * Maps a row of the gv table: an auto-increment key in column id, a OneToOne Buchung linked
 * through column bu, and text columns for the stored values.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace ELSA.Entities
{
	[Table("gv")]
    public class ActionGLV : IEntity
	{
        public const string DBKEY = "GL Verbesserung";

        /// <summary>
        /// The constructor sets nothing and reads no App mode, so every column starts at its
        /// default.
        /// </summary>
        public ActionGLV()
            : base()
        {
			
        }

        [PrimaryKey, AutoIncrement]
        [Column("id")]
		public int ID { get; set; }

        [ForeignKey(typeof(ActionBuchung))]
        [Column("bu")]
		public int BuchungId { get; set; }

        // Loads the Buchung element with the same Id
        [OneToOne]
		public ActionBuchung Buchung { get; set; }

		[Column("schlag")]
		public string Schlag { get; set; }
		[Column("verbesserung")]
		public string Verbesserung { get; set; }
		[Column("verfahren")]
		public string Verfahren { get; set; }
		[Column("menge")]
        public string Menge { get; set; }
	}
}
