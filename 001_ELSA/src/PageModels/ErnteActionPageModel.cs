/*
 * Drives an edit page for an Ernte booking by pairing an ActionBuchung with an ActionErnte row,
 * showing both as PropertyGroups and writing both back to the database. Init resumes a booking of
 * this activity saved as TMP, or lets the base class create one. It then loads the linked
 * ActionErnte and its quality entries and calls ReloadData. Selection commands push list page
 * models whose callbacks update the shared _schlaege, _mitarbeiter and _qualitaeten lists and the
 * booking's text fields. Done turns a TMP booking into NEU, then SaveItem stores the booking
 * before the ActionErnte.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.Entities.Properties;
using ELSA.Services;
using ELSA.Utils;
using ELSA.Views;
using SQLite.Net;
using Xamarin.Forms;
using XLabs.Platform.Services;
using Acr.UserDialogs;

namespace ELSA.PageModels
{
    /// <summary>
    /// Buchung, _schlaege, _mitarbeiter and sl_mode are not declared in this class; they come from
    /// ActionPageModel.
    /// </summary>
    public class ErnteActionPageModel : ActionPageModel
    {
        /// <summary>
        /// Holds the text of the last SQLiteException caught in SaveItem; DisplayError reads it
        /// when the command runs, so it must be set before Execute.
        /// </summary>
        string _message;

        /// <summary>
        /// The ActionErnte row linked to Buchung through BuchungId; after Init it is never null.
        /// </summary>
        ActionErnte Ernte { get; set; }

        /// <summary>
        /// Qualities chosen so far. They are the preselection for the quality list, and the first
        /// entry's Kuerzel becomes Ernte.Qualität.
        /// </summary>
        protected List<IEntity> _qualitaeten;

        /// <summary>
        /// The Abgabe switch built by the last ReloadData. SaveItem and the next ReloadData copy
        /// its BoolValue into Ernte.Abgabe as J or N. It is null outside wine mode and after a
        /// reset.
        /// </summary>
        Property _abgabeConditionProperty{ get; set; }

        /// <summary>
        /// First non-empty Kultur among the chosen plots, or null when none has one.
        /// </summary>
        private string _kultur;

        public ErnteActionPageModel(IDatabaseService dataService) : base(dataService)
        {
			_qualitaeten = new List<IEntity> ();
        }

        public override void Init(object data)
        {
            // Without data, a booking of this activity still marked TMP is resumed instead of
            // starting a new one.
            if (data == null)
            {
                // check if we have an unfinished buchung of this type saved as TMP
                var tmpBuchungen = _dataService.GetConnection().Table<ActionBuchung>().Where(v => v.Status.Equals("TMP") && v.Taetigkeit == ActionErnte.DBKEY);
                ActionBuchung buchung = null;
                // Only the first TMP match is taken; with no match, buchung stays null and the
                // base class runs.
                if (tmpBuchungen.Count() >= 0) { foreach (ActionBuchung b in tmpBuchungen) { buchung = b; break;} };
                if (buchung != null) {
                    _InitWithBuchung (buchung);
                } else {
                    base.Init(data); // here Buchung will be created
                }
            }
            else
            {
                base.Init(data); // here Buchung will be created
            }
            // If neither path produced a Buchung, a fresh one for this activity is made. Otherwise
            // the first ActionErnte stored under its BuchungID is loaded.
            if( Buchung == null) Buchung = new ActionBuchung(ActionErnte.DBKEY);
            else
            {
                var e = _dataService.GetConnection().Table<ActionErnte>().Where(v => v.BuchungId.Equals(Buchung.BuchungID));
                if (e.Count() > 0)
                {
                    Ernte = e.First();
                }
            }

            // New bookings, and bookings without a stored ActionErnte, get an empty one, so the
            // later code can read Ernte without null checks.
            if( Ernte == null)
            {
                Ernte = new ActionErnte();
            }
			// Rebuilds the quality preselection by adding every ResourceQualitaet whose Kuerzel
			// equals the stored Qualität.
			var qualitaetKuerzel = Ernte.Qualität;
			foreach (var qualitaet in _dataService.GetConnection().Table<ResourceQualitaet>().Where(v => v.Kuerzel.Equals(qualitaetKuerzel)))
			{
				_qualitaeten.Add (qualitaet);
			}

            ReloadData(); // call reloadData again after Ernte was created.
        }

        /// <summary>
        /// TMP marks a draft, and switching it to NEU keeps Init from resuming it later. The page
        /// is popped after saving even when SaveItem showed an error, because that error is caught
        /// there.
        /// </summary>
        public override void Done(){
            if( Buchung.Status == "TMP")
            {
                Buchung.Status = "NEU";
            }
            SaveItem();
            PopPageModel();
        }

        public override void SaveItem ()
        {
            try
            {
				// UpdateDauer runs before the save, so whatever it changes on Buchung is stored
				// with it.
				Buchung.UpdateDauer ();
                _dataService.SaveItem<ActionBuchung>(Buchung);

                // The ActionErnte is linked through the BuchungID after the booking is saved and
                // copies the booking's Schlag text.
                Ernte.BuchungId = Buchung.BuchungID;
				Ernte.Schlag = Buchung.Schlag;

                // Copies the switch state as J or N; without a switch, the Abgabe value already on
                // Ernte is saved unchanged.
                if( this._abgabeConditionProperty != null)
                {
                    Ernte.Abgabe = this._abgabeConditionProperty.BoolValue ? "J" : "N";
                }
                _dataService.SaveItem<ActionErnte>(Ernte);
            }
            catch (SQLiteException e)
            {
                // Only SQLiteException is caught here; its text is logged, kept in _message and
                // shown in an alert through DisplayError.
                System.Console.WriteLine ("Message: " + e);
                _message = e.ToString ();
                DisplayError.Execute (_message);
            }
        }

        /// <summary>
        /// Clears the quality selection and deletes the stored ActionErnte by its ID before
        /// replacing it with an empty one.
        /// </summary>
        public override void ResetBuchungToDefault()
        {
            base.ResetBuchungToDefault ();
            _qualitaeten = new List<IEntity> ();
            _dataService.DeleteItem<ActionErnte>(Ernte.ID);
            Ernte = new ActionErnte();
            // The switch is built again from the new Ernte, so it starts from "N".
            _abgabeConditionProperty = null;
        }


        /// <summary>
        /// A new command is built on each access; its alert shows whatever _message holds when the
        /// command runs.
        /// </summary>
        Command DisplayError {
            get {
                return new Command(() => {
                    AlertConfig alconf = new AlertConfig();
                    alconf.Message = _message;
                    alconf.Title = "Es ist ein Fehler beim Speichern des Datensatzes in der Datenbank aufgetreten:";
                    UserDialogs.Instance.Alert(alconf);
                });
            }
        }

        public Command SelectMitarbeiter {
            get {
                return new Command(() => { 
                    // In wine mode the worker list allows several picks and stays open; in other
                    // modes one non-empty pick closes it.
                    bool weinMode = (Xamarin.Forms.Application.Current as App).Mode == App.AppMode.Wein;
                    
					var p = new MitarbeiterListPageModel (_dataService);

                    p.AllowsMultiSelection = weinMode;

                    p.MitarbeitersSelected = new Command<List<IEntity>>((List<IEntity> mitarbeiter) => {
						MitarbeiterSelected (mitarbeiter);
                        if( !weinMode && mitarbeiter != null && mitarbeiter.Count > 0 )
                        {
                            PopPageModel();
                        }
                    });
					// The booking's current workers are preselected, so the list opens with the
					// current state.
					p.SetSelectedItems (_mitarbeiter);
                    this.PushPageModel<MitarbeiterListPageModel> (p);
                });
            }
        }

        Command SelectSchlaege
        {
            get {
            
                // mode is read when the property is accessed and decides the status filter, while
                // the type filter reads the app mode again when the command runs.
                App.AppMode mode = (Xamarin.Forms.Application.Current as App).Mode;
                return new Command(() => {
                    var p = new SchlagListPageModel(_dataService);
                    p.SchlaegeSelected = new Command<List<IEntity>>((List<IEntity> schlaege) => {
						SchlaegeSelected (schlaege);
                    });

                    // Wine mode lists Wein plots and every other mode lists Acker plots. The
                    // status filter is on only in Oeko mode, and several plots can be chosen.
                    if ((Xamarin.Forms.Application.Current as App).Mode != App.AppMode.Wein)
                    {
                        p.TypeFilter = SchlagListPageModel.SchlagType.Acker;
                    }else{
                        p.TypeFilter = SchlagListPageModel.SchlagType.Wein;
                    }
                    p.EnableFilter = true;
                    p.EnableStatusFilter = mode == App.AppMode.Oeko;
                    p.AllowsMultiSelection = true;
                    p.SetSelectedItems(_schlaege);
                    this.PushPageModel<SchlagListPageModel> (p);
                });
            }
        }

        public void BemerkungSelected(string val){
            System.Console.WriteLine ("Bemerkung selected: " + val);
            Buchung.Buchungsbemerkung = val;
        }

        /// <summary>
        /// Stores the date as text in App.DateFormat, the same format the Datum command in
        /// ReloadData writes.
        /// </summary>
        public void DateSelected( DateTime d){
            System.Console.WriteLine ("Date selected: " + d.ToString(App.DateFormat));
            Buchung.Datum = d.ToString(App.DateFormat);
        }


        public void MitarbeiterSelected( List<IEntity> mitarbeiterList)
        {
            _mitarbeiter = mitarbeiterList;
            UpdateMitarbeiterText ();
        }

        /// <summary>
        /// Stores the area in its default string form for the current culture, so 50.5 becomes
        /// "50.5" with a point separator.
        /// </summary>
        public void TeilflaecheSelected( double flaeche)
        {
            Buchung.Flaeche = flaeche + "";
        }

        /// <summary>
        /// The order matters: _kultur and both text fields are derived from the new _schlaege.
        /// </summary>
        void SchlaegeSelected( List<IEntity> schlaege)
        {
            _schlaege = schlaege;
            UpdateKultur();
			UpdateSchlagText ();
        }

        /// <summary>
        /// Example: plots whose Kultur values are "", "A" and "B" give _kultur "A"; with no plots
        /// or only empty values it stays null.
        /// </summary>
        void UpdateKultur()
        {
            _kultur = null;
            foreach (ResourceSchlag schlag in _schlaege) {
                if (!string.IsNullOrEmpty(schlag.Kultur)) {
                    _kultur = schlag.Kultur;
                    break;
                }
            }
        }

        public void SelectFlaeche(string val){
            System.Console.Out.WriteLine("Flaeche changed: " + val);
            Buchung.Flaeche = val;
        }


        /// <summary>
        /// Joins worker names with semicolons, so A and B give "A;B". With no workers, Buchung.Name
        /// is empty, and ReloadData then shows the choose button.
        /// </summary>
        void UpdateMitarbeiterText()
        {
            string text = "";
            foreach( ResourceMitarbeiter mitarbeiter in _mitarbeiter){
                text += (mitarbeiter.Name + ";");
            }
            if( text.Length > 1){
                // remove last ";"
                text = text.Remove( text.Length - 1);
            }
            Buchung.Name = text;
        }


        /// <summary>
        /// Each plot is written as Ident(Rang), so two plots give text like "12(1);14(2)".
        /// </summary>
        void UpdateSchlagText()
        {
            string text = "";
            foreach( ResourceSchlag schlag in _schlaege){
                text += (schlag.Ident + "(" + schlag.Rang + ");");
            }
            if( text.Length > 1){
                // remove last ";"
                text = text.Remove( text.Length - 1);
            }
            Buchung.Schlag = text;

            // Sizes are summed as doubles, and a size that throws FormatException is logged and
            // skipped, so 1.5, x and 2 give 3.5.
            double totalArea = 0;
            foreach( ResourceSchlag schlag in _schlaege){
                try {
                    totalArea += Convert.ToDouble(schlag.Groesse);
                }catch( FormatException ex)
                {
                    System.Console.WriteLine("Format expection for schlag size");
                }
            }
            Buchung.Groesse = totalArea + "";
        }

        /// <summary>
        /// Rebuilds PropertyGroups from scratch on every call, in the order Zeitraum, Schläge,
        /// Mitarbeiter, Produkt (wine mode only) and Bemerkungen. Each property's command writes
        /// back into Buchung or Ernte.
        /// </summary>
        public override void ReloadData ()
        {
        
			var app = Xamarin.Forms.Application.Current as App;

            this.PropertyGroups = new ObservableCollection<PropertyGroup>();
        
            PropertyGroup g;
            Property p;

            // TIME GROUP
            g = new PropertyGroup ("Zeitraum");
            g.Add ("Datum", Buchung.Datum, PropertyType.Date, new Command (dt => { 
                Buchung.Datum = ((DateTime)dt).ToString(App.DateFormat);
            }));
			g.Add ("Beginn", Buchung.Beginn, PropertyType.Time, new Command ( s => {
                BeginTimeSelected((TimeSpan)s);
			}));
			// In sl_mode the Ende row is left out, so only Beginn can be set.
			if (!sl_mode)
			{
				g.Add("Ende", Buchung.Ende, PropertyType.Time, new Command(s =>
				{
					EndTimeSelected((TimeSpan)s);
				}));
				
			}

            this.PropertyGroups.Add( g);


            // FLAECHEN GROUP
            g = new PropertyGroup ("Schläge");
            var schlagIdVal = Buchung.Schlag;
			// With no plot chosen, a button is shown instead, marked required with the message
			// Kein Schlag gewählt.
			if (string.IsNullOrEmpty(schlagIdVal))
			{
                p = new Property("", "Schläge auswählen ...", PropertyType.Button, SelectSchlaege);
                p.IsRequired = true;
                p.MissingValueErrorMessage = "Kein Schlag gewählt";
                g.Add(p);
			}
			else
			{
                g.Add("Schläge", schlagIdVal, PropertyType.Generic, SelectSchlaege);
			}
            // Teilfläche, Kultur and Menge appear only once a plot is chosen. Teilfläche is
            // limited to 1 to 100 and shown as a percentage.
            if (!string.IsNullOrEmpty(Buchung.Schlag))
            {
                p = new Property ("Teilfläche", Buchung.Flaeche, PropertyType.Number, new Command ((v) => { SelectFlaeche((string)v);}) );
                p.DisplayFormat = "{0} %";
                p.MinValue = 1;
                p.MaxValue = 100;
                g.Add(p);
                // The crop shown is the first one among the chosen plots, as SchlaegeSelected takes it.
                UpdateKultur();
				g.Add ("Kultur", _kultur, PropertyType.Generic, null);
                // Example: Einheit kg with PROHA J gives "{0:###,##0.##} kg pro ha", which shows
                // 1234.5 as 1,234.5 kg pro ha in an English culture.
                var format = "{0:###,##0.##} " + Ernte.Einheit;
                format = format + (Ernte.PROHA == "J" ? " pro ha" : "");
				p = new Property ("Menge", Ernte.Menge, PropertyType.FormattedGenericDecimal, SelectMenge);
				p.DisplayFormat = format;
				g.Add (p);
            }

            PropertyGroups.Add (g);

            // MITARBEITER GROUP
            g = new PropertyGroup ("Mitarbeiter");
            // An empty Buchung.Name shows the choose button; otherwise each entry of _mitarbeiter
            // gets its own row, and each row reopens the list.
            if (string.IsNullOrEmpty (Buchung.Name)) {
                g.Add ("", "Mitarbeiter auswählen ...", PropertyType.Button, SelectMitarbeiter);
            } else {
				foreach (ResourceMitarbeiter mitarbeiter in _mitarbeiter) {
					g.Add ("Mitarbeiter", mitarbeiter.Name, PropertyType.Generic, SelectMitarbeiter);
				}
            }
            PropertyGroups.Add (g);

            if (app.Mode == App.AppMode.Wein)
            {
                g = new PropertyGroup("Produkt");
                // Ernte.Produkt is looked up in ProduktOptions for display; an unset product shows
                // auswählen.
                var produktVal = !string.IsNullOrEmpty(Ernte.Produkt) ? Ernte.ProduktOptions [Ernte.Produkt] as string : "auswählen";
                g.Add("Produkt", produktVal, PropertyType.Options, SelectProdukt);

                // A missing Mostgewicht or Säure is shown as 0, and both accept 0 to 9999. Their
                // commands store the entered text as it comes.
                Property mostgewicht = new Property("Mostgewicht", Ernte.Mostgewicht ?? "0", PropertyType.Decimal, new Command(v => { Ernte.Mostgewicht = (v as string); }));
                mostgewicht.MinValue = 0;
                mostgewicht.MaxValue = 9999;
                mostgewicht.DisplayFormat = "{0:###,##0.#} °Oe";
                g.Add(mostgewicht);

                Property saeure = new Property("Säure", Ernte.Saeure ?? "0", PropertyType.Decimal, new Command(v => { Ernte.Saeure = (v as string); }));
                saeure.MinValue = 0;
                saeure.MaxValue = 9999;
                saeure.DisplayFormat = "{0:###,##0.#} g/l";
                g.Add(saeure);

				g.Add("Qualitätsstufe", Ernte.Qualität ?? "auswählen", PropertyType.FormattedGeneric, SelectQualitaet);

                // Before the switch is rebuilt, its old state is copied into Ernte.Abgabe, so the
                // new switch starts from it.
                if( this._abgabeConditionProperty != null)
                {
                    Ernte.Abgabe = this._abgabeConditionProperty.BoolValue ? "J" : "N";
                }
                this._abgabeConditionProperty = new Property("Abgabe an WG/EZG", Ernte.Abgabe, PropertyType.Condition, new Command<bool> (v => {Ernte.Abgabe = v ? "J" : "N"; }));
                g.Add(this._abgabeConditionProperty);
                this.PropertyGroups.Add(g);
            }


			g = new PropertyGroup ("Bemerkungen");
			g.Add ("Bemerkung", Buchung.Buchungsbemerkung, PropertyType.Text, new Command (v => { 
                BemerkungSelected((string)v);
			}));

			this.PropertyGroups.Add (g);
        
        }


        /// <summary>
        /// When a Menge exists, the quantity page is preloaded with Menge, Einheit and PROHA. Its
        /// result overwrites all three and rebuilds the groups, so the Menge format follows the new
        /// unit.
        /// </summary>
        public Command SelectMenge
        {
            get {
                return new Command(() => { 
                    var p = new ErnteMengeSelectionPageModel(_dataService);;
                    p.SelectionFinished = new Command<ErnteMengeSelection>((ErnteMengeSelection selection) => {
                        Ernte.Einheit = selection.Einheit;
                        Ernte.Menge = selection.Menge;
                        Ernte.PROHA = selection.PerHa;
                        ReloadData();
                    });

                    if( !string.IsNullOrEmpty(Ernte.Menge))
                    {
                        p.Selection = new ErnteMengeSelection(Ernte.Menge, Ernte.Einheit, Ernte.PROHA);
                    }
                    
                    this.PushPageModel<ErnteMengeSelectionPageModel> (p);

                });
            }
        }

        Command SelectProdukt
        {
            get {
                return new Command(() => {
                    // Passes title, ProduktOptions and a callback in one Hashtable to
                    // ShowOptionsInUserInterface; the chosen string is stored in Ernte.Produkt.
                    IDictionary values = Ernte.ProduktOptions;
                    IDictionary parameter = new Hashtable();
                    parameter.Add(Constants.TitleKey, "Produkt wählen");
                    parameter.Add(Constants.ValuesKey, values);
					parameter.Add (Constants.CallbackKey, new Command<string> ((string v) => { 
						Ernte.Produkt = v;
					}));
                    ShowOptionsInUserInterface.Execute(parameter);
                });
            }
        }

        Command SelectQualitaet
        {
            get {
                return new Command(() => {
					// The current _qualitaeten are preselected, and a non-empty choice closes the
					// list.
					var p = new QualitaetListPageModel(null);;
					p.QualitaetenSelected = new Command<List<IEntity>>((List<IEntity> qualitaet) => {
						QualitaetenSelected (qualitaet);
						if( qualitaet.Count > 0){
							PopPageModel ();
						}
					});
					p.SetSelectedItems (_qualitaeten);
					this.PushPageModel<QualitaetListPageModel> (p);
                });
            }
        }

        void QualitaetSelected( ResourceQualitaet qualitaet)
        {
            Ernte.Qualität = qualitaet.Name;
        }

		/// <summary>
		/// Only the first selected quality counts: its Kuerzel goes into Ernte.Qualität, and an
		/// empty list sets it to null.
		/// </summary>
		void QualitaetenSelected( List<IEntity> qualitaetenList)
		{
			_qualitaeten = qualitaetenList;
			if (qualitaetenList.Count > 0) {
				Ernte.Qualität = (qualitaetenList [0] as ResourceQualitaet).Kuerzel;
			} else {
				Ernte.Qualität = null;
			}
		}


        /// <summary>
        /// Example: with Ende 10:00, choosing 11:00 sets both to 11:00, while 09:00 leaves Ende
        /// alone. With no Ende yet, Ende stays empty.
        /// </summary>
        public void BeginTimeSelected(TimeSpan ts)
        {
            string time = DateUtils.TimeSpanToString(ts);
            // A begin after the end raises the end to it, so the duration never turns negative.
            TimeSpan endts = string.IsNullOrEmpty(Buchung.Ende) ? ts : TimeSpan.Parse(Buchung.Ende);
            Buchung.Beginn = time;
            if (endts.CompareTo(ts) < 0) Buchung.Ende = time;
        }


        public void EndTimeSelected( TimeSpan endTime)
        {
            // Beginn must already hold a parseable time. An end before it is raised to it, so
            // Beginn 08:00 with an end of 07:30 stores 08:00.
            TimeSpan selectedStartTime = TimeSpan.Parse(Buchung.Beginn);
            
            if (endTime.CompareTo(selectedStartTime) < 0)
            {
                endTime = selectedStartTime;
            }
            Buchung.Ende = DateUtils.TimeSpanToString(endTime);
        }

		/// <summary>
		/// Gives text like "5 t pro ha", ends with a trailing space when PROHA is not J, and
		/// returns null without a Menge.
		/// </summary>
		String MengeString()
		{
			if (!String.IsNullOrEmpty (Ernte.Menge)) {
                return string.Format("{0} {1} {2}", Ernte.Menge, Ernte.Einheit, Ernte.PROHA == "J" ? "pro ha" : "");
            }
            return null;
        }

    }
}
