using System;
using System.Collections.Generic;
using System.Linq;
using ELSA.Entities;
using ELSA.Services;
using Xamarin.Forms;
using ELSA.Entities.Properties;
using Acr.UserDialogs;
using SQLite.Net;
using ELSA.Utils;

namespace ELSA.PageModels
{
	/// <summary>
	/// Page model for an irrigation booking: an ActionBuchung holds date, times, fields, staff and
	/// remarks, and a linked ActionBeregnung holds water amount and method.
	/// </summary>
	public class BeregnungActionPageModel : ActionPageModel
	{
		string _message;

		ActionBeregnung Action { get; set; }

		public BeregnungActionPageModel(IDatabaseService dataService) : base(dataService)
		{
			
		}

		public override void Init(object data)
		{
            // Without incoming data, an unfinished draft with status "TMP" for this activity is
            // resumed in place of a blank booking.
            if (data == null)
            {
                //look if we have a "preparation" record
                var bookings = (_dataService.GetConnection()).Table<ActionBuchung>().Where(v => v.Status.Equals("TMP") && v.Taetigkeit == ActionBeregnung.DBKEY);

                ActionBuchung booking = null;
                if (bookings.Count() >= 0)
                {
                    // Only the first matching draft is used; any further "TMP" drafts stay
                    // untouched.
                    foreach (var buchung in bookings)
                    {
                        booking = buchung;
                        break;
                    }
                }
                if (booking != null)
                {
                    _InitWithBuchung(booking);
                }
                else
                {
                    base.Init(data);
                }
            }
            else
                base.Init(data);
            // A new booking is created here when neither a draft nor the base initialisation
            // supplied one.
            if (Buchung == null)
            {
                Buchung = new ActionBuchung(ActionBeregnung.DBKEY);
            }
            else
            {

                // The irrigation details are looked up by the booking's ID; only the first match
                // is taken.
                var actions = (_dataService.GetConnection()).Table<ActionBeregnung>().Where(v => v.BuchungId.Equals(Buchung.BuchungID));

                if (actions.Count() > 0)
                {
                    Action = actions.First();
                }
            }
            // An empty ActionBeregnung stands in when no stored details exist, so later code can
            // read and set Action without null checks.
            if (Action == null)
            {
                //Create dummy
                Action = new ActionBeregnung();
            }
                
			// Rebuilds the property groups from the now fully initialised booking and action.
			ReloadData();
		}

		public override void ResetBuchungToDefault()
		{
			base.ResetBuchungToDefault();

			// The stored irrigation record is deleted by its ID and replaced by an empty one, so a
			// reset starts without old water amount or method.
			_dataService.DeleteItem<ActionBeregnung>(Action.ID);
			Action = new ActionBeregnung();
		}

		public override void Done()
		{
			//Remove the prepare status after user tapped the [done] button
			if (Buchung.Status == "TMP"){
				// Only a draft is promoted to "NEU"; other statuses are saved unchanged.
				Buchung.Status = "NEU";
			}

			SaveItem();
			PopPageModel();
		}

		public override void SaveItem()
		{
			try
			{
				// Duration is recomputed before saving so it matches the current begin and end
				// times.
				Buchung.UpdateDauer();
				_dataService.SaveItem<ActionBuchung>(Buchung);

				// The booking is saved first so its BuchungID can be copied onto the action,
				// keeping both records linked by ID and field text.
				Action.Buchung = Buchung;
				Action.BuchungId = Buchung.BuchungID;
				Action.Schlag = Buchung.Schlag;
				_dataService.SaveItem<ActionBeregnung>(Action);
			}
			catch (SQLiteException err)
			{
				// Only SQLite errors are caught here; the full exception text becomes the alert
				// message.
				Console.WriteLine("Message: " + err);
				_message = err.ToString();
				DisplayError.Execute(_message);
			}
		}

