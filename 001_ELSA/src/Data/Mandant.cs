/*
 * Lists the mandants by scanning the database directory for .sqlite files and taking each id from
 * its file name. Each id is looked up in the Akavache user-account cache, with an Unknown
 * placeholder used if that fails, and the list is returned sorted by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Reactive.Linq;
using Akavache;

namespace ELSA.Data {

	public class Mandant : IComparable {
		public string Id { get; set; }
		public string Name { get; set; }
		public MandantType Type { get; set; }
		public string ImagePath		{ get; set; }

		public Mandant(MandantType type, string mandant, string id) {
			this.Type = type;
			this.Name = mandant;
			this.Id = id;
		}

		/// <summary>
		/// Orders by Name alone; a non-Mandant argument throws on the cast.
		/// </summary>
		public int CompareTo(Object other){
			return this.Name.CompareTo (((Mandant)other).Name);
		}

		public enum MandantType { Agrar, Oeko, Wein, Demo, Unknown }

		/// <summary>
		/// Matching is exact and case-sensitive; any other string, "Demo" included, yields Unknown.
		/// </summary>
		public static MandantType StringToType(string type){
			switch (type) {
			case "Agrar":
				return MandantType.Agrar;
			case "Oeko":
				return MandantType.Oeko;
			case "Wein":
				return MandantType.Wein;
			default:
				return MandantType.Unknown;
			}
		}
	}

	public class MandantService  {

		public MandantService()
		{
		}

		/// <summary>
		/// Returns all mandants from the well defined database directory
		/// </summary>
		/// <returns>The mandants.</returns>
		public async Task<List<Mandant>> GetMandants(){

			var liste = new List<Mandant> ();

			var path = ELSADatabaseService.LibraryPath;
			var files = Directory.EnumerateFiles (path);

			Console.Out.WriteLine ("searching path: "+path);

			foreach (string file in files) {
				if(file.EndsWith(".sqlite")){
					// Example: "1234_E.sqlite" gives id "1234"; every "_E" is removed, not only a
					// suffix.
					var id = Path.GetFileName(file).Replace("_E","").Replace(".sqlite","");
					var name = "Demo / Unbekannter Mandant";
					Mandant mandant = null;


					// Any lookup failure, such as a missing key, still lists the file as a
					// placeholder.
					try{
						mandant = await BlobCache.UserAccount.GetObject<Mandant>(id);
					}catch{
						mandant = new Mandant(Mandant.MandantType.Unknown, name, id);
					}

					liste.Add(mandant);
				}		
			}

			//sort alphabetically
			liste.Sort ();

			return liste;
		}
	}
}
