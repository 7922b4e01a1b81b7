/*
 * Runs the edit page for a machine booking. It loads or creates an ActionBuchung with its
 * ActionMaschinen record and a list of ActionMaschinenDetail rows, changes them through pushed
 * selection pages and property rows, and writes them back to the database. Init picks a pending
 * "TMP" booking of this kind when no data is passed, then loads the matching machine action,
 * details and method rows before ReloadData builds the groups. Selection pages get callback
 * commands that update DetailActions by index, or the booking or machine action directly. SaveItem
 * stores the booking before the machine action and the detail rows, which copy its BuchungID.
 */
using System;
using ELSA.Entities.Properties;
using ELSA.Views;
using System.Collections.Generic;
using ELSA.Entities;
using Xamarin.Forms;
using System.Linq;
using ELSA.Utils;
using ELSA.Entities.Helper;
using Acr.UserDialogs;


namespace ELSA.PageModels
{
    public class MaschinenActionPageModel : ActionPageModel
    {

        /// <summary>
        /// Error text that DisplayError shows; it is set in the catch of SaveItem just before the
        /// alert command runs.
        /// </summary>
        string _message;

        ActionMaschinen MaschinenAction{ get; set;
        }
        /// <summary>
        /// Holds worker rows (empty Maschine) and machine rows in one list; ReloadData splits them
        /// into two groups, and the edit callbacks address entries by their position here.
        /// </summary>
        List<ActionMaschinenDetail> DetailActions { get; set; }
        /// <summary>
        /// Methods chosen for this booking, handed to the method list page so they appear
        /// preselected.
        /// </summary>
        protected List<IEntity> _verfahren;


        public MaschinenActionPageModel(ELSA.Services.IDatabaseService dataService) : base(dataService)
		{
            _verfahren = new List<IEntity>();
        }

		public override void Init(object data)
		{
            if (data == null)
            {
                // Only without passed data: stored bookings of the machine kind still in status
                // "TMP" are queried, and the loop keeps just the first one found.
                var dataQuery = _dataService.GetConnection().Table<ActionBuchung>().Where(v => v.Status.Equals("TMP") && v.Taetigkeit == ActionMaschinen.DBKEY);
                ActionBuchung currentBuchung = null;
                if (dataQuery.Count() >= 0)
                {
                    foreach (ActionBuchung b in dataQuery)
                    {
                        currentBuchung = b;
                        break;
                    }
                }
                if (currentBuchung != null)
                {
                    _InitWithBuchung(currentBuchung);
                }
                else
                {
                    base.Init(data);
                }
            }
            else
            {
                base.Init(data);
            }

            // A fresh booking of the machine kind is made only when none came from the query or
            // the base class; otherwise its machine action and every detail row with the same
            // BuchungID are loaded.
            if (Buchung == null)
            {
                Buchung = new ActionBuchung(ActionMaschinen.DBKEY);
            }
            else {
                var queryResult = _dataService.GetConnection().Table<ActionMaschinen>().Where(v => v.BuchungId.Equals(Buchung.BuchungID));
                if (queryResult.Count() > 0)
                {
                    MaschinenAction = queryResult.First();
                    DetailActions = new List<ActionMaschinenDetail>();
                    foreach (ActionMaschinenDetail d in _dataService.GetConnection().Table<ActionMaschinenDetail>().Where(v => v.BuchungId.Equals(Buchung.BuchungID)))
                    {
                        DetailActions.Add(d);
                    }
                }
            }
            // Reached with null when the booking is new or has no stored machine action row; empty
            // objects are used then.
            if (MaschinenAction == null) {
                MaschinenAction = new ActionMaschinen();
                DetailActions = new List<ActionMaschinenDetail>();
            }
            var verfahrenName = MaschinenAction.Verfahren;
            // Every method row whose name equals the stored Verfahren is added, so a loaded
            // booking opens with its method preselected.
            foreach (ResourceVerfahren v in _dataService.GetConnection().Table<ResourceVerfahren>().Where(v => v.Name.Equals(verfahrenName)))
            {
                _verfahren.Add(v);
            }

            // Comes last because the property rows read Buchung, MaschinenAction and
            // DetailActions, which are all set by now.
            ReloadData();
        }

