/*
 * Maps a row of the duengen table: the shared base columns plus a Duengerstatus text column.
 */
using Xamarin.Forms;
using SQLite.Net.Attributes;

namespace ELSA.Entities
{
	[Table("duengen")]
    public class ActionDuengen : ActionDuengenBase
	{
        public const string DBKEY = "Düngen";

        public ActionDuengen()
            : base()
		{
            // Each new instance gets its own ActionBuchung, built with DBKEY.
            Buchung = new ActionBuchung(DBKEY);
		}        

        public override string GetDBKey()
        {
            return DBKEY;
        }

        [Column("duengerstatus")]
        public string Duengerstatus { get; set; }
	}
}
