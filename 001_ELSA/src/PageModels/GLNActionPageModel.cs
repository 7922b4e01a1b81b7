/*
 * Runs the edit screen for one grassland-use booking, split between a general ActionBuchung and
 * its ActionGLN detail record. Init loads or creates both records and the animal list, then
 * ReloadData builds the property groups the page shows. Each property's command writes the user's
 * input straight into Buchung or Action. Selection pages for plots, employees, use forms and
 * animals are pushed from here, and their callbacks write back into the same fields. SaveItem
 * stores Buchung first and then Action with up to five animal slots; Done marks the booking as
 * new, saves it and closes the page.
 */
using ELSA.Services;
using ELSA.Entities;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using ELSA.Utils;
using System;
using System.Globalization;
using SQLite.Net;
using System.Reflection;
using ELSA.Entities.Properties;
using ELSA.Entities.Helper.Tiere;
using ELSA.PageModels.Selection;
using Acr.UserDialogs;

namespace ELSA.PageModels
{
    /// <summary>
    /// Page model for a grassland-use booking, holding the ActionGLN detail record next to the
    /// inherited Buchung.
    /// </summary>
    public class GLNActionPageModel : ActionPageModel
    {

        /// <summary>
        /// Detail record for the current Buchung, linked to it through BuchungId when it is saved.
        /// </summary>
        private ActionGLN Action { get; set; }

        /// <summary>
        /// Use forms currently selected. They seed the selection page, and the first one's Name is
        /// what ends up in Action.Nutzform.
        /// </summary>
        protected List<IEntity> _nutzungsFormen;

        /// <summary>
        /// Working copy of the animals, one entry per filled Tier/TierMenge slot of the detail
        /// record. SaveItem writes it back, so it may hold at most five entries.
        /// </summary>
        private List<TierHelper> Tiere { get; set; }

        /// <summary>
        /// Property behind the "Per ha" toggle, recreated on every ReloadData. SaveItem reads its
        /// BoolValue, so ReloadData must have run first.
        /// </summary>
        private Property _haConditionProperty { get; set; }

        /// <summary>
        /// Text shown by DisplayError; it must be set before that command runs.
        /// </summary>
        private string _message;

        public GLNActionPageModel(IDatabaseService dataService) : base(dataService)
        {
            _nutzungsFormen = new List<IEntity>();

        }