		public override void ResetBuchungToDefault()
		{
			base.ResetBuchungToDefault();
			// After the base reset, the stored machine action and each detail row are deleted by
			// their IDs and replaced by empty objects in memory.
			_dataService.DeleteItem<ActionMaschinen>(MaschinenAction.ID);
			MaschinenAction = new ActionMaschinen();

			foreach (var detailAction in DetailActions) {
				_dataService.DeleteItem<ActionMaschinenDetail>(detailAction.ID);
			}
			// empty list (new entrys only loaded from database when page is initialized
			DetailActions = new List<ActionMaschinenDetail>();

		}

		/// <summary>
		/// Muss beim abschließen einer Buchung aufgerufen werden!
		/// </summary>
		public override void Done()
		{
			// Only a "TMP" booking is promoted to "NEU", so Init no longer picks it up as pending;
			// any other status is kept.
			if (Buchung.Status == "TMP")
			{
				Buchung.Status = "NEU";
			}

			// The page is popped even when saving fails, after the error alert has been raised.
			SaveItem();
			PopPageModel();

		}
		/// <summary>
		/// Saves the item.
		/// muss vor ActionBuchung.save() ausgeführt werden!!!
		/// </summary>
		public override void SaveItem()
		{
			try
			{

                // Called before the booking is stored.
                Buchung.UpdateDauer(); 
				// delete old detail actions
				if (Buchung.ID > 0) {
					// A booking with ID > 0 already has a row, so all detail rows under its
					// BuchungID are deleted; the current list is inserted again below as new rows.
					var oldDetailActions = _dataService.GetConnection().Table<ActionMaschinenDetail>().Where(v => v.BuchungId.Equals(Buchung.BuchungID));

					foreach (ActionMaschinenDetail da in oldDetailActions) {
						_dataService.DeleteItem<ActionMaschinenDetail>(da.ID);
					}
				}


				// The booking is saved first, because the machine action and detail rows below
				// copy its BuchungID.
				_dataService.SaveItem<ActionBuchung>(Buchung);
				// finally save the action
				string maschinenstring = "";

				// Example: details with machines "A", empty and "B" give the name "A;B"; worker
				// rows without a machine are skipped.
				foreach (ActionMaschinenDetail amd in DetailActions) {
					if (!string.IsNullOrEmpty(amd.Maschine))
					{
						// The separator goes before every machine name but the first, so the
						// machine names come out joined by ";".
						if (maschinenstring.Length > 0)
						{
							maschinenstring += ";";
						}
						maschinenstring += amd.Maschine;
					}
				}

				MaschinenAction.Buchung = Buchung;
				MaschinenAction.Name = maschinenstring;
				MaschinenAction.BuchungId = Buchung.BuchungID;
				MaschinenAction.Schlag = Buchung.Schlag;

				// The details below take MaschinenAction.ID as their MaschineId after this save.
				_dataService.SaveItem<ActionMaschinen>(MaschinenAction);

				// save the new detail actions
				foreach (ActionMaschinenDetail action in DetailActions) {
					// Every detail is stored as a new row, matching the deletion of the old rows
					// above.
					action.ID = 0; // new action
					action.Buchung = Buchung;
					action.BuchungId = Buchung.BuchungID;
					action.MaschineId = MaschinenAction.ID;

					_dataService.SaveItem<ActionMaschinenDetail>(action);
				}

			}
			catch (SQLite.Net.SQLiteException e)
			{
				// Only SQLite exceptions are caught; the error is logged and shown in an alert.
				Console.WriteLine("Message: " + e);
				_message = e.ToString();
				DisplayError.Execute(_message);
			}

		}

		/// <summary>
		/// Each read builds a new command, which shows whatever _message holds when it is executed.
		/// </summary>
		Command DisplayError {
			get { 
				return new Command(() => {
					AlertConfig error = new AlertConfig();
					error.Message = _message;
					error.Title = "Es ist ein Fehler beim Speichern des Datensatzes in der Datenbank aufgetreten:";
					UserDialogs.Instance.Alert(error);

				});
			}
		}

		public void EditMitarbeiter(int index)
		{
			// An index at or past the end means a new entry and gets an empty selection; a lower
			// index prefills from that row. The callback captures the index, so the result goes
			// back to the same slot.
			MitarbeiterSelection selection = (index < DetailActions.Count) ? new MitarbeiterSelection(DetailActions[index]) : new MitarbeiterSelection();
			
			MitarbeiterSelectionPageModel newPageModel = new MitarbeiterSelectionPageModel(_dataService);
			newPageModel.MitarbeiterSelection = selection;

			newPageModel.MitarbeiterAdded = new Command<MitarbeiterSelection>((MitarbeiterSelection mSelection) => FinishedEditMitarbeiter(mSelection, index));

			this.PushPageModel<MitarbeiterSelectionPageModel>(newPageModel);
		}

