/*
 * Edits a fertilizing booking (an ActionBuchung) together with its fertilizer entries, which are
 * stored in the table for ActionType and linked by BuchungID. Init has three ways to start: it
 * resumes the first TMP draft booking for this action's key, takes over the state of a page model
 * passed in, or starts a new booking. It then loads the booking's entries and builds the form
 * through ReloadData. Form commands push selection pages, and their callbacks write back into
 * Buchung or into the in-memory Actions list. Nothing reaches the database until SaveItem, which
 * replaces the booking's stored entries with the current list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;

using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.Entities.Properties;
using ELSA.Services;
using ELSA.Utils;
using Acr.UserDialogs;
using SQLite.Net;

namespace ELSA.PageModels
{
	/// <summary>
	/// ActionType decides which table's entries are read and deleted and which key drafts are
	/// matched on; the new() constraint lets GetDBKey create an instance just to ask for its key.
	/// </summary>
	public abstract class DuengenActionBasePageModel<ActionType> : ActionPageModel where ActionType : ActionDuengenBase, new()
	{
		/// <summary>
		/// Decides which entry class FinishedEditDuenger creates for a new row, and whether it sets
		/// Duengerstatus.
		/// </summary>
		public enum DuengenMode {
			Duengen = 1,
			Fertigation = 2
		}

		public DuengenMode Mode { get; set; }
		string _message;
		
		/// <summary>
		/// Entries being edited. They are held in memory and written only by SaveItem, and typed to
		/// the base class so the list can hold either entry kind.
		/// </summary>
		List<ActionDuengenBase> Actions { get; set; }

		public DuengenActionBasePageModel(IDatabaseService dataService) : base(dataService) {}
		/// <summary>
		/// With no data, the first TMP booking for this key is resumed through _InitWithBuchung; if
		/// there is none, base.Init(null) runs. With data, the passed page model's Actions list is
		/// shared by reference, not copied, and its Mode is taken over.
		/// </summary>
		public override void Init (object data) {
			if (data == null) {
				string key = GetDBKey();
				TableQuery<ActionBuchung> query = _dataService.GetConnection().Table<ActionBuchung>().Where(v => v.Status.Equals("TMP") && v.Taetigkeit == key);
				ActionBuchung buchung = null;
				if (query.Count() >= 0) {
					foreach (ActionBuchung b in query) {
						buchung = b;
						break;
					}
				}
				if (buchung != null) {
					_InitWithBuchung(buchung);
				} else {
					base.Init(data);
				}
			}

			if (data != null) {
				base.Init (data);
				var model = data as DuengenActionBasePageModel<ActionType>;
				Actions = model.Actions;
				Mode = model.Mode;
			}

			// Guarantees a booking, so that the entry query and ReloadData below can read Buchung
			// and its BuchungID.
			if (Buchung == null) {
				Buchung = new ActionBuchung (GetDBKey ());
			}

			// Reads entries from the database only when no list was taken over from a passed
			// model.
			if (Actions == null) {
				Actions = new List<ActionDuengenBase> ();
				foreach (ActionDuengenBase action in _dataService.GetConnection().Table<ActionType> ().Where (v => v.BuchungId.Equals (Buchung.BuchungID))) {
					Actions.Add (action);
				}
			}

			ReloadData ();
		}

		static string GetDBKey() {
			return new ActionType ().GetDBKey ();
		}

		#region overrides
		/// <summary>
		/// A booking with no fertilizer entry is invalid.
		/// </summary>
		public override bool IsValid () {
			return base.IsValid () && Actions.Count > 0;
		}

		/// <summary>
		/// Base problems are reported first; the missing-fertilizer message is returned only when
		/// the base checks pass.
		/// </summary>
		public override string NonValidErrorMessage () {
			if (!base.IsValid())
				return base.NonValidErrorMessage();

			return "Kein Dünger gewählt!";
		}

		/// <summary>
		/// Deletes each entry's stored row by its ID, then empties the in-memory list.
		/// </summary>
		public override void ResetBuchungToDefault ()
		{
			base.ResetBuchungToDefault ();

			foreach (ActionDuengenBase action in Actions) {
				_dataService.DeleteItem<ActionType>(action.ID);
			}
			Actions = new List<ActionDuengenBase> ();
		}

		/// <summary>
		/// A draft is promoted to NEU before saving, so Init, which only looks for TMP bookings,
		/// will not resume it again.
		/// </summary>
		public override void Done ()
		{
			if (Buchung.Status == "TMP") {
				Buchung.Status = "NEU";
			}
			SaveItem ();
			PopPageModel ();
		}

		/// <summary>
		/// Works only on NEU or TMP bookings. For a booking already stored (ID &gt; 0), all of its
		/// stored entries are deleted first. Then the booking is saved, and every in-memory entry
		/// is saved again with ID reset to 0 and the booking's link fields and Schlag copied in, so
		/// the stored entries match the list. Database errors are shown in an alert rather than
		/// thrown.
		/// </summary>
		public override void SaveItem ()
		{
			if (Buchung.Status == "NEU" || Buchung.Status == "TMP") {
				try {
					Buchung.UpdateDauer();
					if (Buchung.ID > 0) {
						foreach (ActionType action in _dataService.GetConnection().Table<ActionType>().Where(v => v.BuchungId.Equals(Buchung.BuchungID))) {
							_dataService.DeleteItem<ActionType>(action.ID);
						}
					}
					_dataService.SaveItem (Buchung);
					foreach (ActionDuengenBase action in Actions) {
						action.ID = 0;
						action.Buchung = Buchung;
						action.BuchungId = Buchung.BuchungID;
						action.Schlag = Buchung.Schlag;
						_dataService.SaveItem (action);
					}
				} catch (SQLiteException exc) {
					Console.WriteLine ("Message: " + exc);
					_message = exc.ToString ();
					DisplayError.Execute (_message);
				}
			}
		}

		/// <summary>
		/// A new command is built on each read, and the alert shows _message as it is when Execute
		/// runs, so _message must be set first.
		/// </summary>
		Command DisplayError {
			get {
				return new Command(() => {
					var alertConfig = new AlertConfig ();
					alertConfig.Message = _message;
					alertConfig.Title = "Es ist ein Fehler beim Speichern des Datensatzes in der Datenbank aufgetreten:";
					UserDialogs.Instance.Alert (alertConfig);
				});
			}
		}
		#endregion
		#region actions
		/// <summary>
		/// An index at or past the end opens an empty selection, and its result is appended; a
		/// smaller index edits that entry. For example, with 2 entries, index 2 adds a third.
		/// </summary>
		public void EditDuenger(int index) {
			var selection = index >= Actions.Count ? new DuengerSelection () : new DuengerSelection (Actions [index]);
			var page = new DuengerSelectionPageModel (_dataService);
			page.Selection = selection;
			page.SelectionFinished = new Command<DuengerSelection> (duengerSelection => {
				FinishedEditDuenger (duengerSelection, index);
			});
			PushPageModel<DuengerSelectionPageModel> (page);
		}

		public Command SelectMitarbeiter {
			get {
				return new Command (() => {
					// In Wein mode several workers can be picked; in other modes, a non-empty pick
					// also calls PopPageModel.
					var weinMode = (Application.Current as App).Mode == App.AppMode.Wein;
					var page = new MitarbeiterListPageModel(_dataService);
					page.AllowsMultiSelection = weinMode;
					page.MitarbeitersSelected = new Command<List<IEntity>>(mitarbeiter => {
						MitarbeiterSelected(mitarbeiter);
						if (!weinMode && mitarbeiter != null && mitarbeiter.Count > 0) {
							PopPageModel();
						}
					});
					page.SetSelectedItems(_mitarbeiter);
					PushPageModel<MitarbeiterListPageModel>(page);

				});
			}
		}

		/// <summary>
		/// Field selection always allows several picks and starts with the current _schlaege
		/// marked.
		/// </summary>
		Command SelectSchlaege
		{
			get {
				return new Command (() => {
					var page = new SchlagListPageModel (_dataService);
					page.AllowsMultiSelection = true;
					page.SchlaegeSelected = new Command<List<IEntity>> (schlaege => {
						SchlaegeSelected (schlaege);
					});
					page.SetSelectedItems(_schlaege);
					PushPageModel<SchlagListPageModel> (page);

				});
			}
		}

		public void BeginTimeSelected(TimeSpan ts) {
			string start = DateUtils.TimeSpanToString (ts);
			// A begin after the end raises the end to it, so the duration never turns negative.
			TimeSpan end = string.IsNullOrEmpty (Buchung.Ende) ? ts : TimeSpan.Parse (Buchung.Ende);
			Buchung.Beginn = start;
			if (end.CompareTo (ts) < 0) Buchung.Ende = start;
		}

		public void EndTimeSelected(TimeSpan endTime) {
			TimeSpan start = TimeSpan.Parse (Buchung.Beginn);
			// An end before the start is set to the start, e.g. begin 08:00 and end 07:30 gives
			// 08:00.
			if (endTime.CompareTo (start) < 0) {
				endTime = start;
			}
			Buchung.Ende = DateUtils.TimeSpanToString (endTime);
		}

		/// <summary>
		/// A null selection removes the entry at index. Otherwise the existing entry is updated in
		/// place, or, when index &gt;= Count, a new ActionFertigation or ActionDuengen is created
		/// according to Mode, filled in and appended.
		/// </summary>
		public void FinishedEditDuenger(DuengerSelection selection, int index) {
			ActionDuengenBase action = null;
			if (selection == null) {
				Actions.RemoveAt (index);
				return;
			} else if (index < Actions.Count) {
				action = Actions [index];
			} else if (Mode == DuengenMode.Fertigation) {
				action = new ActionFertigation();
			} else {
				action = new ActionDuengen ();
			}

			action.Einheit = selection.Duenger.Einheit;
			action.Name = selection.Duenger.Name;
			action.Menge = selection.Menge;
			action.PROHA = selection.PerHa;
			// Duengerstatus exists only on ActionDuengen, so it is set only in Duengen mode.
			if (Mode == DuengenMode.Duengen) {
				(action as ActionDuengen).Duengerstatus = selection.Status;
			}
			action.WMenge = selection.Wassermenge;
			action.Bemerkung = selection.Bemerkung;
			if (index >= Actions.Count) {
				Actions.Add (action);
			}
		}

		public void BBCHSelected(string val) {
			Console.WriteLine ("BBCH selected: " + val);
			Buchung.BBCH = val;
		}

		public void BemerkungSelected(string val) {
			Console.WriteLine ("Bemerkung selected: " + val);
			Buchung.Buchungsbemerkung = val;
		}

		public void DateSelected(DateTime d) {
			Console.WriteLine ("Date selected: " + d.ToString (App.DateFormat));
			Buchung.Datum = d.ToString (App.DateFormat);
		}

		public void MitarbeiterSelected(List<IEntity> mitarbeiterList) {
			_mitarbeiter = mitarbeiterList;
			UpdateMitarbeiterText ();
		}
					
		/// <summary>
		/// Stored as text; for example, 50.0 becomes "50".
		/// </summary>
		public void TeilflaecheSelected(double flaeche) {
			Buchung.Flaeche = "" + flaeche;
		}

		void SchlaegeSelected(List<IEntity> schlaege) {
			_schlaege = schlaege;
			UpdateSchlagText ();
		}

		public void SelectFlaeche(string val) {
			Buchung.Flaeche = val;
		}

		#endregion
		/// <summary>
		/// Replaces PropertyGroups with groups freshly built from Buchung and Actions, so later
		/// changes appear only after it runs again.
		/// </summary>
		public override void ReloadData ()
		{
			var appMode = (Application.Current as App).Mode;
			string key = GetDBKey ();
			PropertyGroups = new ObservableCollection<PropertyGroup>();
			var pgZeit = new PropertyGroup ("Zeitraum");
			pgZeit.Add("Datum", Buchung.Datum, PropertyType.Date, new Command (dt => {
				Buchung.Datum = ((DateTime)dt).ToString (App.DateFormat);
			}));
			pgZeit.Add ("Beginn", Buchung.Beginn, PropertyType.Time, new Command (s => {
				BeginTimeSelected ((TimeSpan)s);
			}));
			// Ende is left out for fertigation bookings in Wein mode, and whenever sl_mode is set.
			if (appMode != App.AppMode.Wein || !string.Equals(key, ActionFertigation.DBKEY)) {
				if (!sl_mode) {
					pgZeit.Add ("Ende", Buchung.Ende, PropertyType.Time, new Command (s => {
						EndTimeSelected ((TimeSpan)s);
					}));
				}
			}
			PropertyGroups.Add (pgZeit);

			var schlagGroup = new PropertyGroup ("Schläge");
			var s = Buchung.Schlag;
			// With no field chosen, only a required button appears; Teilfläche and BBCH are added
			// only once a field is set.
			if (String.IsNullOrEmpty(s)) {
				var selectSchlaegeProperty = new Property("", "Schläge auswählen ...", PropertyType.Button, SelectSchlaege);
				selectSchlaegeProperty.IsRequired = true;
				selectSchlaegeProperty.MissingValueErrorMessage = "Kein Schlag gewählt";
				schlagGroup.Add (selectSchlaegeProperty);
			} else {
				schlagGroup.Add("Schläge", s, PropertyType.Generic, SelectSchlaege);
			}
		
			var flaecheProp = new Property ("Teilfläche", Buchung.Flaeche, PropertyType.Number, new Command (v => {
				SelectFlaeche((string)v);
			}));
			// The value is shown as a percentage and limited to the range 1 to 100.
			flaecheProp.DisplayFormat = "{0} %";
			flaecheProp.MinValue = 1;
			flaecheProp.MaxValue = 100;
			if (!String.IsNullOrEmpty (Buchung.Schlag)) {
				schlagGroup.Add (flaecheProp);
			}
			Command bbchCmd = new Command(v => {
				BBCHSelected((string)v);
			});

			if (!String.IsNullOrEmpty (Buchung.Schlag)) {
				if (appMode != App.AppMode.Wein || !string.Equals (key, ActionFertigation.DBKEY)) {
					schlagGroup.Add ("BBCH", Buchung.BBCH ?? "setzen", PropertyType.Number, bbchCmd);
				}
			}
			PropertyGroups.Add (schlagGroup);


			var mitarbeiter = new PropertyGroup ("Mitarbeiter");
			// A non-empty Name means _mitarbeiter was set through MitarbeiterSelected or, for a
			// resumed draft, looked up from the names by ActionPageModel.Init.
			if (string.IsNullOrEmpty(Buchung.Name)) {
				mitarbeiter.Add("", "Mitarbeiter auswählen ...", PropertyType.Button, SelectMitarbeiter);
			} else {
				foreach (ResourceMitarbeiter m in _mitarbeiter) {
					mitarbeiter.Add ("Mitarbeiter", m.Name, PropertyType.Generic, SelectMitarbeiter);
				}
			}
			PropertyGroups.Add (mitarbeiter);

			var dueg = new PropertyGroup ("Dünger");
			for (int i = 0; i < Actions.Count; ++i) {
				ActionDuengenBase action = Actions[i];
				// The command captures a per-iteration copy of i. If it captured i itself, every
				// command would see the final value, Actions.Count.
				int index = i;
				if (!IsReadonly ()) {
					dueg.Add ("Dünger", action.Name, PropertyType.Generic, new Command (() => {
						EditDuenger (index);
					}));
				} else {
					dueg.Add ("Dünger", action.Name, PropertyType.ReadOnlyMenu, new Command (() => {
						EditDuenger (index);
					}));
				}
			}

			// Passing Actions.Count makes EditDuenger open an empty selection and append the
			// result.
			dueg.Add ("", "Dünger hinzufügen ...", PropertyType.Button, new Command (() => {
				EditDuenger (Actions.Count);
			}));
			PropertyGroups.Add (dueg);
			var bemerkung = new PropertyGroup ("Bemerkungen");
			bemerkung.Add ("Bemerkung", Buchung.Buchungsbemerkung, PropertyType.Text, new Command (v => {
				BemerkungSelected((string)v);
			}));
			PropertyGroups.Add (bemerkung);
		}

		/// <summary>
		/// Joins the names with ';' and drops the trailing separator; for example, A and B give
		/// "A;B".
		/// </summary>
		void UpdateMitarbeiterText() {
			var text = "";
			foreach (ResourceMitarbeiter m in _mitarbeiter) {
				text += m.Name + ";";
			}
			if (text.Length > 1) {
				text = text.Remove (text.Length - 1);
			}
			Buchung.Name = text;
		}

		/// <summary>
		/// Writes the fields as "Ident(Rang)" entries joined by ';' into Schlag, and their summed
		/// sizes into Groesse; for example, sizes "2" and "3" give "5". A size that throws
		/// FormatException is left out of the sum.
		/// </summary>
		void UpdateSchlagText() {
			var text = "";
			foreach (ResourceSchlag schlag in _schlaege) {
				text += schlag.Ident + "(" + schlag.Rang + ");";
			}
			if (text.Length > 1) {
				text = text.Remove (text.Length - 1);
			}
			Buchung.Schlag = text;

			double sum = 0.0;
			foreach (ResourceSchlag schlag in _schlaege) {
				try {
					sum += Convert.ToDouble (schlag.Groesse);
				} catch (FormatException) {
					Console.WriteLine ("Format expection for schlag size");
				}
			}
			Buchung.Groesse = "" + sum;
		}
	}

	public class DuengenActionPageModel : DuengenActionBasePageModel<ActionDuengen>
	{
		public DuengenActionPageModel (IDatabaseService dataService) : base (dataService) {}

		/// <summary>
		/// Mode is set after base.Init, which has already built the form. That is enough because
		/// only FinishedEditDuenger reads Mode. It also overrides any Mode taken over from passed
		/// data.
		/// </summary>
		public override void Init (object data) {
			base.Init (data);
			Mode = DuengenMode.Duengen;
		}
	}

}