        public override void Init(object data)
        {
            // With no data passed in, a booking of this activity type left in status "TMP" is
            // resumed before falling back to the base initialisation.
            if (data == null)
            {
                var query = _dataService.GetConnection().Table<ActionBuchung>().Where(v => v.Status.Equals("TMP") && v.Taetigkeit == ActionGLN.DBKEY);

                ActionBuchung tempBuchung = null;

                // Only the first matching temporary booking is used, even if several exist.
                if (query.Count() >= 0)
                    foreach (ActionBuchung b in query)
                    {
                        tempBuchung = b;
                        break;
                    }

                if (tempBuchung != null)
                {
                    _InitWithBuchung(tempBuchung);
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

            // A missing booking gets a fresh one of this activity type; otherwise its stored
            // detail record is looked up by BuchungID and the first match is used.
            if (Buchung == null)
            {
                Buchung = new ActionBuchung(ActionGLN.DBKEY);
            }
            else
            {
                var glnRows = _dataService.GetConnection().Table<ActionGLN>().Where(v => v.BuchungId.Equals(Buchung.BuchungID));

                if (glnRows.Count() > 0)
                {
                    Action = glnRows.First<ActionGLN>();
                }
            }
            if (Action == null)
            {
                Action = new ActionGLN();
            }

            // Tiere is null only on the first Init of this instance, so a later Init keeps the
            // animals edited so far.
            if (Tiere == null)
            {
                Tiere = new List<TierHelper>();
                var tierQuery = _dataService.GetConnection().Table<ActionGLN>().Where(v => v.BuchungId.Equals(Buchung.BuchungID));

                // Every stored detail row of the booking is scanned, and each of its five slots
                // with a non-null name becomes one TierHelper in slot order.
                foreach (ActionGLN g in tierQuery)
                {
                    if (g.Tier1 != null)
                    {
                        TierHelper tier = new TierHelper();
                        tier.TierName = g.Tier1;
                        tier.TierAnzahl = g.TierMenge1;

                        Tiere.Add(tier);
                    }
                    if (g.Tier2 != null)
                    {
                        TierHelper tier = new TierHelper();
                        tier.TierName = g.Tier2;
                        tier.TierAnzahl = g.TierMenge2;

                        Tiere.Add(tier);
                    }
                    if (g.Tier3 != null)
                    {
                        TierHelper tier = new TierHelper();
                        tier.TierName = g.Tier3;
                        tier.TierAnzahl = g.TierMenge3;

                        Tiere.Add(tier);
                    }
                    if (g.Tier4 != null)
                    {
                        TierHelper tier = new TierHelper();
                        tier.TierName = g.Tier4;
                        tier.TierAnzahl = g.TierMenge4;

                        Tiere.Add(tier);
                    }
                    if (g.Tier5 != null)
                    {
                        TierHelper tier = new TierHelper();
                        tier.TierName = g.Tier5;
                        tier.TierAnzahl = g.TierMenge5;

                        Tiere.Add(tier);
                    }
                }
            }
            // Loads the ResourceNutzform rows whose Name equals the stored use form, so the
            // selection page opens with it preselected.
            var nutzformName = Action.Nutzform;

            var nutzformen = _dataService.GetConnection().Table<ResourceNutzform>().Where(v => v.Name.Equals(nutzformName));
            foreach (ResourceNutzform nutzform in nutzformen)
            {
                _nutzungsFormen.Add(nutzform);
            }


            ReloadData();
        }

        /// <summary>
        /// Besides the base reset, the stored detail record is deleted by its ID and replaced with
        /// an empty one, so no old animals or values survive.
        /// </summary>
        public override void ResetBuchungToDefault()
        {
            base.ResetBuchungToDefault();
            Tiere = new List<TierHelper>();
            _dataService.DeleteItem<ActionGLN>(Action.ID);
            Action = new ActionGLN();
        }


        /// <summary>
        /// A temporary booking becomes "NEU" before it is saved, so Init will no longer resume it;
        /// the page is closed afterwards.
        /// </summary>
        public override void Done()
        {
            if (Buchung.Status == "TMP")
            {
                Buchung.Status = "NEU";
            }
            SaveItem();
            PopPageModel();
        }

        /// <summary>
        /// Buchung is saved before its BuchungID is copied into Action, and Action is saved last.
        /// Only SQLiteException is caught and shown in an alert.
        /// </summary>
        public override void SaveItem()
        {
            try
            {
                Action.PROHA = _haConditionProperty.BoolValue ? "J" : "N";

                Buchung.UpdateDauer();
                _dataService.SaveItem(Buchung);

                Action.Buchung = Buchung;
                Action.BuchungId = Buchung.BuchungID;
                Action.Schlag = Buchung.Schlag;

                // The animals are written by reflection into Tier1..Tier5 and
                // TierMenge1..TierMenge5; list entry i goes to slot i + 1. With three animals,
                // slots 1–3 are filled and slots 4 and 5 are cleared to null. A sixth entry would
                // find no property, which is why ReloadData stops offering the add button at five.
                for (int i = 0; i < Tiere.Count; i++)
                {
                    PropertyInfo tier = typeof(ActionGLN).GetProperty("Tier" + (i + 1));
                    PropertyInfo tierMenge = typeof(ActionGLN).GetProperty("TierMenge" + (i + 1));

                    tier.SetValue(Action, Tiere[i].TierName);
                    tierMenge.SetValue(Action, Tiere[i].TierAnzahl);
                }
                for (int i = Tiere.Count; i < 5; i++)
                {
                    PropertyInfo tier = typeof(ActionGLN).GetProperty("Tier" + (i + 1));
                    PropertyInfo tierMenge = typeof(ActionGLN).GetProperty("TierMenge" + (i + 1));

                    tier.SetValue(Action, null);
                    tierMenge.SetValue(Action, null);
                }
                _dataService.SaveItem(Action);
            }
            catch (SQLiteException e)
            {
                System.Console.WriteLine("Message: " + e);
                _message = e.ToString();
                DisplayError.Execute(_message);

            }

        }

        /// <summary>
        /// Each read builds a new command whose lambda reads the _message field; the argument
        /// passed to Execute is not used.
        /// </summary>
        private Command DisplayError
        {
            get
            {
                return new Command(() =>
                {
                    AlertConfig config = new AlertConfig();
                    config.Message = _message;
                    config.Title = "Es ist ein Fehler beim Speichern des Datensatzes in der Datenbank aufgetreten:";
                    UserDialogs.Instance.Alert(config);

                });
            }
        }



        /// <summary>
        /// Opens the employee list with the current choice preselected. The list page is closed
        /// only when at least one employee was picked.
        /// </summary>
        public Command SelectMitarbeiter
        {
            get
            {
                return new Command(() =>
                {
                    MitarbeiterListPageModel model = new MitarbeiterListPageModel(_dataService);
                    model.MitarbeitersSelected = new Command<List<IEntity>>(mitarbeiter =>
                    {
                        MitarbeiterSelected(mitarbeiter);
                        if (mitarbeiter != null && mitarbeiter.Count > 0)
                        {
                            PopPageModel();
                        }
                    });
                    model.SetSelectedItems(_mitarbeiter);
                    this.PushPageModel<MitarbeiterListPageModel>(model);
                });
            }
        }
        /// <summary>
        /// The app mode is read when the command is fetched, not when it runs. The status filter is
        /// enabled only in Oeko mode, and only grassland plots are listed, with multi-selection
        /// allowed. The callback does not close the list page.
        /// </summary>
        private Command SelectSchlaege
        {
            get
            {
                App.AppMode mode = (Application.Current as App).Mode;
                return new Command(() =>
                {
                    {
                        SchlagListPageModel model = new SchlagListPageModel(_dataService);
                        model.AllowsMultiSelection = true;
                        model.EnableFilter = true;
                        model.EnableStatusFilter = (mode == App.AppMode.Oeko);
                        model.TypeFilter = SchlagListPageModel.SchlagType.Gruenland;
                        model.SchlaegeSelected = new Command<List<IEntity>>(schlaege =>
                        {
                            SchlaegeSelected(schlaege);
                        });
                        model.SetSelectedItems(_schlaege);
                        this.PushPageModel<SchlagListPageModel>(model);
                    }
                });
            }

        }
        /// <summary>
        /// Opens the use-form list with the current choice preselected and closes it once the list
        /// returned is non-empty.
        /// </summary>
        private Command SelectNutzform
        {
            get
            {
                return new Command(() =>
                {
                    NutzformListPageModel model = new NutzformListPageModel(_dataService);
                    model.NutzformenSelected = new Command<List<IEntity>>(
                        nutzform =>
                        {
                            NutzformenSelected(nutzform);
                            if (nutzform.Count > 0)
                            {
                                PopPageModel();
                            }
                        });
                    model.SetSelectedItems(_nutzungsFormen);
                    this.PushPageModel<NutzformListPageModel>(model);
                });
            }
        }
        public void BemerkungSelected(string val)
        {
            System.Console.WriteLine("Bemerkung selected: " + val);
            Buchung.Buchungsbemerkung = val;
        }

        /// <summary>
        /// The begin date is always stored. The end date is moved only when one is set and lies
        /// before the new begin.
        /// </summary>
        public void BeginDateSelected(DateTime d)
        {
            Buchung.Datum = d.ToString(App.DateFormat);
            // check if first cut is later than end date in which case set end date to first cut date
            // but do not update end Date elsewise

            if (Action.Ende == null || Action.Ende == "")
            {
                return;
            }
            else
            {
                DateTime endDate = DateTime.ParseExact(Action.Ende, App.DateFormat, CultureInfo.InvariantCulture);

                // Dates become yyyymmdd integers so only the calendar day is compared. For
                // example, day 5 of month 3 gives Y*10000 + 305, which is greater than Y*10000 +
                // 302 for day 2 of the same month.
                int intEndDate = endDate.Year * 10000 + endDate.Month * 100 + endDate.Day;

                int intBeginDate = d.Year * 10000 + d.Month * 100 + d.Day;

                if (intEndDate < intBeginDate)
                {
                    // if end date is earlier than begin date, update end date
                    Action.Ende = d.ToString(App.DateFormat);
                }
            }
        }

        public void EndDateSelected(DateTime d)
        {
            Action.Ende = d.ToString(App.DateFormat);
        }


        private void MengeSelected(string str)
        {

            Action.Menge = str;

        }

        public void MitarbeiterSelected(List<IEntity> mitarbeiterList)
        {
            _mitarbeiter = mitarbeiterList;
            UpdateMitarbeiterText();
        }

        public void NutzformSelected(ResourceNutzform nutzForm)
        {
            Action.Nutzform = nutzForm.Name;
        }
        /// <summary>
        /// An empty selection clears the use form; otherwise the first entry's Name is stored, and
        /// any further entries are kept only in _nutzungsFormen.
        /// </summary>
        private void NutzformenSelected(List<IEntity> nutzformList)
        {
            _nutzungsFormen = nutzformList;
            if (nutzformList.Count > 0)
            {
                Action.Nutzform = (nutzformList[0] as ResourceNutzform).Name;
            }
            else
            {
                Action.Nutzform = null;
            }
        }
        public void TeilflaecheSelected(double flaeche)
        {
            Buchung.Flaeche = "" + flaeche;
        }

        /// <summary>
        /// Builds the plot text as Ident(Rang) entries joined by ";". Two plots A of rank 1 and B
        /// of rank 2 give "A(1);B(2)". The trailing separator is cut off.
        /// </summary>
        private void SchlaegeSelected(List<IEntity> schlaege)
        {
            string t = "";
            foreach (ResourceSchlag schlag in schlaege)
            {
                System.Console.WriteLine("Schlag selected: " + schlag.Name);
                t += schlag.Ident + "(" + schlag.Rang + ");";
            }
            _schlaege = schlaege;
            if (t.Length > 1)
                t = t.Remove(t.Length - 1);
            Buchung.Schlag = t;

            double summe = 0;
            foreach (ResourceSchlag schlag in _schlaege)
            {
                summe += Convert.ToDouble(schlag.Groesse);
            }
            Buchung.Groesse = "" + summe;

        }

        public void SelectFlaeche(string val)
        {
            System.Console.Out.WriteLine("Flaeche changed: " + val);
            Buchung.Flaeche = val;

        }

        /// <summary>
        /// Rebuilds every property group from the current Buchung and Action, so it must run again
        /// after a change the page should show. Each property's command writes the edited value
        /// back.
        /// </summary>
        public override void ReloadData()
        {
            App app = (Application.Current as App);
            App.AppMode mode = app.Mode;
            PropertyGroups = new System.Collections.ObjectModel.ObservableCollection<PropertyGroup>();

            //Property with Grouping
            var timePropGroup = new PropertyGroup("Zeitraum");
            timePropGroup.Add("Datum", Buchung.Datum, PropertyType.Date, new Command((object dt) =>
            {
                BeginDateSelected((DateTime)dt);
            }));
            timePropGroup.Add("Datum Ende", Action.Ende, PropertyType.Date, new Command((object dt) =>
            {
                EndDateSelected((DateTime)dt);
            }));
            timePropGroup.Add("Beginn", Buchung.Beginn, PropertyType.Time, new Command((object s) =>
            {
                BeginTimeSelected((TimeSpan)s);
            }));
            // The end-time field is left out when sl_mode is set.
            if (!sl_mode)
            {
                timePropGroup.Add("Ende", Buchung.Ende, PropertyType.Time, new Command((object s) =>
                {
                    EndTimeSelected((TimeSpan)s);
                }));
            }
            this.PropertyGroups.Add(timePropGroup);

            var plotPropGroup = new PropertyGroup("Schläge");
            var schlaege = Buchung.Schlag;

            if (string.IsNullOrEmpty(schlaege))
            {
                Property schlaegeProp = new Property("", "Schläge auswählen ...", PropertyType.Button, SelectSchlaege);
                schlaegeProp.IsRequired = true;
                schlaegeProp.MissingValueErrorMessage = "Kein Schlag gewählt";

                plotPropGroup.Add(schlaegeProp);
            }
            else
            {
                plotPropGroup.Add("Schläge", schlaege, PropertyType.Generic, SelectSchlaege);
            }

            // The part-area percentage, limited to 1–100, is shown only once at least one plot has
            // been chosen.
            Property flaecheProp = new Property("Teilfläche", Buchung.Flaeche, PropertyType.Number,
                new Command((object v) =>
                {
                    SelectFlaeche((string)v);
                }));
            flaecheProp.DisplayFormat = "{0} %";
            flaecheProp.MinValue = 1;
            flaecheProp.MaxValue = 100;
            if (!string.IsNullOrEmpty(Buchung.Schlag))
            {
                plotPropGroup.Add(flaecheProp);
            }
            this.PropertyGroups.Add(plotPropGroup);


            var actionGLNPropGroup = new PropertyGroup(app.StringManager.Value("Grünlandnutzung", mode));
            actionGLNPropGroup.Add("Nutzungsform", Action.Nutzform ?? "auswählen", PropertyType.FormattedGeneric, SelectNutzform);
            Property nelProp = new Property("MJ NEL o. ME/kg", Action.Energie ?? "0", PropertyType.Decimal, new Command((object v) =>
            {
                Action.Energie = (string)v;
            }));
            nelProp.MinValue = 0;
            nelProp.MaxValue = 99999;
            nelProp.DisplayFormat = "{0:###,##0.###}";
            actionGLNPropGroup.Add(nelProp);
            Property mengeProp = new Property("Menge TM", Action.Menge ?? "0", PropertyType.Decimal, new Command((object v) =>
            {
                Action.Menge = (string)v;
            }));
            mengeProp.MinValue = 0;
            mengeProp.MaxValue = 99999;
            mengeProp.DisplayFormat = "{0:###,##0.##} dt";
            actionGLNPropGroup.Add(mengeProp);

            // Before the toggle is replaced, its current state is copied into PROHA, so rebuilding
            // the page does not lose an unsaved change.
            if (_haConditionProperty != null)
            {
                Action.PROHA = (_haConditionProperty.BoolValue) ? "J" : "N";
            }
            _haConditionProperty = new Property("Per ha", Action.PROHA, PropertyType.Condition, new Command<bool>((bool PerHa) =>
            {
                Action.PROHA = (PerHa) ? "J" : "N";
            }));
            actionGLNPropGroup.Add(_haConditionProperty);

            Property protProp = new Property("Rohproteingehalt", Action.Protein ?? "0", PropertyType.Decimal, new Command((object v) =>
            {
                Action.Protein = (string)v;
            }));
            protProp.MinValue = 0;
            protProp.MaxValue = 99999;
            protProp.DisplayFormat = "{0:###,##0.##} dt";
            actionGLNPropGroup.Add(protProp);

            this.PropertyGroups.Add(actionGLNPropGroup);
            var employeePropGroup = new PropertyGroup("Mitarbeiter");
            var mitarbeiter = Buchung.Name;
            if (string.IsNullOrEmpty(mitarbeiter))
            {
                employeePropGroup.Add("", "Mitarbeiter auswählen ...", PropertyType.Button, SelectMitarbeiter);
            }
            else
            {
                employeePropGroup.Add("Mitarbeiter", mitarbeiter, PropertyType.Generic, SelectMitarbeiter);
            }

            this.PropertyGroups.Add(employeePropGroup);
            var animalsPropertyGroup = new PropertyGroup("Tiere");
            // The loop index is copied into a local variable so that each row's command edits its
            // own animal rather than the last value of i.
            for (int i = 0; i < Tiere.Count; i++)
            {
                TierHelper tier = Tiere[i];
                int index = i;
                animalsPropertyGroup.Add("Tierart", tier.TierName, PropertyType.Generic, new Command(() => { EditTier(index); }));
            }
            // The add button appears only while fewer than five animals exist, matching the five
            // slots SaveItem can write. Its command reads Tiere.Count when tapped, so the new
            // animal goes to the next free index.
            if (Tiere.Count <= 4)
            {
                animalsPropertyGroup.Add("", "Tier hinzufügen ...", PropertyType.Button, new Command(() => { EditTier(Tiere.Count); }));
            }

            this.PropertyGroups.Add(animalsPropertyGroup);
            var extrasPropGroup = new PropertyGroup("Bemerkungen");
            extrasPropGroup.Add("Bemerkung", Buchung.Buchungsbemerkung, PropertyType.Text, new Command((object v) =>
            {
                BemerkungSelected((string)v);
            }));
            this.PropertyGroups.Add(extrasPropGroup);
        }

        public void BeginTimeSelected(TimeSpan ts)
        {
            var startTime = DateUtils.TimeSpanToString(ts);
            // A begin after the end raises the end to it, so the duration never turns negative.
            TimeSpan tempEndTime = string.IsNullOrEmpty(Buchung.Ende) ? ts : TimeSpan.Parse(Buchung.Ende);

            Buchung.Beginn = startTime;
            if (tempEndTime.CompareTo(ts) < 0) Buchung.Ende = startTime;
        }

        /// <summary>
        /// An end before the begin is raised to the begin time. For example, a begin of 08:00 and a
        /// chosen end of 07:30 store 08:00.
        /// </summary>
        public void EndTimeSelected(TimeSpan endTime)
        {
            TimeSpan tempStartTime = TimeSpan.Parse(Buchung.Beginn);
            if (endTime.CompareTo(tempStartTime) < 0)
            {
                endTime = tempStartTime;
            }
            Buchung.Ende = DateUtils.TimeSpanToString(endTime);
        }

        /// <summary>
        /// Joins the selected employees' names with ";" into Buchung.Name, which ReloadData shows
        /// and uses to choose between the button and the value row.
        /// </summary>
        private void UpdateMitarbeiterText()
        {
            string t = "";
            foreach (var mitarbeiter in _mitarbeiter)
            {
                t += (mitarbeiter as ResourceMitarbeiter).Name + ";";
            }
            if (t.Length > 1)
                t = t.Remove(t.Length - 1);
            Buchung.Name = t;
        }

        /// <summary>
        /// For an existing animal the selection is prefilled with its name and count; a new one
        /// gets only the slot number. In both cases id is the one-based slot, index + 1.
        /// </summary>
        private void EditTier(int index)
        {
            TiereSelectionPageModel model = new TiereSelectionPageModel(_dataService);
            TierSelection selection = null;
            if (index < Tiere.Count)
            {
                selection = new TierSelection();
                selection.Tierart = new ResourceTiere();
                selection.Tierart.Name = Tiere[index].TierName;
                selection.Anzahl = Tiere[index].TierAnzahl;
                selection.id = index + 1;
            }
            else
            {
                selection = new TierSelection();
                selection.id = index + 1;
            }
            model.Selection = selection;
            // The index is captured here, so the result goes back to the row that was opened. The
            // selection page is closed after the result is applied.
            model.SelectionFinished = new Command<TierSelection>((TierSelection tierSelection) =>
            {
                FinishedEditTier(tierSelection, index);
                PopPageModel();
            });
            this.PushPageModel<TiereSelectionPageModel>(model);
        }

        /// <summary>
        /// A null selection removes the animal at index. Otherwise an existing helper is updated in
        /// place, and a new one is appended only when its slot id is beyond the current count. With
        /// two animals, adding gives index 2 and id 3, so the animal is appended; editing index 0
        /// gives id 1 and changes only the existing entry.
        /// </summary>
        public void FinishedEditTier(TierSelection selection, int index)
        {
            if (selection != null)
            {
                TierHelper helper = index < Tiere.Count ? Tiere[index] : new TierHelper();
                helper.TierName = selection.Tierart.Name;
                helper.TierAnzahl = selection.Anzahl;

                if (selection.id > Tiere.Count)
                {
                    Tiere.Add(helper);
                }

            }
            else
            {
                Tiere.RemoveAt(index);
            }
        }
    }
}