		public void EditMaschine(int index)
		{
			// Same index rule as for workers: the list length means append, a lower index edits
			// that entry.
			MaschinenSelection selection = (index < DetailActions.Count) ? new MaschinenSelection(DetailActions[index]) : new MaschinenSelection();

			MaschinenSelectionPageModel newPageModel = new MaschinenSelectionPageModel(_dataService);
			newPageModel.MaschinenSelection = selection;

			newPageModel.MaschineAdded = new Command<MaschinenSelection>((MaschinenSelection mSelection) => FinishedEditMaschine(mSelection, index));

			this.PushPageModel<MaschinenSelectionPageModel>(newPageModel);
		}

		Command EditMitarbeiterCommand { get; set; }

		public Command AddVerfahren {
			get {
				return new Command(() =>
				{
					var newPageModel = new VerfahrenListPageModel(_dataService);
					// The method page is popped only when at least one method was chosen; an empty
					// choice clears the method and leaves the page open.
					newPageModel.VerfahrensSelected = new Command<List<IEntity>>((List<IEntity> verfahren) => { VerfahrensSelected(verfahren); if (verfahren.Count > 0) { PopPageModel(); } });
					newPageModel.SetSelectedItems(_verfahren);
					this.PushPageModel<VerfahrenListPageModel>(newPageModel);
				});
			}
		}

		Command SelectSchlaege {
			get {
				return new Command(() =>
				{
					var newPageModel = new SchlagListPageModel(_dataService);
					// Several plots can be chosen; the current ones are preselected.
					newPageModel.AllowsMultiSelection = true;
					newPageModel.SchlaegeSelected = new Command<List<IEntity>>((List<IEntity> schlaege) => SchlaegeSelected(schlaege));
					newPageModel.SetSelectedItems(_schlaege);
					
					this.PushPageModel<SchlagListPageModel>(newPageModel);
				});
			}
		}

		void FinishedEditMaschine(MaschinenSelection selection, int index)
		{
			ActionMaschinenDetail action;
			// Example with three entries: index 3 appends, index 1 with a null selection removes
			// the second entry, and index 1 with a selection replaces it.
			if (index >= DetailActions.Count) {
				action = selection.ToAction();
				DetailActions.Add(action);

			
			}
			else if (selection == null)
			{
				DetailActions.RemoveAt(index);
			}
			else
			{
				action = selection.ToAction();
				// The old row ID is carried over, so ResetBuchungToDefault can still delete the
				// stored row.
				action.ID = DetailActions[index].ID;
				DetailActions[index] = action;
			}
		}

		void AddMaschinenDetail(MaschinenSelection maschinenSelection)
		{
			ActionMaschinenDetail action = new ActionMaschinenDetail();
			action.Maschine = maschinenSelection.Maschine.Name;
			action.Mitarbeiter = maschinenSelection.Mitarbeiter.Name;

			DetailActions.Add(action);
		}

		public void BemerkungSelected(string val)
		{
			System.Console.WriteLine("Bemerkung selected: " + val);
			Buchung.Buchungsbemerkung = val;
		}

		public void DateSelected(DateTime d)
		{
			System.Console.WriteLine("Date selected: " + d.ToString(App.DateFormat));
			Buchung.Datum = d.ToString(App.DateFormat);
		}

		public void BeginTimeSelected(TimeSpan ts)
		{
			// Example: with Ende "10:00", a begin of 11:00 sets Ende to 11:00 as well; an empty
			// Ende stays empty, since it then compares equal.
			string value = DateUtils.TimeSpanToString(ts);
			// A begin after the end raises the end to it, so the duration never turns negative.
			TimeSpan endTime = string.IsNullOrEmpty(Buchung.Ende) ? ts : TimeSpan.Parse(Buchung.Ende);
			Buchung.Beginn = value;
			if (endTime.CompareTo(ts) < 0) Buchung.Ende = value;
		}

		public void EndTimeSelected(TimeSpan endTime)
		{
			// An end before the begin is clamped: begin 08:00 and end 07:30 store 08:00.
			TimeSpan beginTime = TimeSpan.Parse(Buchung.Beginn);
			if (endTime.CompareTo(beginTime) < 0)
			{
				endTime = beginTime;
			}

			Buchung.Ende = DateUtils.TimeSpanToString(endTime);

		}

