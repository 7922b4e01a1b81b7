/*
 * Maps a row of the GN table: a Buchung link, text columns for the row's values, and five numbered
 * pairs of animal name and amount columns. Construction presets PROHA from the running App's mode.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms;

namespace ELSA.Entities
{
	[Table("GN")]
    public class ActionGLN : IEntity
	{
        public const string DBKEY = "Grünlandnutzung";

        public ActionGLN()
            : base()
		{
			// Application.Current must be an App. If it is not, the as-cast yields null and
			// reading Mode throws.
			var mode = (Application.Current as App).Mode;
            // Wein mode gives "N" and every other mode gives "J". Later assignments can replace
            // the value.
            PROHA = mode == App.AppMode.Wein ? "N" : "J";
		}

        [PrimaryKey, AutoIncrement]
        [Column("bu")]
        public int ID { get; set; }

        [ForeignKey(typeof(ActionBuchung))]
        [Column("bu")]
        public int BuchungId { get; set; }

        // Loads the Buchung element with the same Id
        [OneToOne]
        public ActionBuchung Buchung { get; set; }

        [Column("schlag")]
		public string Schlag { get; set; }
        [Column("kultur")]
		public string Kultur { get; set; }
        [Column("nutzform")]
		public string Nutzform { get; set; }
        [Column("energie")]
		public string Energie { get; set; }
        [Column("menge")]
		public string Menge { get; set; }
        [Column("proha")]
		public string PROHA { get; set; }
		[Column("gnende")]
		public string Ende { get; set; }
		[Column("rp")]
		public string Protein { get; set; }
		/// <summary>
		/// Animal entries use fixed numbered slots. TierN pairs with TierMengeN by the same number,
		/// so at most five entries fit in one row.
		/// </summary>
		[Column("tier_name1")]
		public string Tier1 { get; set; }
		[Column("tier_name2")]
		public string Tier2 { get; set; }
		[Column("tier_name3")]
		public string Tier3 { get; set; }
		[Column("tier_name4")]
		public string Tier4 { get; set; }
		[Column("tier_name5")]
		public string Tier5 { get; set; }
		/// <summary>
		/// Each amount is a string, like the name it pairs with. Any numeric parsing happens
		/// elsewhere.
		/// </summary>
		[Column("tier_menge1")]
		public string TierMenge1 { get; set; }
		[Column("tier_menge2")]
		public string TierMenge2 { get; set; }
		[Column("tier_menge3")]
		public string TierMenge3 { get; set; }
		[Column("tier_menge4")]
		public string TierMenge4 { get; set; }
		[Column("tier_menge5")]
		public string TierMenge5 { get; set; }
	}
}
