/*
 * Maps a row of the betriebe table, keyed by the string column mandid.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace ELSA.Entities
{
	[Table("betriebe")]
    public class ResourceBetrieb : IEntity
	{
		public ResourceBetrieb()
		{

		}

        /// <summary>
        /// Has no setter and no column attribute, and nothing here assigns it, so it stays 0.
        /// </summary>
        public int ID { get; }

        [PrimaryKey]
        [Column("mandid")]
        public string MandID { get; set; }
        [Column("art")]
        public string Art { get; set; }
        [Column("name")]
        public string Name { get; set; }
        [Column("typ")]
        public string Typ { get; set; }
	}
}
