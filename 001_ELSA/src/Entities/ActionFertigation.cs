/*
 * Defines a fertigation record built on ActionDuengenBase. Each new instance creates its own TMP
 * booking for the Fertigation activity, and GetDBKey returns that same key.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace ELSA.Entities
{
    [Table("fertigation")]
    public class ActionFertigation : ActionDuengenBase
    {
        public const string DBKEY = "Fertigation";

        /// <summary>
        /// ctor
        /// </summary>
        public ActionFertigation()
        {
            Buchung = new ActionBuchung(DBKEY);
        }

        public override string GetDBKey()
        {
            return DBKEY;
        }
    }
}
