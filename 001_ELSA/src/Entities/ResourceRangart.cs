/*
 * Maps a row of the rangart table: an auto-increment key in column rw and one text value.
 */
using SQLite.Net.Attributes;

namespace ELSA.Entities
{
	[Table("rangart")]
	public class ResourceRangart
	{
		public ResourceRangart()
		{
		}

		[PrimaryKey, AutoIncrement]
		[Column("rw")]
		public int ID { get; set; }

		[Column("rangart")]
		public string Rangart { get; set; }
	}
}
