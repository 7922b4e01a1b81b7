/*
 * Maps a sowing/planting record to the aussaat table and supplies the code-to-label option tables
 * that let a form offer choices for its coded fields. The record shares the bu key with its
 * ActionBuchung and reaches it through a one-to-one link. The constructor fills the option tables
 * and sets starting values for Verfahren, PROHA and Genehmigung. It reads the running App's mode,
 * so it can only be built once Application.Current is the App instance.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using System.Collections;

namespace ELSA.Entities
{
    [Table("aussaat")]
    public class ActionAussaat : IEntity
    {
        public const string DBKEY = "Aussaat";

        /// <summary>
        /// Marked Ignore so the option tables stay in memory and never become database columns.
        /// </summary>
        [Ignore]
        public Hashtable KategorieOptions { get; private set; }

        [Ignore]
        public Hashtable VerfahrenOptions { get; private set; }

        [Ignore]
        public Hashtable PflanzungsArtOptions { get; private set; }

        [Ignore]
        public Hashtable HerkunftOptions { get; private set; }

        public ActionAussaat()
        {
            Verfahren = "-";

            // Category codes map to themselves, so the stored value and the shown label are the
            // same.
            KategorieOptions = new Hashtable();
            KategorieOptions.Add("V", "V");
            KategorieOptions.Add("B", "B");
            KategorieOptions.Add("Z1", "Z1");
            KategorieOptions.Add("Z2", "Z2");
            KategorieOptions.Add("N", "N");

            // Keys are the single-letter codes that get stored, and values are the German labels
            // shown to the user.
            PflanzungsArtOptions = new Hashtable();
            PflanzungsArtOptions.Add("N", "Neuanlage");
            PflanzungsArtOptions.Add("W", "Wiederbepflanzung");
            PflanzungsArtOptions.Add("E", "Nachpflanzung");
            PflanzungsArtOptions.Add("Z", "Zwischenbepflanzung");
            PflanzungsArtOptions.Add("-", "keine Angabe");

            VerfahrenOptions = new Hashtable();
            // The empty-string key is the entry labelled "Anderes".
            VerfahrenOptions.Add("", "Anderes");
            VerfahrenOptions.Add("Drillsaat", "Drillsaat");
            VerfahrenOptions.Add("Mulchsaat", "Mulchsaat");
            VerfahrenOptions.Add("Direktsaat", "Direktsaat");
            VerfahrenOptions.Add("Untersaat", "Untersaat");
            VerfahrenOptions.Add("Einzelsaat", "Einzelsaat");
            VerfahrenOptions.Add("Pflanzen", "Pflanzen");
            VerfahrenOptions.Add("Dammkrone", "Dammkrone");

            HerkunftOptions = new Hashtable();
            HerkunftOptions.Add("O", "ökologisch");
            HerkunftOptions.Add("K", "konventionell");

            // The "as App" cast yields null if the current application is not App, and reading
            // Mode would then throw.
            var mode = (Xamarin.Forms.Application.Current as App).Mode;
            // In Wein mode PROHA starts as "N", and in every other mode it starts as "J".
            PROHA = mode == App.AppMode.Wein ? "N" : "J";
            Genehmigung = "N";
        }

        /// <summary>
        /// Gets the unique database key for this table.
        /// This key is most often equal to the table name, but is not restricted to it. If a table
        /// is a partial implementation of a whole action, than the middle part of the database key
        /// has to be an identifier for the whole action and not equal to the table name itself.
        /// i.e. "Bewuesserung_Tropfbewuesserung" would be partial implementation of the "Bewuesserung" action.
        /// </summary>
        public string KEY { get { return DBKEY; } }

        /// <summary>
        /// The primary key sits in the same bu column that BuchungId uses as the foreign key to the
        /// booking.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("bu")]
        public int ID { get; set; }

        [ForeignKey(typeof(ActionBuchung)), Column("bu")]
        public int BuchungId { get; set; }

        [OneToOne]
        public ActionBuchung Buchung { get; set; }

        [Column("kultur")]
        public string Kultur { get; set; }

        [Column("sorte")]
        public string Sorte { get; set; }

        [Column("verfahren")]
        public string Verfahren { get; set; }

        [Column("einheit")]
        public string Einheit { get; set; }

        [Column("zukauf")]
        public string Zukauf { get; set; }
        
        [Column("eigen")]
        public string Eigen { get; set; }
        
        [Column("schlag")]
        public string Schlag { get; set; }

        [Column("beize")]
        public string Beize { get; set; }

        [Column("kategorie")]
        public string Kategorie { get; set; }

        [Column("koerner")]
        public string Koerner { get; set; }

        [Column("proha")]
        public string PROHA { get; set; }

        [Column("anerkennung")]
        public string Anerkennung { get; set; }

        [Column("bmenge")]
        public string BMenge { get; set; }
        
        [Column("beinh")]
        public string BEinh { get; set; }

        [Column("unterlage")]
        public string Unterlage { get; set; }

        [Column("herkunft")]
        public string Herkunft { get; set; }

        [Column("gvo")]
        public string GVO { get; set; }

        [Column("genehmigung")]
        public string Genehmigung { get; set; }

        [Column("reihenabstand")]
        public string Reihenabstand { get; set; }

        [Column("nutz_mff")]
        public string Feldfutter { get; set; }

    }
}