		Command DisplayError
		{
			get { return new Command(() => {

					var config = new AlertConfig();
					config.Message = _message;
					config.Title = "Es ist ein Fehler beim Speichern des Datensatzes in der Datenbank aufgetreten:";
				UserDialogs.Instance.Alert(config);

				}); }
		}

		Command SelectArt
		{
			get
			{
				return new Command(() =>
				{
					var options = Action.ArtOptions;

					var data = new System.Collections.Hashtable();
					data.Add(Constants.TitleKey, "Art wählen");
					data.Add(Constants.ValuesKey, options);

					//Insert the callback that will return our selected value on [done]
					data.Add(Constants.CallbackKey, new Command<string>((v) =>
					{
						// The chosen option string is stored as is and only shows in the list on
						// the next ReloadData.
						Action.Beregnungsart = v;
					}));

					//And finally fire the command on the view
					ShowOptionsInUserInterface.Execute(data);
				});
			}
		}

		public Command SelectMitarbeiter
		{
			get
			{
				return new Command(() =>
				{
					//In Ackerbau all users are alowed to select only a single person...
					bool weinMode = (Application.Current as App).Mode == App.AppMode.Wein;

					//Create the pagemodel and push it
					var model = new MitarbeiterListPageModel(_dataService);
					model.AllowsMultiSelection = weinMode;

					//And create the callback
					model.MitarbeitersSelected = new Command<List<IEntity>>((mitarbeiter) =>
					{
						MitarbeitersSelected(mitarbeiter);
						// Single selection outside vineyard mode closes the list right after a
						// person is picked; an empty pick leaves it open.
						if (!weinMode)
						{
							if (mitarbeiter != null && mitarbeiter.Count > 0)
							{
								PopPageModel();
							};
						}
					});
					model.SetSelectedItems(_mitarbeiter);
					PushPageModel<MitarbeiterListPageModel>(model);
				});
			}
		}

		Command SelectSchlaege
		{
			get
			{
				return new Command(() =>
				{
					//Create the pagemodel and push it
					var model = new SchlagListPageModel(_dataService);

					//And create the callback
					model.SchlaegeSelected = new Command<List<IEntity>>((schlaege) =>
					{
						SchlaegeSelected(schlaege);
					});

					//Setup different filter types
					if ((Application.Current as App).Mode != App.AppMode.Wein)
					{
						// Field list is limited to the type matching the app mode: vineyard fields
						// in Wein mode, arable fields otherwise.
						model.TypeFilter = SchlagListPageModel.SchlagType.Acker;
					}
					else
					{
						model.TypeFilter = SchlagListPageModel.SchlagType.Wein;
					}


					model.AllowsMultiSelection = true;
					model.SetSelectedItems(_schlaege);

					PushPageModel<SchlagListPageModel>(model);
				});
			}
		}



		/// <summary>
		/// Callback method that gets notified (eg from userinterface if user selected a time
		/// </summary>
		/// <param name="ts">The begin time</param>
		public void BeginTimeSelected(TimeSpan ts)
		{
			string value = DateUtils.TimeSpanToString(ts);
			// A begin after the end raises the end to it, so the duration never turns negative.
			var endTime = string.IsNullOrEmpty(Buchung.Ende) ? ts : TimeSpan.Parse(Buchung.Ende);

			Buchung.Beginn = value;
			if (endTime.CompareTo(ts) < 0) Buchung.Ende = value;
		}

		public void EndTimeSelected(TimeSpan endTime)
		{
			TimeSpan beginTime = TimeSpan.Parse(Buchung.Beginn);

			// An end earlier than the begin is clamped to the begin, so the duration never turns
			// negative.
			if (endTime.CompareTo(beginTime) < 0)
			{
				endTime = beginTime;
			}

			Buchung.Ende = DateUtils.TimeSpanToString(endTime);
		}



		public void BemerkungSelected(string val)
		{
			Console.WriteLine("Bemerkung selected: " + val);
			Buchung.Buchungsbemerkung = val;
		}