		public void FinishedEditMitarbeiter(MitarbeiterSelection selection, int index)
		{
			ActionMaschinenDetail action;
			// Follows the same index rule as FinishedEditMaschine, and also keeps the booking's
			// employee name in step with the worker rows.
			if (index >= DetailActions.Count)
			{
				action = selection.ToAction();
				DetailActions.Add(action);

				// store employee name in meta data
				Buchung.Name = selection.Mitarbeiter.Name;

			}
			else if (selection == null)
			{
				DetailActions.RemoveAt(index);

				// When the last entry is removed, the employee name in the Buchung is cleared.
				// Otherwise it takes the name from the worker entry (one without a machine) before
				// the removed one, else from the first worker entry, and is cleared with none left.
				if (DetailActions.Count < 1)
				{
					Buchung.Name = null;

				}
				else {
					// Example: rows W1, M1, W2 with W2 at index 2 removed: Take(2) holds W1 and
					// M1, and the last worker there is W1.
					var prevAction = DetailActions.Take(index).LastOrDefault(a => string.IsNullOrEmpty(a.Maschine)) ?? DetailActions.FirstOrDefault(a => string.IsNullOrEmpty(a.Maschine));
					// store employee name in meta data
					Buchung.Name = prevAction?.Mitarbeiter;
				}

			}
			else
			{
				action = selection.ToAction();
				action.ID = DetailActions[index].ID;
				DetailActions[index] = action;

				// store employee name in meta data
				Buchung.Name = selection.Mitarbeiter.Name;
			}


		}

		public void TeilflaecheSelected(double flaeche)
		{
			// The number is turned into text by string concatenation, so it uses the current
			// culture's format.
			Buchung.Flaeche = "" + flaeche;
		}

		void VerfahrenSelected(ResourceVerfahren resourceVerfahren)
		{
            // The machine is only overwritten when the method names fixed machines; otherwise the
            // previous value stays.
            MaschinenAction.Verfahren = resourceVerfahren.Name;
            if (!string.IsNullOrEmpty(resourceVerfahren.Maschinen))
            { 
                // set machine name if fixed to only one kind
                MaschinenAction.Maschine = resourceVerfahren.Maschinen;
            }
		}

		public void VerfahrensSelected(List<IEntity> verfahrenList)
		{
			_verfahren = verfahrenList; // set seleceted items in ListPageModel
			
			if (verfahrenList.Count > 0) {
				// Only the first chosen method is stored in the machine action, with its machine.
				// The full list is kept for preselection.
				VerfahrenSelected(verfahrenList[0] as ResourceVerfahren);

			} else {
				// Clearing the method leaves MaschinenAction.Maschine as it was.
				MaschinenAction.Verfahren = null;
			}
		}

		void SchlaegeSelected(List<IEntity> schlaege)
		{
			string result = "";
			foreach (var item in schlaege)
			{
				var schlag = (ResourceSchlag)item;
				System.Console.WriteLine("Schlag selected: " + schlag.Name);

				// Example: plots with Ident 12 and Rang 1 and Ident 7 and Rang 2 build
				// "12(1);7(2);", and the trailing ";" is then removed.
				result += schlag.Ident + "(" + schlag.Rang + ");";
			} 

			_schlaege = schlaege;

			if (result.Length > 1)
			{
				result = result.Remove(result.Length - 1);
			}
			Buchung.Schlag = result;

			double sum = 0;
			// The booking size is the sum of all chosen plots' sizes; no plots give "0".
			foreach (ResourceSchlag s in _schlaege)
				sum += Convert.ToDouble(s.Groesse);
			
			Buchung.Groesse = "" + sum;
		}

		public void SelectFlaeche(string val)
		{
			Console.Out.WriteLine("Flaeche changed: " + val);
			Buchung.Flaeche = val;
		}

