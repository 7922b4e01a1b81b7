/*
 * Maps a row of the pschutz table: a key in column bu, a OneToOne Buchung link and text columns
 * for the stored values. The constructor presets PROHA from the running App's mode, so instances
 * can only be built while an App is current.
 */
using SQLiteNetExtensions.Attributes;
using SQLite.Net.Attributes;
using Xamarin.Forms;

namespace ELSA.Entities
{
    [Table("pschutz")]
    public class ActionPSM : IEntity
    {
        public const string DBKEY = "PSM ausbringen";

        public ActionPSM()
        {
            // The as-cast gives null when Application.Current is not an App, and reading Mode then
            // throws.
            var mode = (Application.Current as App).Mode;
            // For example, in Wein mode PROHA starts as "N", and in any other mode as "J".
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

        /// <summary>
        /// Every value is stored as a string. No number or unit check happens here.
        /// </summary>
        [Column("menge")]
        public string Menge { get; set; }
        [Column("schlag")]
        public string Schlag { get; set; }
        [Column("einheit")]
        public string Einheit { get; set; }
        [Column("name")]
        public string Name { get; set; }
        [Column("proha")]
        public string PROHA { get; set; }
        [Column("schaderreger")]
        public string Schaderreger { get; set; }
        [Column("amenge")]
        public string AMenge { get; set; } //Aufwandmenge
        [Column("bem")]
        public string Bemerkung { get; set; }

    }
}
