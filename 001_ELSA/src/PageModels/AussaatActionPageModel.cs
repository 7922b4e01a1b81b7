/*
 * Edits one sowing booking made of two records: an ActionBuchung header with date, times, fields,
 * staff and remarks, and an ActionAussaat row with crop, variety, seed dressing and seed amounts,
 * linked by BuchungId. Init finds or creates both records and fills the picker lists. ReloadData
 * turns their current values into property groups whose commands open list or option pages, and
 * each page's callback writes the chosen names back into Action or Buchung. SaveItem writes field
 * rows first, then the booking, then the sowing row, and Done promotes a "TMP" draft to "NEU"
 * before saving. The app mode (Wein, Oeko or another) decides which rows are shown and which
 * switch values are copied on save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELSA.Entities;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Collections;
using ELSA.Services;
using ELSA.Entities.Properties;
using SQLite.Net;
using ELSA.Entities.Helper;
using ELSA.Utils;

namespace ELSA.PageModels
{   
    public class AussaatActionPageModel : ActionPageModel
    {
        /// <summary>
        /// Last database error text; DisplayError reads it when the command runs, so it must be set
        /// before that command executes.
        /// </summary>
        string _message;

        /// <summary>
        /// Current picker selections as handed back by the list pages; the selection callbacks copy
        /// the first entry's name into the matching Action field, or null when the list is empty.
        /// </summary>
        protected List<IEntity> _kulturen;
        protected List<IEntity> _sorten;
        protected List<IEntity> _psm;
        protected List<IEntity> _unterlagen;

        /// <summary>
        /// Art of the last field processed in SchlaegeSelected; passed to the crop list as its
        /// ArtFilter.
        /// </summary>
        string _schlagArt;

        /// <summary>
        /// Sowing details for Buchung, found by BuchungId in Init or created new; SaveItem links it
        /// back to the booking before storing it.
        /// </summary>
        ActionAussaat Action { get; set; }
        
        /// <summary>
        /// Switch rows are kept across ReloadData calls so a toggled state survives a rebuild;
        /// SaveItem reads BoolValue from them, so ReloadData must have built them before saving
        /// (Feldfutter outside Wein mode, the other two in Oeko mode).
        /// </summary>
        Property _feldfutterProperty { get; set; }
        Property _genehmigungProperty { get; set; }
        Property _gvoProperty { get; set; }
        
        public AussaatActionPageModel(IDatabaseService dataService) : base(dataService)
        {
            // The lists start empty here; Init then appends the stored choices to them.
            ResetBasicData();
        }

        void ResetBasicData()
        {
            _kulturen = new List<IEntity>();
            _sorten = new List<IEntity>();
            _psm = new List<IEntity>();
            _unterlagen = new List<IEntity>();
        }

        /// <summary>
        /// Starts from one of three sources: a stored draft when no data is passed and one exists,
        /// the booking present after base.Init, or a fresh booking; then loads or creates Action
        /// and fills the picker lists.
        /// </summary>
        public override void Init(object data)
        {
            //we dont have data, this happens when the user presses the add or plus button instead of clicking on the row
            //check if we have an action in the database that has been cancelled for some reason and not saved
            //so we load it here instead of creating a new one
            if (data == null)
            {
                // Looks for an unsaved draft of a sowing booking; the loop with break takes the
                // first row the query yields, and a found draft is loaded instead of a new booking
                // being created.
                var q = _dataService.GetConnection().Table<ActionBuchung>().Where(v => v.Status.Equals("TMP") && v.Taetigkeit.Equals(ActionAussaat.DBKEY));
                ActionBuchung lastAction = null;
                foreach (var a in q)
                {                        
                    lastAction = a; break;
                }

                if (lastAction != null)
                {
                    _InitWithBuchung(lastAction);
                    return;
                }
            }

            base.Init(data);
            // No booking after base.Init means a new record with the sowing key; otherwise the
            // stored sowing row with its BuchungID is loaded if one exists.
            if (Buchung == null)
            {
                Buchung = new ActionBuchung(ActionAussaat.DBKEY);
            }
            else
            {
                var q = _dataService.GetConnection().Table<ActionAussaat>().Where(v => v.BuchungId.Equals(Buchung.BuchungID));
                if (q.Count() > 0)
                {
                    Action = q.First();
                }
                // A draft's new rank rows are stored only with the finished booking (see SaveItem),
                // so each "Ident(Rang)" beyond the field's ranks is cloned again from that field.
                if (Buchung.Status == "TMP")
                {
                    // Each entry must have the form Ident(Rang) written by UpdateSchlagText. For
                    // "A12(3)", LastIndexOf('(') is 3, so ident is "A12" and "3)" trimmed of ')'
                    // parses to 3; a field with that ident and a rank at or beyond the next free
                    // rank is added as a clone carrying rank 3.
                    foreach (var key in (Buchung.Schlag ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var ident = key.Substring(0, key.LastIndexOf('('));
                        var rang = int.Parse(key.Substring(ident.Length + 1).TrimEnd(')'));
                        var schlag = _dataService.GetConnection().Table<ResourceSchlag>().Where(v => v.Ident.Equals(ident)).FirstOrDefault();
                        if (schlag != null && rang >= _dataService.GetNewRangForSchlag(schlag))
                        {
                            var rangSchlag = schlag.Clone();
                            rangSchlag.Rang = rang;
                            _schlaege.Add(rangSchlag);
                        }
                    }
                }
            }

            if (Action == null)
            {
                Action = new ActionAussaat();
            }
            // Fills the picker lists with the stored records whose names match the saved choices,
            // so each list page opens with the current crop, variety, dressing and rootstock
            // handed to SetSelectedItems.
            string kulturName = Action.Kultur;
            foreach (var v in _dataService.GetConnection().Table<ResourceKultur>().Where(v => v.Name.Equals(kulturName)))
            {
                _kulturen.Add(v);
            }

            string sortenName = Action.Sorte;
            foreach (var v in _dataService.GetConnection().Table<ResourceSorte>().Where(v => v.Name.Equals(sortenName)))
            {
                _sorten.Add(v);
            }

            string beizeName = Action.Beize;
            var beizen = _dataService.GetConnection().Table<ResourcePSM>().Where(v => v.Name.Equals(beizeName));
            if (beizen.Count() != 0)
            {
                foreach (var psm in beizen)
                {
                    _psm.Add(psm);
                }
            }
            string unterlagenName = Action.Unterlage;
            foreach (var v in _dataService.GetConnection().Table<ResourceUnterlage>().Where(v => v.Name.Equals(unterlagenName)))
            {
                _unterlagen.Add(v);
            }

            // Runs last because ReloadData reads Buchung, Action and the lists set up above.
            ReloadData();
        }

        /// <summary>
        /// Returns the form to an empty sowing booking: the base resets the booking, the picker
        /// lists are emptied, and the stored sowing row with the old Action's ID is deleted before
        /// a new Action replaces it.
        /// </summary>
        public override void ResetBuchungToDefault()
        {
            base.ResetBuchungToDefault();
            ResetBasicData();
            _dataService.DeleteItem<ActionAussaat>(Action.ID);
            Action = new ActionAussaat();
            // The switches are built again from the new action, so they start from "N".
            _feldfutterProperty = _genehmigungProperty = _gvoProperty = null;
        }

        public override void Done()
        {
            // Done button only works on actionPageModels that have an unfinished action, the status of actions is set to complete here
            if (Buchung.Status == "TMP")
            {
                Buchung.Status = "NEU";
            }
            // Status is changed before SaveItem because SaveItem skips field rows with ID 0 while
            // the booking is still TMP; promoting first lets the new rank rows be stored with the
            // finished booking.
            SaveItem();
            PopPageModel();
        }
        
        public override void SaveItem()
        {
            try
            {

                // The mode decides below which switch values are copied into Action.
                App.AppMode appMode = (Xamarin.Forms.Application.Current as App).Mode;


                // Field records are saved first because UpdateSchlagText may have given them new
                // Rang values, and Buchung.Schlag refers to those ranks. A new rank row carries the
                // crop and variety booked on it and is stored only with the finished booking, so a
                // discarded draft leaves no field behind.
                foreach (ResourceSchlag s in _schlaege)
                {
                    if (s.ID == 0)
                    {
                        if (Buchung.Status == "TMP")
                            continue;
                        s.Kultur = Action.Kultur;
                        s.Sorte = Action.Sorte;
                    }
                    _dataService.SaveItem<ResourceSchlag>(s);
                }
                // UpdateDauer runs just before the booking is written, so whatever it sets is
                // included in that save.
                Buchung.UpdateDauer();

                _dataService.SaveItem<ActionBuchung>(Buchung);

                // Linking happens after the booking is saved, so the sowing row gets the BuchungID
                // value the booking has after that save; Schlag is copied so both records carry
                // the same Ident(Rang) list.
                Action.Buchung = Buchung;
                Action.BuchungId = Buchung.BuchungID;
                Action.Schlag = Buchung.Schlag;

                // Switch values are stored as "J" or "N"; in Wein mode ReloadData does not build
                // the Feldfutter switch, so it is not read.
                if (appMode != App.AppMode.Wein)
                {
                    Action.Feldfutter = _feldfutterProperty.BoolValue ? "J" : "N";
                }

                if (appMode == App.AppMode.Oeko)
                {
                    Action.Genehmigung = _genehmigungProperty.BoolValue ? "J" : "N";
                    Action.GVO = _gvoProperty.BoolValue ? "J" : "N";
                }
                _dataService.SaveItem<ActionAussaat>(Action);                
            }
            catch (SQLite.Net.SQLiteException exc)
            {
                // Only SQLite errors are caught; they are logged, kept in _message and shown in an
                // alert, while other exceptions propagate.
                Console.WriteLine("Message: " + exc);
                _message = exc.ToString();

                DisplayError.Execute(_message);
            }
        }

        #region Commands

        /// <summary>
        /// Built anew on each read; shows the text in _message at the time it runs, under a fixed
        /// German title.
        /// </summary>
        Command DisplayError
        {
            get
            {
                return new Command(() =>
                {
                    var alertConfig = new Acr.UserDialogs.AlertConfig();
                    alertConfig.Message = _message;
                    alertConfig.Title = "Es ist ein Fehler beim Speichern des Datensatzes in der Datenbank aufgetreten:";
                    Acr.UserDialogs.UserDialogs.Instance.Alert(alertConfig);
                });
            }
        }

        /// <summary>
        /// Asks for confirmation before starting a new crop on the chosen fields. On yes, crop and
        /// variety are cleared and each chosen field is replaced by a clone carrying the rank from
        /// GetNewRangForSchlag, then Buchung.Schlag is rewritten, so the booking refers to the new
        /// ranks instead of the existing ones.
        /// </summary>
        Command AddKultur
        {
            get
            {
                Command<bool> confirmCallback = new Command<bool>((doIt) =>
                {
                    if (doIt)
                    {

                        List<IEntity> newList = new List<IEntity>();
                        Action.Kultur = null;
                        Action.Sorte = null;

                        foreach (ResourceSchlag s in _schlaege)
                        {
                            var newSchlag = s.Clone();
                            newSchlag.Rang = _dataService.GetNewRangForSchlag(newSchlag);
                            newList.Add(newSchlag);
                        }

                        _schlaege = newList;
                        UpdateSchlagText();                        
                    }
                });
                var args = new Hashtable();
                args.Add(Constants.TitleKey, "Neue Kultur");
                args.Add(Constants.MessageKey, "Neue Kultur anlegen?");
                args.Add(Constants.CallbackKey, confirmCallback);
                // The confirm page gets title, message and callback through a Hashtable keyed by
                // the Constants keys.
                return new Command(() =>
                {
                    ShowConfirmInUserInterface.Execute(args);                              
                });
            }
        }

        Command SelectBeize
        {
            get
            {
                // Opens the dressing list with the current choice preselected; the list page is
                // popped only when something was chosen, so an empty result leaves it open.
                return new Command(() =>
                {
                    PSMListPageModel listModel = new PSMListPageModel(_dataService);
                    listModel.PSMsSelected = new Command<List<IEntity>>((beize) =>
                    {
                        BeizenSelected(beize);
                        if (beize.Count > 0)
                        {
                            PopPageModel();
                        }

                    });
                    listModel.SetSelectedItems(_psm);
                    
                    PushPageModel<PSMListPageModel>(listModel);
                });
            }
        }

        public Command SelectKategorie
        {
            get
            {
                // Option pickers get title, options and a callback through a Hashtable; the
                // callback only sets the field and does not call ReloadData.
                return new Command(() =>
                {
                    var options = Action.KategorieOptions;
                    var args = new Hashtable();
                    args.Add(Constants.TitleKey, "Kategorie auswählen");
                    args.Add(Constants.ValuesKey, options);
                    args.Add(Constants.CallbackKey, new Command<string>((v) =>
                    {
                        Action.Kategorie = v;
                    }));
                    ShowOptionsInUserInterface.Execute(args);
                });
            }
        }

        public Command SelectHerkunft
        {
            get
            {
                return new Command(() =>
                {
                    var options = Action.HerkunftOptions;
                    var args = new Hashtable();
                    args.Add(Constants.TitleKey, "Herkunft auswählen");
                    args.Add(Constants.ValuesKey, options);
                    args.Add(Constants.CallbackKey, new Command<string>((v) =>
                    {
                        Action.Herkunft = v;
                    }));
                    ShowOptionsInUserInterface.Execute(args);
                });
            }
        }

        public Command SelectKultur
        {
            get
            {
                return new Command(() =>
                {
                    // The crop list is filtered by the Art of the last selected field; like the
                    // other single pickers it closes only on a non-empty choice.
                    KulturListPageModel listModel = new KulturListPageModel(_dataService);
                    listModel.KulturenSelected = new Command<List<IEntity>>((kultur) =>
                    {
                        KulturenSelected(kultur);
                        if (kultur.Count > 0)
                        {
                            PopPageModel();
                        }
                    });
                    listModel.ArtFilter = _schlagArt;
                    listModel.SetSelectedItems(_kulturen);
                    PushPageModel<KulturListPageModel>(listModel);
                });

            }
        }

        public Command SelectMitarbeiter
        {
            get
            {
                return new Command(() =>
                {
                    // In Wein mode several staff members may be picked and the page stays open
                    // after each callback; in other modes a non-empty pick closes it.
                    bool weinMode = (Xamarin.Forms.Application.Current as App).Mode == App.AppMode.Wein;
                    MitarbeiterListPageModel mitarbeiterListModel = new MitarbeiterListPageModel(_dataService);
                    mitarbeiterListModel.AllowsMultiSelection = weinMode;
                    mitarbeiterListModel.MitarbeitersSelected = new Command<List<IEntity>>((mitarbeiter) =>
                    {
                        MitarbeiterSelected(mitarbeiter);
                        if (!weinMode && mitarbeiter != null && mitarbeiter.Count > 0)
                        {
                            PopPageModel();
                        }                        
                    });
                    mitarbeiterListModel.SetSelectedItems(_mitarbeiter);
                    PushPageModel<MitarbeiterListPageModel>(mitarbeiterListModel);

                });
            }
        }

        /// <summary>
        /// Stores the planting type in Verfahren, the same field SelectVerfahren writes; in Wein
        /// mode ReloadData shows it through PflanzungsArtOptions.
        /// </summary>
        Command SelectPflanzungsArt
        {
            get
            {
                return new Command(() =>
                {
                    var options = Action.PflanzungsArtOptions;
                    var args = new Hashtable();
                    args.Add(Constants.TitleKey, "Art der Pflanzung");
                    args.Add(Constants.ValuesKey, options);
                    args.Add(Constants.CallbackKey, new Command<string>((v) =>
                    {
                        Action.Verfahren = v;
                    }));
                    ShowOptionsInUserInterface.Execute(args);
                });
            }
        }

        public Command SelectPflanzgutMenge
        {
            get
            {
                // Opens the quantity page prefilled from Action when a bought-in amount exists;
                // the finished selection sets unit, amount and per-hectare flag together and
                // rebuilds the properties so the display formats pick up the new unit.
                return new Command(() =>
                {
                    MengeSelectionPageModel model = new MengeSelectionPageModel(_dataService);
                    model.SelectionFinished = new Command<MengeSelection>((selection) =>
                    {
                        Action.Einheit = selection.Einheit;
                        Action.Zukauf = selection.Menge;
                        Action.PROHA = selection.PerHa;
                        ReloadData();
                    });
                    if (!String.IsNullOrEmpty(Action.Zukauf))
                    {
                        model.Selection = new MengeSelection(Action.Zukauf, Action.Einheit, Action.PROHA);
                    }

                    PushPageModel<MengeSelectionPageModel>(model);
                });
            }
        }

        Command SelectSchlaege
        {
            get
            {
                // The mode is read when this property is read, not when the command later runs.
                App.AppMode appMode = (Xamarin.Forms.Application.Current as App).Mode;

                return new Command(() =>
                {
                    SchlagListPageModel listModel = new SchlagListPageModel(_dataService);
                    // The list is filtered on Gruenland with the inverse flag set, allows several
                    // fields, and enables the status filter only in Oeko mode.
                    listModel.EnableFilter = true;
                    listModel.TypeFilter = SchlagListPageModel.SchlagType.Gruenland;
                    listModel.InverseTypeFilter = true;
                    listModel.AllowsMultiSelection = true;
                    listModel.EnableStatusFilter = appMode == App.AppMode.Oeko;
                    listModel.SchlaegeSelected = new Command<List<IEntity>>((schlaege) =>
                    {
                        // Unlike the single pickers, this callback never pops the page.
                        SchlaegeSelected(schlaege);
                    });
                    listModel.SetSelectedItems(_schlaege);
                    PushPageModel<SchlagListPageModel>(listModel);
                });
            }
        }

        Command SelectSorte
        {
            get
            {
                return new Command(() =>
                {                    
                    SortenListPageModel sortenListModel = new SortenListPageModel(_dataService);                    
                    // Varieties are filtered by the crop currently stored in Action.
                    sortenListModel.KulturFilter = Action.Kultur;
                    sortenListModel.SortenSelected = new Command<List<IEntity>>((sorte) =>
                    {
                        SortenSelected(sorte);
                        
                        if (sorte.Count > 0)
                        {
                            PopPageModel();
                        }
                    });
                    sortenListModel.SetSelectedItems(_sorten);
                    PushPageModel<SortenListPageModel>(sortenListModel);

                });
            }
        }

        Command SelectUnterlage
        {
            get
            {
                return new Command(() =>
                {
                    UnterlagenListPageModel listModel = new UnterlagenListPageModel(_dataService);
                    listModel.UnterlagenSelected = new Command<List<IEntity>>((unterlage) =>
                    {
                        UnterlagenSelected(unterlage);
                        if (unterlage.Count > 0)
                        {
                            PopPageModel();
                        }
                    });
                    listModel.SetSelectedItems(_unterlagen);
                    PushPageModel<UnterlagenListPageModel>(listModel);
                });
            }
        }

        Command SelectVerfahren
        {
            get
            {
                return new Command(() =>
                {
                    var options = Action.VerfahrenOptions;
                    var args = new Hashtable();
                    args.Add(Constants.TitleKey, "Verfahren wählen");
                    args.Add(Constants.ValuesKey, options);
                    args.Add(Constants.CallbackKey, new Command<string>((v) =>
                    {
                        Action.Verfahren = v;
                    }));
                    ShowOptionsInUserInterface.Execute(args);
                });
            }  
        }


        #endregion

        #region Selection Callbacks

        private void BeizeSelected(ResourcePSM beize)
        {
            Action.Beize = beize.Name;
        }
        /// <summary>
        /// Keeps the whole selection but stores only the first entry's name; an empty list clears
        /// the field.
        /// </summary>
        public void BeizenSelected(List<IEntity> beizeList)
        {
            _psm = beizeList;
            if (beizeList.Count > 0)
            {
                Action.Beize = (beizeList[0] as ResourcePSM).Name;
            }
            else
            {
                Action.Beize = null;
            }
        }

        private void KulturSelected(ResourceKultur kultur)
        {
            Action.Kultur = kultur.Name;
        }

        /// <summary>
        /// Same rule for crops: first entry's name, or null for an empty list.
        /// </summary>
        public void KulturenSelected(List<IEntity> kulturenList)
        {
            _kulturen = kulturenList;
            if (kulturenList.Count > 0)
            {
                Action.Kultur = (kulturenList[0] as ResourceKultur).Name;
            }
            else
            {
                Action.Kultur = null;
            }
        }

        private void SorteSelected(ResourceSorte sorte)
        {
            Action.Sorte = sorte.Name;            
        }

        /// <summary>
        /// Same rule for varieties: first entry's name, or null for an empty list.
        /// </summary>
        public void SortenSelected(List<IEntity> sortenList)
        {
            _sorten = sortenList;
            if (sortenList.Count > 0)
            {
                Action.Sorte = (sortenList[0] as ResourceSorte).Name;
            }
            else
            {
                Action.Sorte = null;
            }
        }

        private void UnterlageSelected(ResourceUnterlage unterlage)
        {
            Action.Unterlage = unterlage.Name;
        }

        /// <summary>
        /// Same rule for rootstocks: first entry's name, or null for an empty list.
        /// </summary>
        private void UnterlagenSelected(List<IEntity> unterlagenList)
        {
            _unterlagen = unterlagenList;
            if (unterlagenList.Count > 0)
            {
                Action.Unterlage = (unterlagenList[0] as ResourceUnterlage).Name;
            }
            else
            {
                Action.Unterlage = null;
            }
        }

        private void VerfahrenSelected(ResourceVerfahren verfahren)
        {
            Action.Verfahren = verfahren.Name;
        }

        /// <summary>
        /// Writes the remark into the booking, not into Action.
        /// </summary>
        public void BemerkungSelected(string val)
        {
            Console.WriteLine("Bemerkung selected: " + val);
            Buchung.Buchungsbemerkung = val;
        }

        /// <summary>
        /// Stored as text in App.DateFormat, the same format ReloadData's date callback uses.
        /// </summary>
        public void BeginDateSelected(DateTime d)
        {
            // set date
            Buchung.Datum = d.ToString(App.DateFormat);
        }

        public void MitarbeiterSelected(List<IEntity> mitarbeiterList)
        {
            _mitarbeiter = mitarbeiterList;
            UpdateMitarbeiterText();
        }
        

        /// <summary>
        /// Single-pick variant: replaces the list with just this member, or empties it for null,
        /// then rebuilds Buchung.Name.
        /// </summary>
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
        /// The area is stored as text built by string concatenation, so its number format follows
        /// the current culture.
        /// </summary>
        public void TeilflaecheSelected(double flaeche)
        {
            Buchung.Flaeche = "" + flaeche;
        }

        /// <summary>
        /// Later fields win: with two fields whose Kultur values are "Weizen" and "Gerste",
        /// Action.Kultur ends as "Gerste", and _schlagArt takes the last field's Art. An empty
        /// Kultur or Sorte on a field leaves the previous value, so a selection where no field has
        /// one keeps what Action had.
        /// </summary>
        private void SchlaegeSelected(List<IEntity> schlaege)
        {

            foreach (ResourceSchlag s in schlaege)
            {
                _schlagArt = s.Art;

                //set kultur and sorte 
                if (!string.IsNullOrEmpty(s.Sorte))           
                    Action.Sorte = s.Sorte;
                if (!string.IsNullOrEmpty(s.Kultur))
                    Action.Kultur = s.Kultur;
            }
            _schlaege = schlaege;
            UpdateSchlagText();
        }


        #endregion

        /// <summary>
        /// Joins staff names with ';' into Buchung.Name; names A and B build "A;B;" and the last
        /// character is dropped, giving "A;B". An empty list gives an empty name, which ReloadData
        /// shows as the select button.
        /// </summary>
        void UpdateMitarbeiterText()
        {
            string mitarbeiterstring = "";
            foreach (ResourceMitarbeiter m in _mitarbeiter)
            {
                mitarbeiterstring += m.Name + ";";
            }
            // remove ";" at the end of string if it exists
            if (mitarbeiterstring.Length > 1)
                mitarbeiterstring = mitarbeiterstring.Remove(mitarbeiterstring.Length - 1);

            Buchung.Name = mitarbeiterstring;
        }


        /// <summary>
        /// Writes the Ident(Rang) list that Init parses back; fields A12 with rank 3 and B4 with
        /// rank 1 give "A12(3);B4(1)".
        /// </summary>
        void UpdateSchlagText()
        {
            string schlagText = "";

            foreach (ResourceSchlag sl in _schlaege)
            {
                schlagText += sl.Ident + "(" + sl.Rang + ");";
                
            }
            // remove ";" at the end of string if it exists
            if (schlagText.Length > 1)
                schlagText = schlagText.Remove(schlagText.Length - 1);

            Buchung.Schlag = schlagText;

            double groesse = 0;
            foreach (ResourceSchlag sl in _schlaege)
            {
                try { groesse += Convert.ToDouble(sl.Groesse); }
                catch (FormatException) { Console.WriteLine("Format expection for schlag size"); }
                 
            }
            Buchung.Groesse = "" + groesse;
        }

        public void SelectFlaeche(string val)
        {
            Console.WriteLine("Flaeche changed: " + val);
            Buchung.Flaeche = (val);
        }
        /// <summary>
        /// Rebuilds every property group from Buchung, Action and the lists and replaces
        /// PropertyGroups entirely, so it must run after any change the page should show.
        /// </summary>
        public override void ReloadData()
        {
            App.AppMode appMode = (Xamarin.Forms.Application.Current as App).Mode;

            PropertyGroups = new ObservableCollection<PropertyGroup>();


            PropertyGroup startProperties = new PropertyGroup("Zeitraum");
            startProperties.Add("Datum", Buchung.Datum, PropertyType.Date, new Command(o => { Buchung.Datum = ((DateTime)o).ToString(App.DateFormat); }));
            startProperties.Add("Beginn", Buchung.Beginn, PropertyType.Time, new Command(s => { BeginTimeSelected((TimeSpan)s); }));
            // In sl_mode no end-time row is shown.
            if (!sl_mode)
            {
                startProperties.Add("Ende", Buchung.Ende, PropertyType.Time, new Command(s => { EndTimeSelected((TimeSpan)s); }));
            }
            PropertyGroups.Add(startProperties);

            PropertyGroup schlagProperties = new PropertyGroup("Schläge");
            string schlagval = Buchung.Schlag;
            // With no fields chosen, a required button asks for them; once chosen, the text row
            // opens the same field picker.
            if (string.IsNullOrEmpty(schlagval))
            {
                Property selectSchlaegeProperty = new Property("", "Schläge auswählen ...", PropertyType.Button, SelectSchlaege);
                selectSchlaegeProperty.IsRequired = true;
                selectSchlaegeProperty.MissingValueErrorMessage = "Kein Schlag gewählt";
                schlagProperties.Add(selectSchlaegeProperty);
            }
            else
            {
                schlagProperties.Add(new Property("Schläge", schlagval, PropertyType.Generic, SelectSchlaege));
                if (appMode == App.AppMode.Wein)
                {
                    schlagProperties.Add("Unterlage", Action.Unterlage ?? "auswählen", PropertyType.Generic, SelectUnterlage);
                }
            }
            PropertyGroups.Add(schlagProperties);

            // Kultur und Sorte
            PropertyGroup kulturenGroup = new PropertyGroup("Kultur");
            // The crop group is filled here but added only when Buchung.Schlag is non-empty, so
            // crop data is entered after fields are chosen.
            kulturenGroup.Add("", "Neue Kultur anlegen ...", PropertyType.Button, AddKultur);
            kulturenGroup.AddRequired("Kultur", Action.Kultur, "auswählen", PropertyType.FormattedGeneric, SelectKultur);
            kulturenGroup.Add("Sorte", Action.Sorte, "auswählen", PropertyType.FormattedGeneric, SelectSorte);
            if (appMode == App.AppMode.Wein)
            {
                // The display text is looked up in PflanzungsArtOptions by the key stored in
                // Verfahren.
                string pflanzArt = Action.PflanzungsArtOptions[Action.Verfahren] as String;
                kulturenGroup.Add("Art der Pflanzung", pflanzArt, PropertyType.Options, SelectPflanzungsArt);
                kulturenGroup.Add("Pflanzgut", ZukaufString(), PropertyType.FormattedGeneric, SelectPflanzgutMenge);
            }
            else
            {
                if (appMode == App.AppMode.Oeko)
                {
                    // Switches are created once and reused, so a toggle made earlier is not reset
                    // to the stored value on a rebuild.
                    if (_genehmigungProperty == null)
                    {
                        _genehmigungProperty = new Property("Ausnahmegenehmigung", Action.Genehmigung, PropertyType.Condition, new Command<bool>((g) =>
                        {
                            Action.Genehmigung = (g) ? "J" : "N";
                        }));
                    }
                    kulturenGroup.Add(_genehmigungProperty);
                    if (_gvoProperty == null)
                    {
                        _gvoProperty = new Property("GVO", Action.GVO, PropertyType.Condition, new Command<bool>((gv) =>
                        {
                            Action.GVO = (gv) ? "J" : "N";
                        }));
                    }
                    kulturenGroup.Add(_gvoProperty);
                    // Herkunft is stored as a code: "O" shows as ökologisch, "K" as konventionell,
                    // anything else as an empty value.
                    string herkunft = "";
                    if (Action.Herkunft == "O")
                        herkunft = "ökologisch";
                    if (Action.Herkunft == "K")
                        herkunft = "konventionell";
                    kulturenGroup.Add("Herkunft", herkunft, "auswählen", PropertyType.Options, SelectHerkunft);

                }
                kulturenGroup.Add("Verfahren", Action.Verfahren, "auswählen", PropertyType.Options, SelectVerfahren);
                kulturenGroup.Add("Beize", Action.Beize, PropertyType.FormattedGeneric, SelectBeize);
                // The dressing amount row appears only once a dressing is named; its unit comes
                // from the first selected PSM record or, when none is loaded, from the stored
                // BEinh.
                if (!string.IsNullOrEmpty(Action.Beize))
                {
                    string beizEinheit = _psm.Count > 0 ? (_psm[0] as ResourcePSM).Einheit : Action.BEinh;
                    Property bmenge = new Property("Menge des Beizmittels", Action.BMenge, PropertyType.Decimal, new Command((v) => { Action.BMenge = (string)v; }));
                    // Numeric rows accept 0 to 99999; their callbacks store the entered value as a
                    // string.
                    bmenge.MinValue = 0; bmenge.MaxValue = 99999;
                    bmenge.DisplayFormat = "{0:###,##0.##} " + beizEinheit;
                    kulturenGroup.Add(bmenge);
                }
                Property koerner = new Property("Körner/m²", Action.Koerner, PropertyType.Decimal, new Command((v) => { Action.Koerner = (string)v; }));
                koerner.MinValue = 0;
                koerner.MaxValue = 99999;
                koerner.DisplayFormat = "{0:###,##0.###}";
                kulturenGroup.Add(koerner);
                Property reihenabstand = new Property("Reihenabstand [cm]", Action.Reihenabstand, PropertyType.Decimal, new Command((v) => { Action.Reihenabstand = (string)v; }));
                reihenabstand.MinValue = 0;
                reihenabstand.MaxValue = 99999;
                reihenabstand.DisplayFormat = "{0:###,##0.###}";
                kulturenGroup.Add(reihenabstand);
                // Bought-in and own seed share one format: the unit from Action.Einheit plus " pro
                // ha" when PROHA is "J", giving for unit kg "{0:###,##0.#} kg pro ha".
                string displayFormat = @"{0:###,##0.#} " + Action.Einheit;
                displayFormat += Action.PROHA == "J" ? " pro ha" : "";
                // Bought-in seed is edited through the quantity page, which also sets the unit;
                // own seed is typed directly.
                Property zukauf = new Property("Zukaufsaatgut", Action.Zukauf, PropertyType.FormattedGenericDecimal, SelectPflanzgutMenge);
                zukauf.MinValue = 0;
                zukauf.MaxValue = 99999;
                zukauf.DisplayFormat = displayFormat;
                kulturenGroup.Add(zukauf);
                Property eigen = new Property("Eigensaatgut", Action.Eigen, PropertyType.Decimal, new Command((v) => { Action.Eigen = (string)v; }));
                eigen.MinValue = 0;
                eigen.MaxValue = 99999;
                eigen.DisplayFormat = displayFormat;
                kulturenGroup.Add(eigen);

                kulturenGroup.Add("Kategorie", Action.Kategorie, "auswählen", PropertyType.Options, SelectKategorie);
                kulturenGroup.Add("Anerkenn.-Nr.", Action.Anerkennung, PropertyType.Text, new Command((v) => { Action.Anerkennung = (string)v; }));
                if (_feldfutterProperty == null)
                {
                    _feldfutterProperty = new Property("Mehrschnittiges Feldfutter", Action.Feldfutter, PropertyType.Condition, new Command<bool>((v) =>
                    {
                        Action.Feldfutter = (v) ? "J" : "N";
                    }));
                }
                kulturenGroup.Add(_feldfutterProperty);
            }
            if (!string.IsNullOrEmpty(Buchung.Schlag))
            {
                PropertyGroups.Add(kulturenGroup);
            }

            // Mitarbeiter
            PropertyGroup mitarbeiterGroup = new PropertyGroup("Mitarbeiter");
            // With an empty Buchung.Name a select button is shown; otherwise one row per staff
            // entity in _mitarbeiter, each opening the staff picker.
            if (string.IsNullOrEmpty(Buchung.Name))
            {
                mitarbeiterGroup.Add("", "Mitarbeiter auswählen ...", PropertyType.Button, SelectMitarbeiter);
            }
            else
            {
                foreach (ResourceMitarbeiter m in _mitarbeiter)
                {
                    mitarbeiterGroup.Add("Mitarbeiter", m.Name, PropertyType.Generic, SelectMitarbeiter);
                }

            }
            PropertyGroups.Add(mitarbeiterGroup);

            PropertyGroup bemerkungenGroup = new PropertyGroup("Bemerkungen");
            bemerkungenGroup.Add("Bemerkung", Buchung.Buchungsbemerkung, "keine", PropertyType.Text, new Command((v) => { BemerkungSelected((string)v); }));
            PropertyGroups.Add(bemerkungenGroup);

        }

        #region Actions        
        /// <summary>
        /// With Ende 09:00, a begin of 10:00 sets Ende to 10:00 as well; with no Ende yet, endTime
        /// equals the new begin and Ende is left unchanged.
        /// </summary>
        public void BeginTimeSelected(TimeSpan ts)
        {
            string tsString = DateUtils.TimeSpanToString(ts);
            // A begin after the end raises the end to it, so the duration never turns negative.
            TimeSpan endTime = string.IsNullOrEmpty(Buchung.Ende) ? ts : TimeSpan.Parse(Buchung.Ende);
            Buchung.Beginn = tsString;
            if (endTime.CompareTo(ts) < 0) Buchung.Ende = tsString;
        }
        public void EndTimeSelected(TimeSpan endTime)
        {
            // Beginn must hold a parseable time. An end before the begin is clamped to it: begin
            // 08:30 with end 08:00 stores 08:30.
            TimeSpan beginTime = TimeSpan.Parse(Buchung.Beginn);
            if (endTime.CompareTo(beginTime) < 0) {
                endTime = beginTime;
            }
            
            Buchung.Ende = DateUtils.TimeSpanToString(endTime);
        }

        /// <summary>
        /// Formats amount, unit and "pro ha" when PROHA is "J"; Eigen "12", Einheit "kg" and PROHA
        /// "N" give "12 kg " with a trailing space. Returns null when no amount is stored.
        /// </summary>
        string EigenString()
        {
            if (!String.IsNullOrEmpty(Action.Eigen))
                return String.Format("{0} {1} {2}", Action.Eigen, Action.Einheit, Action.PROHA == "J" ? "pro ha" : "");
            else
                return null;
        }
        /// <summary>
        /// Same format for the bought-in amount; ReloadData shows it as the Pflanzgut row in Wein
        /// mode.
        /// </summary>
        string ZukaufString()
        {
            if (!String.IsNullOrEmpty(Action.Zukauf))
                return String.Format("{0} {1} {2}", Action.Zukauf, Action.Einheit, Action.PROHA == "J" ? "pro ha" : "");
            else
                return null;
        }
        #endregion
    }
}
