/*
 * Maps a row of the ernte table as plain string columns, keyed by column bu. Construction presets
 * PROHA from the app mode, so an App must be running. ProduktOptions lists the allowed product
 * codes, but nothing here links them to Produkt.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms;
using System.Collections;

namespace ELSA.Entities
{
	[Table("ernte")]
	public class ActionErnte : IEntity
	{
        public const string DBKEY = "Ernte";

        public ActionErnte()
            : base()
		{
            // The as-cast needs Application.Current to be an App. Otherwise Mode is read on null
            // and throws.
            var mode = (Application.Current as App).Mode;
            // For example, in Wein mode PROHA starts as "N", and in any other mode as "J".
            PROHA = mode == App.AppMode.Wein ? "N" : "J";
		}

        [Ignore]
        public Hashtable ProduktOptions
        {
            get
            {
                // Every read of ProduktOptions builds a new Hashtable, so changing the result does
                // not affect later reads.
                Hashtable options = new Hashtable();
                // Keys are single letters: "T", "M" and "O".
                options.Add("T", "Trauben");
                options.Add("M", "Maische");
                options.Add("O", "Most");
                return options;
            }
        }

		[PrimaryKey, AutoIncrement]
        [Column("bu")]
		public int ID { get; set; }

        [ForeignKey(typeof(ActionBuchung))]
        [Column("bu")]
		public int BuchungId { get; set; }

        [Column("schlag")]
		public string Schlag { get; set; }
        [Column("kultur")]
		public string Kultur { get; set; }
        [Column("menge")]
		public string Menge { get; set; }
        [Column("einheit")]
		public string Einheit { get; set; }
        [Column("proha")]
		public string PROHA { get; set; }
        [Column("erueck")]
		public string Erueck { get; set; }
        [Column("trester")]
		public string Trester { get; set; }
        [Column("produkt")]
		public string Produkt { get; set; }
        [Column("mostgewicht")]
		public string Mostgewicht { get; set; }
        [Column("saeure")]
		public string Saeure { get; set; }
        [Column("qualitaet")]
		public string Qualität { get; set; }
		[Column("abgabe")]
		public string Abgabe { get; set; }
    }
}
