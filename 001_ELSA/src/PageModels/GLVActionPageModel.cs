/*
 * Edits one ActionGLV record and the ActionBuchung it belongs to through a list of grouped
 * properties. Init picks the Buchung: with no data it resumes the last TMP Buchung for
 * ActionGLV.DBKEY, otherwise it defers to the base class. It then loads the matching ActionGLV and
 * ResourceVerfahren rows and calls ReloadData, whose property commands write edits back into
 * Buchung and Action. The selection commands push list page models and get the chosen items back
 * through callbacks. Done promotes the status and saves both records, writing the Buchung before
 * the ActionGLV that references it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using ELSA.Entities;
using ELSA.Entities.Properties;
using ELSA.Services;

using Acr.UserDialogs;

using Xamarin.Forms;

namespace ELSA.PageModels
{
	public class GLVActionPageModel : ActionPageModel
	{				
		/// <summary>
		/// The ActionGLV row linked to Buchung through BuchungId; after Init it is never null,
		/// because a fresh instance is created when no stored row matches.
		/// </summary>
		private ActionGLV Action { get; set; }

		/// <summary>
		/// Currently chosen ResourceVerfahren entries, handed to VerfahrenListPageModel as its
		/// preselection.
		/// </summary>
		protected List<IEntity> _verfahren;

		public GLVActionPageModel(IDatabaseService dataService) : base (dataService)
		{
			// The list has to exist before Init appends the stored Verfahren rows to it.
			ResetBasicData();
		}

		public override void Init(Object data){
		
			if(data == null) {

				// Edit last Buchung if existing
				var q = _dataService.GetConnection().Table<ActionBuchung>().Where(v => v.Status.Equals("TMP") && v.Taetigkeit == ActionGLV.DBKEY);
				// Keeps whichever row the query yields last, so with several TMP rows only that
				// one is resumed.
				ActionBuchung lastBuchung = null;
				foreach(var o in q) {
					lastBuchung = o;
				}
				if(lastBuchung!=null){	// found last buchung?
					_InitWithBuchung(lastBuchung);
				}else{					
					base.Init (data);
				}

			} else {
				base.Init(data);
			}

			// A new ActionBuchung is keyed with ActionGLV.DBKEY; an existing one is joined to its
			// ActionGLV by BuchungID, using the first match.
			if(Buchung==null){
				Buchung = new ActionBuchung (ActionGLV.DBKEY);
			}else{	// with Schlag info
				var q = _dataService.GetConnection ().Table<ActionGLV>().Where(v => v.BuchungId == Buchung.BuchungID);
				if(q.Count() > 0){
					Action = q.First ();
				}

			}
			if (Action == null) {
				Action = new ActionGLV ();
			}
			// Appends every ResourceVerfahren whose Name equals the Action's stored Verfahren, so
			// the picker opens with it preselected.
			var verfahrenName = Action.Verfahren;
            foreach (ResourceVerfahren v in _dataService.GetConnection().Table<ResourceVerfahren>().Where(v => v.Name.Equals(verfahrenName)))
            {
                _verfahren.Add(v);
            }


			// Must run last, because the property groups read both Buchung and Action.
			ReloadData ();
		}

		private void ResetBasicData()
		{
			_verfahren = new List<IEntity>();
		}

		public override void ResetBuchungToDefault()
		{			
			base.ResetBuchungToDefault();
			// Deletes the stored ActionGLV by its current ID before replacing it with an unsaved
			// instance and clearing the Verfahren selection.
			_dataService.DeleteItem<ActionGLV>(Action.ID);
			Action = new ActionGLV();
			ResetBasicData();
		}

		public override void Done(){
		

			// Only TMP becomes NEU; any other status is saved unchanged, and the save happens
			// before the page is left.
			if(Buchung.Status=="TMP"){
				Buchung.Status = "NEU";
			}

			SaveItem ();
			PopPageModel ();
		}

		public override void SaveItem ()
		{
			try { 
				// The Buchung is saved before its BuchungID and Schlag are copied onto the Action,
				// so the ActionGLV row points at the stored Buchung.
				Buchung.UpdateDauer();
				_dataService.SaveItem<ActionBuchung> (Buchung);							
				Action.Buchung = Buchung;
				Action.BuchungId = Buchung.BuchungID;
				Action.Schlag = Buchung.Schlag;
				_dataService.SaveItem<ActionGLV>(Action);

			} catch (SQLite.Net.SQLiteException sqlEx) {
				Console.WriteLine ("Message: " + sqlEx);
				_message = sqlEx.ToString ();
				DisplayError.Execute (_message);
			}
		}

		string _message;
		/// <summary>
		/// Builds a new Command on each access; it reads _message when executed, so _message must
		/// be set first.
		/// </summary>
		Command DisplayError{
			get {
				return new Command (() => {
					AlertConfig alert = new AlertConfig();
					alert.Message = _message;
					alert.Title = "Es ist ein Fehler beim Speichern des Datensatzes in der Datenbank aufgetreten:";
					Acr.UserDialogs.UserDialogs.Instance.Alert(alert);				
				});
			}
		}


		/// <summary>
		/// The list page is popped only when at least one Mitarbeiter was chosen; an empty or null
		/// selection leaves it open.
		/// </summary>
		public Command SelectMitarbeiter{
			get { return new Command (() => {
				var vm = new MitarbeiterListPageModel(_dataService);
				vm.MitarbeitersSelected = new Command<List<IEntity>>((List<IEntity> mitarbeiter) => {	// Callback after selection
						MitarbeiterSelected(mitarbeiter);
						if(mitarbeiter!=null && mitarbeiter.Count>0){						
							PopPageModel();
						}
					});
                vm.SetSelectedItems(_mitarbeiter);
                this.PushPageModel<MitarbeiterListPageModel>(vm);
			});}
		}

		public Command SelectVerfahren{
			get { return new Command (() => {
				var vm = new VerfahrenListPageModel(_dataService);
				vm.VerfahrensSelected = new Command<List<IEntity>>((List<IEntity> verfahren) => {	// Callback after selection
					VerfahrensSelected(verfahren);
					if(verfahren.Count>0){						
						PopPageModel();
					}
				});
                vm.SetSelectedItems(_verfahren);
                this.PushPageModel<VerfahrenListPageModel>(vm);
			});}
		}
        

        /// <summary>
        /// Mode is read when the getter runs; the list allows several Gruenland entries, enables
        /// the status filter only in Oeko mode, and its callback does not pop the page.
        /// </summary>
        Command SelectSchlaege
        {
            get
            {
				var mode = (Application.Current as App).Mode;

                return new Command(() => {
                    var vm = new SchlagListPageModel(_dataService);                    
                    vm.AllowsMultiSelection = true;
                    vm.TypeFilter = SchlagListPageModel.SchlagType.Gruenland;                    
                    vm.SchlaegeSelected = new Command<List<IEntity>>((List<IEntity> schlaege) => { // Callback after selection
                        SchlaegeSelected(schlaege);
                    });
					vm.EnableStatusFilter = mode == App.AppMode.Oeko;
                    vm.SetSelectedItems(_schlaege);
                    PushPageModel<SchlagListPageModel>(vm);
                });
            }
        }

		public void DateSelected(DateTime d)
		{
			Console.WriteLine ("Date selected: " + d.ToString (App.DateFormat));
			Buchung.Datum = d.ToString (App.DateFormat);
		}
				

		void MengeSelected(string str){
			Action.Menge = str;
		}
		
		public void MitarbeiterSelected(List<IEntity> mitarbeiterList){
			_mitarbeiter = mitarbeiterList;
			UpdateMitarbeiterText ();
		}

		public void TeilflaecheSelected(double flaeche){
			Buchung.Flaeche = ""+flaeche;
		}

		void SchlaegeSelected(List<IEntity> schlaege)
		{
			// Builds "Ident(Rang)" entries joined by semicolons: Idents A and B with Rang 1 and 2
			// give "A(1);B(2)" once the trailing semicolon is removed.
			var schlagText = "";
			foreach(ResourceSchlag s in schlaege) {
				Console.WriteLine ("Schlag selected: " + s.Name);
				schlagText = schlagText + s.Ident + "(" + s.Rang + ");";
			}

			_schlaege = schlaege;

			if(schlagText.Length>1){
				schlagText = schlagText.Remove (schlagText.Length - 1);
			}
			Buchung.Schlag = schlagText;

			var totalSize = 0.0; //hectar
			foreach(ResourceSchlag s in _schlaege){			
				totalSize += Convert.ToDouble(s.Groesse);
			}
			Buchung.Groesse = ""+totalSize;
		}

		void VerbesserungSelected(string str){
			Action.Verbesserung = str;
		}

		public void VerfahrensSelected(List<IEntity> verfahrenList){
			_verfahren = verfahrenList;

			// Only the first entry's Name is stored; an empty list clears Verfahren to null.
			if (verfahrenList.Count > 0) {
				Action.Verfahren = (verfahrenList[0] as ResourceVerfahren).Name;
			} else {
				Action.Verfahren = null;
			}
		}

		public void VerfahrenSelected(ResourceVerfahren v){			
			Action.Verfahren = v.Name;
		}

		public override void OnPropertySelected(Property property)
		{
			switch(property.Type)
			{			
				case PropertyType.Generic:
				case PropertyType.Date:
				case PropertyType.List:
				case PropertyType.ListMulti:
				{
					// These types forward the selection to ValueUpdated with a null parameter, and
					// only when it can execute; every other type goes to the base handling.
					if(property.ValueUpdated != null && property.ValueUpdated.CanExecute(null))
					property.ValueUpdated.Execute(null);
				}
				break;
				default:
					base.OnPropertySelected(property);
				break;
			}
		}



		public void SelectFlaeche(string val){
			Console.Out.WriteLine ("Flaeche changed: " + val);
			Buchung.Flaeche = val;
		}

		public override void ReloadData()
		{
			var mode = (Xamarin.Forms.Application.Current as App).Mode;

			// Every call rebuilds all groups from scratch from the current Buchung and Action.
			PropertyGroups = new ObservableCollection<PropertyGroup>();

			var timeSection = new PropertyGroup ("Zeitraum");
			timeSection.Add ("Datum", Buchung.Datum, PropertyType.Date, new Command (dt => {
				Buchung.Datum = ((DateTime)dt).ToString(App.DateFormat);
			}));
			timeSection.Add ("Beginn", Buchung.Beginn, PropertyType.Time, new Command (s => {
				BeginTimeSelected((TimeSpan)s);
			}));
			// The Ende row is left out entirely while sl_mode is set.
			if(!sl_mode) timeSection.Add ("Ende", Buchung.Ende, PropertyType.Time, new Command (s => {
				EndTimeSelected((TimeSpan)s);
			}));
			PropertyGroups.Add (timeSection);


			var locationGroup = new PropertyGroup ("Schläge");
			var slag = Buchung.Schlag;
			// An empty Schlag shows a required button whose missing-value message is "Kein Schlag
			// gewählt".
			if(String.IsNullOrEmpty(slag)) {
				var schlagProperty = new Property("", "Schläge auswählen ...", PropertyType.Button, SelectSchlaege);
				schlagProperty.IsRequired = true; 
				schlagProperty.MissingValueErrorMessage = "Kein Schlag gewählt";
				locationGroup.Add(schlagProperty);
			} else {
				locationGroup.Add ("Schläge", slag, PropertyType.Generic, SelectSchlaege);
			}


			// Teilfläche is a percentage from 1 to 100, shown as "{0} %".
			var property = new Property ("Teilfläche", Buchung.Flaeche, PropertyType.Number, new Command (v => {
				SelectFlaeche ((string)v);
			}));
            property.DisplayFormat = "{0} %";
		    property.MinValue = 1;
            property.MaxValue = 100;
            if (!String.IsNullOrEmpty(Buchung.Schlag)){ // display only if a field is defined, else it is 0 and makes no sense at all
                locationGroup.Add(property);
            }

            PropertyGroups.Add (locationGroup);
			
			var mitarbeiterGroup = new PropertyGroup ("Mitarbeiter");
			var mitarbeiter = Buchung.Name;
			if(String.IsNullOrEmpty(mitarbeiter)) {
				mitarbeiterGroup.Add ("", "Mitarbeiter auswählen ...", PropertyType.Button , SelectMitarbeiter);
			} else {
				mitarbeiterGroup.Add ("Mitarbeiter", mitarbeiter, PropertyType.Generic , SelectMitarbeiter);
			}
			PropertyGroups.Add (mitarbeiterGroup);

            var verbesserungGroup = new PropertyGroup ("Verbesserung / Nachsaat");
			verbesserungGroup.Add("Verbesserung", Action.Verbesserung, PropertyType.Text, new Command (v => {
				VerbesserungSelected ((string)v);
			}));

			// A null Menge is displayed as "0"; accepted values range from 0 to 99999.
			property = new Property ("Menge [kg/ha]", Action.Menge ?? "0", PropertyType.Decimal, new Command (v => {
				Action.Menge = (string)v;
			}));
			property.MinValue = 0;
			property.MaxValue = 99999;
			property.DisplayFormat = "{0:###,##0.##}";
			verbesserungGroup.Add (property);

			verbesserungGroup.Add ("Bemerkung", Buchung.TaetBemerkung, PropertyType.Text, new Command<string> (v => {
				Buchung.TaetBemerkung = v;
			}));
			PropertyGroups.Add (verbesserungGroup);

			// The Pflege group, with its second remark and Verfahren picker, appears only outside
			// Oeko mode.
			if(mode != App.AppMode.Oeko){
				var pflegeGroup = new PropertyGroup("Pflege");
				pflegeGroup.Add("Bemerkung", Buchung.TaetBemerkung2, PropertyType.Text, new Command<string>(v => {
					Buchung.TaetBemerkung2 = v;
				}));
				if (Action.Verfahren != null){
					pflegeGroup.Add("Verfahren", Action.Verfahren, PropertyType.Generic, SelectVerfahren);
				} else {
					pflegeGroup.Add("", "Verfahren auswählen ...", PropertyType.Button, SelectVerfahren);
				}

				PropertyGroups.Add (pflegeGroup);
			}

		}

		public void BeginTimeSelected(TimeSpan ts){
			var newTS = ELSA.Utils.DateUtils.TimeSpanToString (ts);		
			// A begin after the end raises the end to it, so the duration never turns negative.
			TimeSpan endTime = string.IsNullOrEmpty(Buchung.Ende) ? ts : TimeSpan.Parse(Buchung.Ende);
			Buchung.Beginn = newTS;
			if (endTime.CompareTo(ts) < 0) Buchung.Ende = newTS;
		}

		public void EndTimeSelected(TimeSpan endTime){
			TimeSpan startTime = TimeSpan.Parse(Buchung.Beginn);
			// An end before the begin is clamped to it: 07:30 with begin 08:00 is stored as 08:00.
			if (endTime.CompareTo(startTime) < 0) {
				endTime = startTime;
			}

			Buchung.Ende = ELSA.Utils.DateUtils.TimeSpanToString (endTime);
		}


		void UpdateMitarbeiterText(){
			var nameText = "";
			// Joins the chosen names with semicolons and drops the trailing one, so "Anna;Ben;"
			// becomes "Anna;Ben".
			foreach(ResourceMitarbeiter m in _mitarbeiter) {
				nameText = nameText + m.Name + ";";				
			}
			if(nameText.Length>1){
				nameText = nameText.Remove (nameText.Length - 1);
			}
			Buchung.Name = nameText;
		}

	}
}