		public void DateSelected(DateTime d)
		{
			Console.WriteLine("Date selected: " + d.ToString(App.DateFormat));
			Buchung.Datum = d.ToString(App.DateFormat);

		}

		//Callback for mitarbeiter, handles setting the values from user-interface
		public void MitarbeitersSelected(List<IEntity> mitarbeiterList)
		{
			_mitarbeiter = mitarbeiterList;

			UpdateMitarbeiterText();
		}
		//Method for the single user selection
		public void MitarbeiterSelected(ResourceMitarbeiter m)
		{
			_mitarbeiter = new List<IEntity>();
			if (m != null)
			{
				_mitarbeiter.Add(m);
			}

			UpdateMitarbeiterText();
		}

		/// <summary>
		/// Method that takes in the actual value of property
		/// Callback from userinterface...
		/// </summary>
		/// <param name="flaeche">.</param>
		public void TeilflaecheSelected(Double flaeche)
		{
			// Stored as text, as in "50" for a double of 50.
			Buchung.Flaeche = flaeche + "";
		}

		/// <summary>
		/// Callback method for selecting the schlaege
		/// </summary>
		/// <param name="schlaege">The result of the selection.</param>
		void SchlaegeSelected(List<IEntity> schlaege)
		{
			_schlaege = schlaege;
			UpdateSchlagText();
		}


		public void SelectFlaeche(string val)
		{
			Console.Out.WriteLine("Flaeche changed: " + val);
			Buchung.Flaeche = val;
		}


		/// <summary>
		/// Callback from userinterface, sets the water amount
		/// </summary>
		/// <param name="val">Value.</param>
		public void WasserSelected(string val)
		{
			Action.Menge = val;
		}




