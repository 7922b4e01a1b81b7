using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using Xamarin.Forms;

using ELSA.Services;
using ELSA.Entities;
using ELSA.Entities.Properties;
using ELSA.Entities.Helper;

namespace ELSA.PageModels
{
	/// <summary>
	/// Form for one fertiliser of a booking: fertiliser, quantity, per-hectare flag, status (Oeko),
	/// water amount and remark. The result goes back through SelectionFinished, null for delete.
	/// </summary>
	public class DuengerSelectionPageModel : FormPageModel
	{
		public bool ShouldShowDestroyOpportunity { get; private set; }
		public bool ShouldShowSaveOpportunity { get; private set; }

		protected List<IEntity> _duenger;
		protected IDatabaseService _databaseService { get; set; }
		public DuengerSelection Selection { get; set; }

		public Command<DuengerSelection> SelectionFinished { get; set; }

		private Property _duengerProperty { get; set; }
		private Property _haConditionProperty { get; set; }

		public DuengerSelectionPageModel (IDatabaseService databaseService)
		{
			_databaseService = databaseService;
			Selection = new DuengerSelection ();
			_duenger = new List<IEntity> ();
		}

		/// <summary>
		/// data must be a DuengerSelectionPageModel; its selection and callback are adopted. A
		/// fertiliser already set can be deleted or saved again.
		/// </summary>
		public void Init (object data)
		{
			var model = (DuengerSelectionPageModel)data;
			this.Selection = model.Selection;
			this.SelectionFinished = model.SelectionFinished;

			ShouldShowDestroyOpportunity = Selection.Duenger != null;
			ShouldShowSaveOpportunity = Selection.Duenger != null;

			// The stored fertiliser is found again by name so the list opens with it selected.
			if (Selection.Duenger != null) {
				var name = Selection.Duenger.Name;
				foreach (var v in _databaseService.GetConnection ().Table<ResourceDuenger> ().Where (v => v.Name.Equals (name))) {
					_duenger.Add (v);
				}
			}
		}

		public override void ReloadData ()
		{
			var app = (App)Application.Current;

			this.PropertyGroups = new ObservableCollection<PropertyGroup> ();
			var g = new PropertyGroup ("Dünger auswählen");

			_duengerProperty = new Property ("Dünger", Selection.Duenger != null ? Selection.Duenger.Name : "Dünger auswählen",
				PropertyType.FormattedGeneric);
			g.Add (_duengerProperty);

			var menge = new Property ("Menge", Selection.Menge, PropertyType.Number,
				new Command<string> ((Menge) => Selection.Menge = Menge));
			menge.MinValue = 0;
			menge.MaxValue = 99999;
			if (Selection.Duenger != null) {
				menge.DisplayFormat = "{0} " + Selection.Duenger.Einheit;
			}
			g.Add (menge);

			// The switch state is copied back first so it survives the rebuild below.
			if (_haConditionProperty != null) {
				Selection.PerHa = _haConditionProperty.BoolValue ? "J" : "N";
			}
			_haConditionProperty = new Property ("Per ha", Selection.PerHa, PropertyType.Condition,
				new Command<bool> ((PerHa) => Selection.PerHa = PerHa ? "J" : "N"));
			g.Add (_haConditionProperty);

			if (app.Mode == App.AppMode.Oeko) {
				g.Add ("Status", Selection.Status, PropertyType.Options, SelectStatus);
			}

			var wasser = new Property ("Wassermenge", Selection.Wassermenge, PropertyType.Number,
				new Command<string> ((Wassermenge) => Selection.Wassermenge = Wassermenge));
			wasser.MinValue = 0;
			wasser.MaxValue = 99999;
			g.Add (wasser);

			g.Add ("Bemerkung", Selection.Bemerkung, PropertyType.Text,
				new Command<string> ((Bemerkung) => Selection.Bemerkung = Bemerkung));

			this.PropertyGroups.Add (g);
		}

		/// <summary>
		/// Opens the option picker with StatusOptions and stores the chosen key as Status.
		/// </summary>
		private Command SelectStatus {
			get {
				return new Command (() => {
					IDictionary args = new Hashtable ();
					args.Add (Constants.TitleKey, "Status wählen");
					args.Add (Constants.ValuesKey, Selection.StatusOptions);
					args.Add (Constants.CallbackKey, new Command<string> ((status) => {
						Selection.Status = status;
					}));
					ShowOptionsInUserInterface.Execute (args);
				});
			}
		}

		public override void OnPropertySelected (Property prop)
		{
			if (prop == _duengerProperty) {
				// The list page closes once a fertiliser was picked.
				var duengerListPageModel = new DuengerListPageModel (_databaseService);
				duengerListPageModel.DuengerSelected = new Command<List<IEntity>> ((duenger) => {
					DuengerSelected (duenger);
					if (duenger.Count > 0) {
						PopPageModel ();
					}
				});
				duengerListPageModel.SetSelectedItems (_duenger);
				PushPageModel<DuengerListPageModel> (duengerListPageModel);
			} else if (prop.Type == PropertyType.Options) {
				prop.ValueUpdated.Execute (null);
			} else {
				base.OnPropertySelected (prop);
			}
		}

		public void DuengerSelected (List<IEntity> duengerList)
		{
			_duenger = duengerList;
			Selection.Duenger = duengerList.Count > 0 ? duengerList [0] as ResourceDuenger : null;
			ShouldShowSaveOpportunity = Selection.Duenger != null;
		}

		public override void Destroy ()
		{
			SelectionFinished.Execute (null);
			PopPageModel ();
		}

		public override void Done ()
		{
			Selection.PerHa = _haConditionProperty.BoolValue ? "J" : "N";
			SelectionFinished.Execute (Selection);
			PopPageModel ();
		}
	}
}
