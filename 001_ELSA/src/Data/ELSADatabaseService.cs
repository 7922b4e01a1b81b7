/*
 * Stores and deletes bookings and their resource and action rows in one SQLite file per Mandant,
 * kept in the app's personal folder. A constructor picks the Mandant, either the one in Settings
 * or one passed in, and Init opens the connection and creates the tables. SaveItem, GetItem,
 * GetItems and DeleteItem take a static lock that all instances share. DeleteBuchung picks a
 * cascade from the booking's Taetigkeit text, and each cascade removes the action rows before the
 * booking. Bookings with status "NEU" count as pending changes until SetChangesToTransmitted marks
 * them "UPL".
 */
using System;
using System.IO;

using SQLite.Net;
using SQLiteNetExtensions.Extensions;
using Xamarin.Forms;

using ELSA.Entities;
using System.Collections.Generic;
using ELSA.Services;

namespace ELSA.Data
{
	public class ELSADatabaseService : IDatabaseService
	{
		/// <summary>
		/// Static, so every instance of the service locks on the same object, even when each has
		/// its own connection.
		/// </summary>
		static object locker = new object();
		SQLiteConnection database = null;
		public Mandant Mandant { get; set; }

		public static string LibraryPath
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
		}

		/// <summary>
		/// Builds the file name from the Mandant's Id, so Id 7 gives "&lt;Personal
		/// folder&gt;/7.sqlite"; a null mandant throws when its Id is read.
		/// </summary>
		public static string DestinationPath(Mandant mandant) 
		{
			string sqliteFilename = $"{mandant.Id}.sqlite";
			return Path.Combine(LibraryPath, sqliteFilename);
		}

        /// <summary>
        /// Each read of this property creates a new Android platform object.
        /// </summary>
        public static SQLite.Net.Interop.ISQLitePlatform Platform
        {
            get { return new SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroid(); }
        }

		public ELSADatabaseService()
		{
			this.Mandant = Settings.Instance.Mandant;
			Init();
		}

		public ELSADatabaseService(Mandant mandant) 
		{
			this.Mandant = mandant;
			Init();
		}

		/// <summary>
		/// CreateTable is run for each of these seven types every time a service is built; action
		/// types not listed here, such as ActionAussaat, are still queried by the delete methods.
		/// </summary>
		private void Init() 
		{
			database = new SQLiteConnection(Platform, DestinationPath(Mandant));
			database.CreateTable<ResourceDuenger>();
			database.CreateTable<ResourceMitarbeiter>();
			database.CreateTable<ResourceSchlag>();
			database.CreateTable<ActionBuchung>();
			database.CreateTable<ActionDuengen>();
			database.CreateTable<ActionMaschinen>();
			database.CreateTable<ResourceBetrieb>();
		}

		public bool HasChanges()
		{
			// True as soon as at least one booking still has status "NEU".
			return database.Table<ActionBuchung>().Where(v => v.Status.Equals("NEU")).Count() > 0;
		}

		public void SetChangesToTransmitted()
		{
			// Each matching booking is written back through SaveItem, which updates it because its
			// ID is nonzero.
			var data = database.Table<ActionBuchung>().Where(v => v.Status.Equals("NEU"));
			foreach (var buchung in data)
			{
				buchung.Status = "UPL";
				SaveItem(buchung);
			}
		}

		/// <summary>
		/// Closes the current connection and opens one for the current Mandant's path, which may
		/// differ if Mandant was changed; unlike Init it creates no tables.
		/// </summary>
		public void Reload()
		{
			if (database != null)
			{
				database.Close();
				database = null;
			}

			database = new SQLiteConnection(Platform, DestinationPath(Mandant));         
		}

		/// <summary>
		/// An ID of 0 marks an unsaved item and leads to an insert, and any other ID leads to an
		/// update; both also write the item's children.
		/// </summary>
		public int SaveItem<T> (T item) where T : IEntity {
			lock (locker) {
				if (item.ID != 0) {
					database.UpdateWithChildren (item);
					return item.ID;
				} 

				database.InsertWithChildren (item);
				return item.ID;
			}
		}

		/// <summary>
		/// Takes the highest Rang among rows with the same Ident and adds one: Rangs 1 and 3 give
		/// 4, and no match gives 1.
		/// </summary>
		public int GetNewRangForSchlag(ResourceSchlag schlag) 
		{
			var data = database.Table<ResourceSchlag>().Where(v => v.Ident.Equals(schlag.Ident));
			int max = 0;
			foreach (var item in data)
			{
				max = Math.Max(item.Rang, max);
			}
			return max + 1;
		}

		public T GetItem<T> (int id) where T : class {
			lock (locker) {
				return database.GetWithChildren<T>(id);
			}
		}

		public IEnumerable<T> GetItems<T> () where  T : class{
			lock (locker) {
				return database.GetAllWithChildren<T>();
			}
		}

		public int DeleteItem<T> (int id) where  T : class {
			lock (locker) {
				return database.Delete<T> (id);
			}
		}