		public override void ReloadData()
		{
			var appMode = (Xamarin.Forms.Application.Current as App).Mode;
			// The groups are rebuilt from scratch on each call, and each row's command writes its
			// value back into the booking or calls the matching handler.
			PropertyGroups = new System.Collections.ObjectModel.ObservableCollection<ELSA.Entities.Properties.PropertyGroup>();

			///
			/// Zeitraum
			///
			PropertyGroup group = new PropertyGroup("Zeitraum");

			group.Add("Datum", Buchung.Datum, PropertyType.Date, new Command<object>((dt)=>{
				Buchung.Datum = ((DateTime)dt).ToString(ELSA.App.DateFormat);
			}));
			group.Add("Beginn", Buchung.Beginn, PropertyType.Time, new Command<object>((s) =>
			{
				BeginTimeSelected((TimeSpan)s);
			}));
			// When sl_mode is set, the end time row is left out.
			if (!sl_mode)
			{
				group.Add("Ende", Buchung.Ende, PropertyType.Time, new Command<object>((s) =>
				{
					EndTimeSelected((TimeSpan)s);
				}));

			}

			PropertyGroups.Add(group);

			///
			/// Schläge
			/// 
			group = new PropertyGroup("Schläge");
			var schlag = Buchung.Schlag;
			// Without a plot, a required button with its error text is shown; once plots are
			// chosen, a value row opens the same selection.
			if (string.IsNullOrEmpty(schlag))
			{
				var prop = new Property("", "Schläge auswählen ...", PropertyType.Button, SelectSchlaege);
				prop.IsRequired = true;
				prop.MissingValueErrorMessage = "Kein Schlag gewählt";
				group.Add(prop);
			}
			else {
				group.Add("Schläge", schlag, PropertyType.Generic, SelectSchlaege);
			}

			var flaecheProp = new Property("Teilfläche", Buchung.Flaeche, PropertyType.Number, new Command<object>((v) =>
			{
				SelectFlaeche((string)v);
			}));
			flaecheProp.DisplayFormat = "{0} %";
			flaecheProp.MinValue = 1;
			flaecheProp.MaxValue = 100;

			// The part-area row, limited to 1 through 100 percent, appears only after a plot has
			// been chosen.
			if (!string.IsNullOrEmpty(Buchung.Schlag))
				group.Add(flaecheProp);

			PropertyGroups.Add(group);

			///
			/// Mitarbeiter
			/// 
			group = new PropertyGroup("Mitarbeiter");
			for(int i = 0; i < DetailActions.Count;i++)
			{
				// The index is copied per pass, so each row's command keeps its own position
				// instead of the shared loop variable's final value.
				int index = i;
				var action = DetailActions[i];
				if (string.IsNullOrEmpty(action.Maschine))
					group.Add("Mitarbeiter", action.Mitarbeiter, PropertyType.Generic, new Command( () => { EditMitarbeiter(index); }));
			}
			// The button passes the list length, which EditMitarbeiter treats as adding a new
			// entry.
			group.Add("", "Durchführende(n) hinzufügen ...", PropertyType.Button, new Command(() => { EditMitarbeiter(DetailActions.Count); }));

			PropertyGroups.Add(group);


			///
			/// Verfahren
			/// 
			group = new PropertyGroup("Verfahren");

			var verfahren = MaschinenAction.Verfahren;
			if (string.IsNullOrEmpty(verfahren))
			{
				group.Add("", "Verfahren auswählen ...", PropertyType.Button, AddVerfahren);	
			}
			else
			{

				group.Add("Verfahren", verfahren, PropertyType.Generic, AddVerfahren);
				if (!string.IsNullOrEmpty(MaschinenAction.Maschine))
				{
					// The fixed machine of the method is shown with a null command, so nothing is
					// edited from it.
					group.Add("Maschine", MaschinenAction.Maschine, PropertyType.Generic, null);

				}
			}

			PropertyGroups.Add(group);


			///
			/// Maschinen
			/// 
			group = new PropertyGroup("Weitere Maschinen");
			for(int i = 0; i < DetailActions.Count;i++)
			{
				int index = i;
				var action = DetailActions[i];
				// Only entries with a machine name are listed here; worker rows appear in the
				// Mitarbeiter group instead.
				if (!string.IsNullOrEmpty(action.Maschine))
					group.Add("Maschine", action.Maschine, PropertyType.Generic, new Command( () => { EditMaschine(index); }));
			}
			group.Add("", "Maschine hinzufügen ...", PropertyType.Button, new Command(() => { EditMaschine(DetailActions.Count); }));

			PropertyGroups.Add(group);

			///
			/// Bemerkung
			/// 
			group = new PropertyGroup("Bemerkungen");
			group.Add("Bemerkung", Buchung.Buchungsbemerkung, PropertyType.Text, new Command<object>((v)=>{
				BemerkungSelected((string)v);
			}));

			PropertyGroups.Add(group);

		}

	}
}
