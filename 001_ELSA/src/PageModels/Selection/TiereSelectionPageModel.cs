/*
 * Shows an editable form for choosing an animal type (Tierart) and a count (Anzahl), and reports
 * the result through the SelectionFinished command. Init copies the Selection and the callback
 * from another instance, and ReloadData rebuilds the form from that Selection. Tapping the Tierart
 * row pushes a TiereListPageModel whose callback writes the picked records back through
 * TiereSelected. Done passes the Selection to SelectionFinished, and Destroy passes null, so
 * SelectionFinished must be set first, usually by Init.
 */
using System;
using System.Collections.Generic;
using ELSA.Entities.Helper.Tiere;
using Xamarin.Forms;
using ELSA.Services;
using ELSA.Entities;
using ELSA.Entities.Properties;

namespace ELSA.PageModels.Selection
{
	public class TiereSelectionPageModel : FormPageModel
	{
		public TierSelection Selection { get; set; }

		protected List<IEntity> _tiere;

		public bool ShouldShowDestroyOpportunity { get; private set; }
		public bool ShouldShowSaveOpportunity { get; private set; }

		Property _tierartProperty { get; set; }
		Property _anzahlProperty { get; set; }

		public Command<TierSelection> SelectionFinished { get; set; }

		protected IDatabaseService _databaseService { get; set; }
		public TiereSelectionPageModel(IDatabaseService databaseService)
		{
			_databaseService = databaseService;
			Selection = new TierSelection(0);
			_tiere = new List<IEntity>();
		}

		public void Init(object data)
		{
			// The data must be a TiereSelectionPageModel, or the cast throws; the Selection is
			// taken over by reference, so edits here act on the sender's object.
			var model = (TiereSelectionPageModel)data;
			Selection = model.Selection;
			SelectionFinished = model.SelectionFinished;
			// Destroy is only offered when an animal type was already chosen, that is, when an
			// existing choice is being edited.
			ShouldShowDestroyOpportunity = Selection.Tierart != null;

		}

		public override void ReloadData()
		{

			if (Selection.Tierart != null)
			{
				var tierName = Selection.Tierart.Name;

				// _tiere is filled anew on each reload, so each matching record is listed once.
				_tiere.Clear();
				// Loads every ResourceTiere row with the same Name as the chosen type, so the list
				// page can preselect them.
				foreach (var item in _databaseService.GetConnection().Table<ResourceTiere>().Where(v => v.Name.Equals(tierName)))
					_tiere.Add(item);
				
				ShouldShowSaveOpportunity = true;
			}

			// The form is rebuilt on each reload, which drops any Property objects from before.
			PropertyGroups = new System.Collections.ObjectModel.ObservableCollection<PropertyGroup>();
			var group = new PropertyGroup("Tier auswählen");

			// A null count shows as an empty field, and each edit is written straight into
			// Selection.Anzahl.
			_anzahlProperty = new Property("Anzahl", Selection.Anzahl ?? "", PropertyType.Number, new Command<string>((Anzahl) =>
			{
				Selection.Anzahl = Anzahl;
			}));
			group.Add(_anzahlProperty);

			_tierartProperty = new Property("Tierart",
				Selection.Tierart != null ? Selection.Tierart.Name : "Tierart auswählen",
				PropertyType.FormattedGeneric, null);
			group.Add(_tierartProperty);

			PropertyGroups.Add(group);
		}

		public override void Destroy()
		{
			SelectionFinished.Execute(null);
		}

		public override void Done()
		{
			SelectionFinished.Execute(Selection);
		}

		public override void OnPropertySelected(Property prop)
		{
			if (prop == _tierartProperty)
			{
				var tiereListPageModel = new TiereListPageModel(_databaseService);
				// An empty pick clears the selection but keeps the list page open, while a
				// non-empty pick closes it.
				tiereListPageModel.TiereSelected = new Command<List<IEntity>>((tier) =>
				{
					TiereSelected(tier);
					if (tier.Count > 0)
					{
						PopPageModel();
					}
				});
				// hier werden die gewählten resourceTiere an die nächste Seite übergeben
				tiereListPageModel.SetSelectedItems(_tiere);
				PushPageModel<TiereListPageModel>(tiereListPageModel);
			}
		}


		public void TierSelected(ResourceTiere tier)
		{
			Selection.Tierart = tier;
			// Hier wird immer noch das Tier der Resource Tabelle uebergeben.
			ShouldShowSaveOpportunity = tier != null;
		}

		public void TiereSelected(List<IEntity> tierList)
		{
			_tiere = tierList;
			if (tierList.Count > 0)
			{
				// Only the first record becomes Tierart, but _tiere keeps them all; for [A, B],
				// Tierart is A and both are preselected next time.
				Selection.Tierart = tierList[0] as ResourceTiere;
				ShouldShowSaveOpportunity = tierList[0] != null;
			}
			else
			{
				Selection.Tierart = null;
				ShouldShowSaveOpportunity = false;
			}

		}
	}
}