		/// <summary>
		/// Taetigkeit values with no matching case delete nothing, not even the booking. Some cases
		/// accept both a DBKEY constant and a literal name, so several texts lead to the same
		/// cascade.
		/// </summary>
		public void DeleteBuchung(ActionBuchung buchung) 
		{
			switch (buchung.Taetigkeit)
			{
				case "Pflanzung":
				case "Pflanzen":
				case ActionAussaat.DBKEY:
					DeleteAussaatAction(buchung);
					break;
				case ActionBeregnung.DBKEY:
				case "Bewässerung":
					DeleteBeregnungAction(buchung);
					break;
				case ActionDuengen.DBKEY:
					DeleteDuengenAction(buchung);
					break;
				case ActionErnte.DBKEY:
				case "Lese":
					DeleteErnteAction(buchung);
					break;
				case ActionErtragsReg.DBKEY:
					DeleteErtragsRegAction(buchung);
					break;
				case ActionFertigation.DBKEY:
					DeleteFertigationAction(buchung);
					break;
				case ActionGLN.DBKEY:
					DeleteGLNAction(buchung);
					break;
				case "Grünlandverbesserung":
				case ActionGLV.DBKEY:
					DeleteGLVAction(buchung);
					break;
				case ActionMaschinen.DBKEY:
					DeleteMaschinenAction(buchung);
					break;
				case ActionPSM.DBKEY:
					DeletePSMAction(buchung);
					break;
			}
		}

		private void DeleteAussaatAction(ActionBuchung buchung)
		{
			var actionAussaat = GetConnection().Table<ActionAussaat>().Where(v => v.BuchungId.Equals(buchung.ID));
			if (actionAussaat.Count() > 0) {
				DeleteItem<ActionAussaat>(buchung.ID);
			}
			DeleteItem<ActionBuchung>(buchung.ID);
		}

		private void DeleteBeregnungAction(ActionBuchung buchung)
		{
			var actionBeregnungen = GetConnection().Table<ActionBeregnung>().Where(v => v.BuchungId.Equals(buchung.ID));
			if (actionBeregnungen.Count() > 0)
			{
				DeleteItem<ActionBeregnung>(buchung.ID);
			}
			DeleteItem<ActionBuchung>(buchung.ID);
		}

		private void DeleteDuengenAction(ActionBuchung buchung)
		{
			var actionDuengen = GetConnection().Table<ActionDuengen>().Where(v => v.BuchungId.Equals(buchung.ID));
			foreach (var item in actionDuengen)
			{
				DeleteItem<ActionDuengen>(item.ID);
			}
			DeleteItem<ActionBuchung>(buchung.ID);
		}

		private void DeleteErnteAction(ActionBuchung buchung)
		{
			var actionErnte = GetConnection().Table<ActionErnte>().Where(v => v.BuchungId.Equals(buchung.ID));
			if (actionErnte.Count() > 0)
			{
				DeleteItem<ActionErnte>(buchung.ID);
			}
			DeleteItem<ActionBuchung>(buchung.ID);
		}

		private void DeleteErtragsRegAction(ActionBuchung buchung)
		{
			var actionErtragsReg = GetConnection().Table<ActionErtragsReg>().Where(v => v.BuchungId.Equals(buchung.ID));
			if (actionErtragsReg.Count() > 0)
			{
				DeleteItem<ActionErtragsReg>(buchung.ID);
			}
			DeleteItem<ActionBuchung>(buchung.ID);
		}

		private void DeleteFertigationAction(ActionBuchung buchung)
		{
			var actionFertigation = GetConnection().Table<ActionFertigation>().Where(v => v.BuchungId.Equals(buchung.ID));
			foreach (var item in actionFertigation)
			{
				DeleteItem<ActionFertigation>(item.ID);
			}
			DeleteItem<ActionBuchung>(buchung.ID);
		}

		private void DeleteGLVAction(ActionBuchung buchung)
		{
			var actionGLV = GetConnection().Table<ActionGLV>().Where(v => v.BuchungId.Equals(buchung.ID));
			if (actionGLV.Count() > 0)
			{
				DeleteItem<ActionGLV>(actionGLV.First().ID);
			}

			DeleteItem<ActionBuchung>(buchung.ID);
		}

		private void DeleteGLNAction(ActionBuchung buchung)
		{
			var actionGLN = GetConnection().Table<ActionGLN>().Where(v => v.BuchungId.Equals(buchung.ID));
			if (actionGLN.Count() > 0)
			{
				DeleteItem<ActionGLN>(buchung.ID);
			}
			DeleteItem<ActionBuchung>(buchung.ID);
		}

		private void DeleteMaschinenAction(ActionBuchung buchung)
		{
			var actionMaschinen = GetConnection().Table<ActionMaschinen>().Where(v => v.BuchungId.Equals(buchung.ID));
			foreach (var maschinenAction in actionMaschinen)
			{
				// Detail rows point at their machine row through MaschineId, so they are deleted
				// before that machine row, and the booking is deleted after every machine row.
				var actionMaschinenDetail = GetConnection().Table<ActionMaschinenDetail>().Where(v => v.MaschineId.Equals(maschinenAction.ID));
				foreach (var detailAction in actionMaschinenDetail)
				{
                    var detailActionId = detailAction.ID;
					System.Console.Out.WriteLineAsync("Deleting detail action: " + detailActionId);
					DeleteItem<ActionMaschinenDetail>(detailActionId);
				}

				DeleteItem<ActionMaschinen>(maschinenAction.ID);
			}
			DeleteItem<ActionBuchung>(buchung.ID);
		}

		private void DeletePSMAction(ActionBuchung buchung)
		{
			var actionPSM = GetConnection().Table<ActionPSM>().Where(v => v.BuchungId.Equals(buchung.ID));
			foreach (var item in actionPSM)
			{
				DeleteItem<ActionPSM>(item.ID);
			}
			DeleteItem<ActionBuchung>(buchung.ID);
		}

		public SQLiteConnection Connection
		{
			get { return database; }
		}

		/// <summary>
		/// Returns the same connection the service uses; work done through it does not take the
		/// shared lock.
		/// </summary>
		public SQLiteConnection GetConnection()
		{
			return Connection;
		}
	}
}
