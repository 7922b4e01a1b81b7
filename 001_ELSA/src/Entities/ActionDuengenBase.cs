/*
 * Holds the columns and the Buchung link shared by derived record types. Each subclass supplies
 * its key through GetDBKey, and the constructor presets PROHA from the running app's mode.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms;

namespace ELSA.Entities
{
	public abstract class ActionDuengenBase : IEntity
	{
        public abstract string GetDBKey();

		public ActionDuengenBase()
		{
            // Application.Current must be an App. Otherwise the as-cast yields null, reading Mode
            // throws, and no instance can be built outside the running app.
            var mode = (Application.Current as App).Mode;
            // Wein mode gives "N" and any other mode gives "J". A caller can overwrite the value
            // after construction.
            PROHA = mode == App.AppMode.Wein ? "N" : "J";
		}

		[PrimaryKey, AutoIncrement]
        [Column("id")]
		public int ID { get; set; }

        [Column("wmenge")]
		public string WMenge { get; set; }
        [Column("name")]
		public string Name { get; set; }
        [Column("einheit")]
		public string Einheit { get; set; }
        [Column("menge")]
		public string Menge { get; set; }
        [Column("proha")]
		public string PROHA { get; set; }
        [Column("schlag")]
		public string Schlag { get; set; }
        [Column("bem")]
        public string Bemerkung { get; set; }

        /// <summary>
        /// Stores the related Buchung row's key in column bu. SQLiteNetExtensions resolves the
        /// Buchung property below from this value.
        /// </summary>
        [ForeignKey(typeof(ActionBuchung))]
        [Column("bu")]
        public int BuchungId { get; set; }

        [OneToOne]
        public ActionBuchung Buchung { get; set; }
	}
}
