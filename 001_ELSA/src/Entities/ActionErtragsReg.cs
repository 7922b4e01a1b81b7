/*
 * Maps a row of the ertragsreg table: a key in column bu, a OneToOne Buchung link, and several
 * text columns. The empty constructor reads no app state, unlike the entities that preset PROHA,
 * so it works without a running App.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms;

namespace ELSA.Entities
{
	[Table("ertragsreg")]
    public class ActionErtragsReg : IEntity
	{
        public const string DBKEY = "Ertragsregulierung";

        /// <summary>
        /// No defaults are set, so every string column starts as null until it is assigned.
        /// </summary>
        public ActionErtragsReg()
		{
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

        [Column("name")]
		public string Name { get; set; }
        [Column("kultur")]
		public string Kultur { get; set; }
        [Column("schlag")]
		public string Schlag { get; set; }
        [Column("evor")]
		public string Evor { get; set; }
        [Column("enach")]
		public string Enach { get; set; }
        [Column("augen")]
		public string Augen { get; set; }
	}
}
