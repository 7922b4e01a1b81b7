/*
 * Builds and saves one crop protection booking. Init finds or creates the ActionBuchung and loads
 * its product row, and ReloadData lays out the form groups, whose commands write straight into
 * Buchung. The field, employee and product pickers report back through callbacks that rebuild
 * Buchung's text fields or Action. Init must run before ReloadData or any picker, since all of
 * them read Buchung. SaveItem removes the stored product rows, writes the booking and then writes
 * Action again; Done first turns a draft into "NEU".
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
	/// Page model for a crop protection booking (Buchung) and its product, an ActionPSM. The
	/// pschutz table is keyed on the booking, so a booking holds one product.
	/// </summary>
	public class PSMActionPageModel : ActionPageModel
	{
		/// <summary>
		/// Holds the last save error; DisplayError reads it only when executed, so it must be set
		/// before the command runs.
		/// </summary>
		string _message;

		/// <summary>
		/// Stays null until a product is loaded in Init or chosen in the product form; IsValid
		/// requires it.
		/// </summary>
		ActionPSM Action { get; set; }

		public PSMActionPageModel(IDatabaseService dataService) : base(dataService) {}

		/// <summary>
		/// With no data, an existing "TMP" draft of this activity is resumed.
		/// </summary>
		public override void Init (object data) {
			if (data == null) {
				ActionBuchung buchung = null;
				// Only the first draft with status "TMP" for this activity is taken; the loop
				// stops after one match.
				foreach (ActionBuchung b in _dataService.GetConnection().Table<ActionBuchung>().Where(v => v.Status.Equals("TMP") && v.Taetigkeit == ActionPSM.DBKEY)) {
					buchung = b;
					break;
				}
				if (buchung != null) {
					_InitWithBuchung(buchung);
				} else {
					base.Init(data);
				}
			} else {
				base.Init (data);
			}

			// When neither data nor a draft supplied a booking, a new one is made for this
			// activity. Otherwise its product row, if any, is looked up by BuchungID.
			if (Buchung == null) {
				Buchung = new ActionBuchung (ActionPSM.DBKEY);
			} else {
				var q = _dataService.GetConnection().Table<ActionPSM>().Where(v => v.BuchungId.Equals(Buchung.BuchungID));
				// Only the first matching row is used, in line with one product per booking.
				if (q.Count() > 0) {
					Action = q.First();
				}
			}

			ReloadData ();
		}

		#region overrides
		public override bool IsValid () {
			return base.IsValid () && Action != null;
		}

		public override string NonValidErrorMessage () {
			if (!base.IsValid())
				return base.NonValidErrorMessage();

			return "Kein PSM gewählt!";
		}

		public override void ResetBuchungToDefault ()
		{
			// The stored product row is deleted as well, so a discarded draft leaves no product
			// behind.
			base.ResetBuchungToDefault ();

			if (Action != null) {
				_dataService.DeleteItem<ActionPSM>(Action.ID);
			}
			Action = null;
		}

		public override void Done ()
		{
			// Only a draft is promoted. A "NEU" booking stays "NEU", and a booking with any other
			// status is not written by SaveItem, although the page still closes.
			if (Buchung.Status == "TMP") {
				Buchung.Status = "NEU";
			}
			SaveItem ();
			PopPageModel ();
		}

		/// <summary>
		/// Only "NEU" and "TMP" bookings are written. The stored product row is deleted and written
		/// again from Action, so a removed product does not linger.
		/// </summary>
		public override void SaveItem ()
		{
			if (Buchung.Status == "NEU" || Buchung.Status == "TMP") {
				try {
					Buchung.UpdateDauer();
					// Old product rows are looked up only when the booking's ID is above zero.
					if (Buchung.ID > 0) {
						foreach (ActionPSM action in _dataService.GetConnection().Table<ActionPSM>().Where(v => v.BuchungId.Equals(Buchung.BuchungID))) {
							_dataService.DeleteItem<ActionPSM>(action.ID);
						}
					}
					_dataService.SaveItem (Buchung);
					if (Action != null) {
						// ID is reset because the row it pointed at was deleted above. The product
						// then takes the booking's BuchungID and fields before it is saved.
						Action.ID = 0;
						Action.Buchung = Buchung;
						Action.BuchungId = Buchung.BuchungID;
						Action.Schlag = Buchung.Schlag;
						_dataService.SaveItem (Action);
					}
				} catch (SQLiteException exc) {
					// The error is logged and shown in an alert but not rethrown, so Done still
					// closes the page after a failed save.
					Console.WriteLine ("Message: " + exc);
					_message = exc.ToString ();
					DisplayError.Execute (_message);
				}
			}
		}

		/// <summary>
		/// Each get builds a new command that reads _message at the moment it runs.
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
		/// Opens the product form with the current product, or an empty one to add it. The form
		/// does not close itself, so it is popped here.
		/// </summary>
		public void EditPSM() {
			var page = new PSMSelectionPageModel (_dataService);
			// The form starts from the current product or a blank selection. FinishedEditPSM
			// copies the result into Action, and the form is popped afterwards.
			page.PSMSelection = Action == null ? new PSMSelection () : new PSMSelection (Action);
			page.SelectionFinished = new Command<PSMSelection> (selection => {
				FinishedEditPSM (selection);
				PopPageModel ();
			});
			PushPageModel<PSMSelectionPageModel> (page);
		}

		public Command SelectMitarbeiter {
			get {
				return new Command (() => {
					// In Wein mode several employees can be chosen and the list stays open. In
					// other modes the list closes once at least one employee is chosen.
					var weinMode = (Application.Current as App).Mode == App.AppMode.Wein;
					var page = new MitarbeiterListPageModel(_dataService);
					page.AllowsMultiSelection = weinMode;
					page.MitarbeitersSelected = new Command<List<IEntity>>(mitarbeiter => {
						MitarbeiterSelected(mitarbeiter);
						if (!weinMode && mitarbeiter != null && mitarbeiter.Count > 0) {
							PopPageModel();
						}
					});
					// The current employees are passed in so that they show as selected when the
					// list loads.
					page.SetSelectedItems(_mitarbeiter);
					PushPageModel<MitarbeiterListPageModel>(page);
				});
			}
		}

		Command SelectSchlaege
		{
			get {
				return new Command (() => {
					var page = new SchlagListPageModel (_dataService);
					// Several fields can be chosen. The callback does not pop the list, so the
					// user leaves it with back.
					page.AllowsMultiSelection = true;
					page.SchlaegeSelected = new Command<List<IEntity>> (schlaege => {
						SchlaegeSelected (schlaege);
					});
					page.SetSelectedItems(_schlaege);
					PushPageModel<SchlagListPageModel> (page);
				});
			}
		}

		/// <summary>
		/// For example, a begin of 10:00 against an end of 09:00 also moves the end to 10:00.
		/// </summary>
		public void BeginTimeSelected(TimeSpan ts) {
			Buchung.Beginn = DateUtils.TimeSpanToString (ts);
			// A begin after the end raises the end to it, so the duration never turns negative.
			if (!string.IsNullOrEmpty (Buchung.Ende) && TimeSpan.Parse (Buchung.Ende).CompareTo (ts) < 0) Buchung.Ende = Buchung.Beginn;
		}

		public void EndTimeSelected(TimeSpan endTime) {
			// Buchung.Beginn must hold a parsable time. An earlier end is clamped to the begin, so
			// begin 08:30 with end 08:00 stores 08:30.
			TimeSpan start = TimeSpan.Parse (Buchung.Beginn);
			if (endTime.CompareTo (start) < 0) {
				endTime = start;
			}
			Buchung.Ende = DateUtils.TimeSpanToString (endTime);
		}

		/// <summary>
		/// A null selection removes the product.
		/// </summary>
		public void FinishedEditPSM(PSMSelection selection) {
			if (selection == null) {
				Action = null;
				return;
			}
			if (Action == null) {
				Action = new ActionPSM ();
			}
			// Every product field is overwritten from the selection, and a missing pest leaves
			// Schaderreger null. The row itself is written only by SaveItem.
			Action.Name = selection.PSM.Name;
			Action.Einheit = selection.PSM.Einheit;
			Action.Menge = selection.Menge;
			Action.PROHA = selection.PerHa;
			Action.Schaderreger = selection.Schaedling != null ? selection.Schaedling.Name : null;
			Action.AMenge = selection.H2O;
			Action.Bemerkung = selection.Bemerkung;
		}

		public void MitarbeiterSelected(List<IEntity> mitarbeiterList) {
			// The new list replaces the previous employees, and Buchung.Name is rebuilt from it.
			_mitarbeiter = mitarbeiterList;
			UpdateMitarbeiterText ();
		}

		void SchlaegeSelected(List<IEntity> schlaege) {
			_schlaege = schlaege;
			UpdateSchlagText ();
		}
		#endregion

		public override void ReloadData ()
		{
			var app = Application.Current as App;
			// The groups are rebuilt from nothing on each call, so the form shows Buchung as it
			// currently is.
			PropertyGroups = new ObservableCollection<PropertyGroup>();
			var pgZeit = new PropertyGroup ("Zeitraum");
			// The picked date arrives as a DateTime and is stored as text in App.DateFormat.
			pgZeit.Add("Datum", Buchung.Datum, PropertyType.Date, new Command (dt => {
				Buchung.Datum = ((DateTime)dt).ToString (App.DateFormat);
			}));
			pgZeit.Add ("Beginn", Buchung.Beginn, PropertyType.Time, new Command (s => {
				BeginTimeSelected ((TimeSpan)s);
			}));
			// The end time row is left out when sl_mode is set.
			if (!sl_mode) {
				pgZeit.Add ("Ende", Buchung.Ende, PropertyType.Time, new Command (s => {
					EndTimeSelected ((TimeSpan)s);
				}));
			}
			PropertyGroups.Add (pgZeit);

			var schlagGroup = new PropertyGroup ("Schläge");
			// Without fields, a required button row takes their place. With fields, the area share
			// is limited to 1–100 %, and BBCH shows "setzen" until it is set.
			if (String.IsNullOrEmpty(Buchung.Schlag)) {
				var selectSchlaegeProperty = new Property("", "Schläge auswählen ...", PropertyType.Button, SelectSchlaege);
				selectSchlaegeProperty.IsRequired = true;
				selectSchlaegeProperty.MissingValueErrorMessage = "Kein Schlag gewählt";
				schlagGroup.Add (selectSchlaegeProperty);
			} else {
				schlagGroup.Add("Schläge", Buchung.Schlag, PropertyType.Generic, SelectSchlaege);
				var flaecheProp = new Property ("Teilfläche", Buchung.Flaeche, PropertyType.Number, new Command (v => {
					Buchung.Flaeche = (string)v;
				}));
				flaecheProp.DisplayFormat = "{0} %";
				flaecheProp.MinValue = 1;
				flaecheProp.MaxValue = 100;
				schlagGroup.Add (flaecheProp);
				schlagGroup.Add ("BBCH", Buchung.BBCH ?? "setzen", PropertyType.Number, new Command(v => {
					Buchung.BBCH = (string)v;
				}));
			}
			PropertyGroups.Add (schlagGroup);

			var mitarbeiter = new PropertyGroup ("Mitarbeiter");
			// Buchung.Name, which holds the joined employee names, decides between the button and
			// one row per employee in _mitarbeiter.
			if (string.IsNullOrEmpty(Buchung.Name)) {
				mitarbeiter.Add("", "Mitarbeiter auswählen ...", PropertyType.Button, SelectMitarbeiter);
			} else {
				foreach (ResourceMitarbeiter m in _mitarbeiter) {
					mitarbeiter.Add ("Mitarbeiter", m.Name, PropertyType.Generic, SelectMitarbeiter);
				}
			}
			PropertyGroups.Add (mitarbeiter);

			// The group title is looked up by activity key and app mode. A read-only booking shows
			// the product as a read-only menu.
			var psm = new PropertyGroup (app.StringManager.Value (ActionPSM.DBKEY, app.Mode));
			if (Action == null) {
				psm.Add ("", "PSM hinzufügen ...", PropertyType.Button, new Command (EditPSM));
			} else {
				psm.Add ("PSM", Action.Name, IsReadonly () ? PropertyType.ReadOnlyMenu : PropertyType.Generic, new Command (EditPSM));
			}
			PropertyGroups.Add (psm);

			var bemerkung = new PropertyGroup ("Bemerkungen");
			bemerkung.Add ("Bemerkung", Buchung.Buchungsbemerkung, PropertyType.Text, new Command (v => {
				Buchung.Buchungsbemerkung = (string)v;
			}));
			PropertyGroups.Add (bemerkung);
		}

		void UpdateMitarbeiterText() {
			// Names are joined with ';' and the last separator is dropped, so employees A and B
			// give "A;B".
			var text = "";
			foreach (ResourceMitarbeiter m in _mitarbeiter) {
				text += m.Name + ";";
			}
			if (text.Length > 1) {
				text = text.Remove (text.Length - 1);
			}
			Buchung.Name = text;
		}

		void UpdateSchlagText() {
			// Each field becomes Ident(Rang) joined with ';', so field 12 of rank 1 and field 7 of
			// rank 2 give "12(1);7(2)".
			var text = "";
			foreach (ResourceSchlag schlag in _schlaege) {
				text += schlag.Ident + "(" + schlag.Rang + ");";
			}
			if (text.Length > 1) {
				text = text.Remove (text.Length - 1);
			}
			Buchung.Schlag = text;

			// Groesse is the sum of the field sizes, and a size that raises FormatException is
			// logged and skipped. Sizes 2.5 and 1 plus one unreadable size give 3.5.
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
}