		public override void ReloadData()
		{

			var curApp = Application.Current as App;
			var appMode = curApp.Mode;

			PropertyGroups = new System.Collections.ObjectModel.ObservableCollection<PropertyGroup>();


			//Now we create the view-groups, all parameters have to be valid already



			//Ers the block where we put the booking-units...
			var zeitraumGroup = new PropertyGroup("Zeitraum");
			//								 name		   details		 type									  callback
			zeitraumGroup.Add("Datum", Buchung.Datum, PropertyType.Date, new Command<object>(dt =>
			{
				Buchung.Datum = ((DateTime)dt).ToString(ELSA.App.DateFormat);
			}));

			zeitraumGroup.Add("Beginn", Buchung.Beginn, PropertyType.Time, new Command<object>(s =>
			{
				BeginTimeSelected((TimeSpan)s);
			}));
			// The end time row is hidden when sl_mode is set.
			if (!sl_mode)
			{
				zeitraumGroup.Add("Ende", Buchung.Ende, PropertyType.Time, new Command<object>(s =>
			  {
				  EndTimeSelected((TimeSpan)s);
			  }));
			}

			PropertyGroups.Add(zeitraumGroup);
			//Schlaege, Teilschlaege
			var schlagGroup = new PropertyGroup("Schläge");

			var schlaege = Buchung.Schlag;
			// Without chosen fields a required button row is shown, whose missing-value message
			// flags the gap.
			if (string.IsNullOrEmpty(schlaege))
			{
				//We need to create an item to take in the schlaege
				var selectSchlaegeProperty = new Property("", "Schläge auswählen ...", PropertyType.Button, SelectSchlaege);
				selectSchlaegeProperty.IsRequired = true;
				selectSchlaegeProperty.MissingValueErrorMessage = "Kein Schlag gewählt";
				schlagGroup.Add(selectSchlaegeProperty);
			}
			else
			{
				schlagGroup.Add("Schläge", schlaege, PropertyType.Generic, SelectSchlaege);
			}
			var flaeche = new Property("Teilfläche", Buchung.Flaeche, PropertyType.Number, new Command<object>(v =>
			{
				SelectFlaeche((string)v);
			}));
			flaeche.DisplayFormat = "{0} %";
			// Partial area is a percentage from 1 to 100 and only shown once at least one field is
			// chosen.
			flaeche.MinValue = 1;
			flaeche.MaxValue = 100;
			//Only show Teilfläche if we really selected a Schlag
			if (!string.IsNullOrEmpty(Buchung.Schlag))
			{
				schlagGroup.Add(flaeche);
			}
			PropertyGroups.Add(schlagGroup);


			//MitarbeiterSection
			var mitarbeiterGroup = new PropertyGroup("Mitarbeiter");
			// The staff button only appears while no names are stored; otherwise each selected
			// person gets its own row.
			if (string.IsNullOrEmpty(Buchung.Name))
			{
				mitarbeiterGroup.Add("", "Mitarbeiter auswählen ...", PropertyType.Button, SelectMitarbeiter);
			}
			else
			{
				foreach (ResourceMitarbeiter mitarbeiter in _mitarbeiter)
				{
					mitarbeiterGroup.Add("Mitarbeiter", mitarbeiter.Name, PropertyType.Generic, SelectMitarbeiter);
				}
			}
			PropertyGroups.Add(mitarbeiterGroup);

			//Eigentliche Beregnung
			var beregnungGroup = new PropertyGroup(curApp.StringManager.Value("Beregnung", appMode));
			var m = new Property("Wassermenge (mm)", (Action.Menge ?? ""), PropertyType.Decimal, new Command<object>(v =>
			{
				WasserSelected((string)v);
			}));
			// Water amount in mm is limited to 0 through 99999 and shown with up to three
			// decimals, as 1234.5 becoming "1,234.5".
			m.MinValue = 0;
			m.MaxValue = 99999;
			m.DisplayFormat = "{0:###,##0.###}";

			beregnungGroup.Add(m);

			// The irrigation method is asked only in vineyard mode.
			if (appMode == App.AppMode.Wein)
			{
				beregnungGroup.Add("Bewässerungsart", Action.Beregnungsart, PropertyType.Options, SelectArt);
			}

			PropertyGroups.Add(beregnungGroup);

			//And finally create the comment section
			var bemerkungenGroup = new PropertyGroup("Bemerkungen");
			bemerkungenGroup.Add("Bemerkung", Buchung.Buchungsbemerkung, PropertyType.Text, new Command<object>(v =>
			{
				BemerkungSelected((string)v);
			}));
			PropertyGroups.Add(bemerkungenGroup);
		}

		void UpdateMitarbeiterText()
		{
			var concat = "";
			foreach (ResourceMitarbeiter item in _mitarbeiter)
			{
				concat = concat + item.Name + ";";
			}

			//Remove the last semicolon
			if (concat.Length > 1)
			{
				concat = concat.Remove((concat.Length - 1));
			}

			Buchung.Name = concat;
		}

		void UpdateSchlagText()
		{
			var concat = "";
			foreach (ResourceSchlag item in _schlaege)
			{
				// Each field is written as Ident(Rang), joined by semicolons, as "12(1);14(2)".
				concat = concat + item.Ident + "(" + item.Rang + ")" + ";";
			}

			//Remove the last semicolon
			if (concat.Length > 1)
			{
				concat = concat.Remove((concat.Length - 1));
			}

			Buchung.Schlag = concat;

			//Now we have to sum the sizes of the schlaege...
			var sum = 0.0;
			foreach (ResourceSchlag item in _schlaege)
			{
				try
				{
					// Sizes that fail to parse are skipped, so the sum covers only readable
					// values; with sizes "2.5" and "1" it is 3.5.
					sum += Convert.ToDouble(item.Groesse);
				}
				catch (FormatException)
				{
					Console.WriteLine("Format expection for schlag size");
				}
			}


			Buchung.Groesse = sum + "";
		}
	}
}
