/*
 * Edits one employee entry with its start and end time; here the employee, not a machine, decides
 * whether saving is offered. Init takes the selection and the MitarbeiterAdded callback from the
 * page model passed as data, and reads the app's _isEnabled flag. ReloadData uses that flag to
 * build either editable rows or labels. The employee row pushes a list page, whose callback writes
 * the first chosen entry back. Done and Destroy report the selection or null to MitarbeiterAdded
 * before popping the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using ELSA.Services;
using ELSA.Entities.Properties;
using ELSA.Entities;
using ELSA.Entities.Helper;

namespace ELSA.PageModels
{
	public class MitarbeiterSelectionPageModel : FormPageModel
	{
		/// <summary>
		/// True when the page opens on an entry that already names an employee.
		/// </summary>
		public bool ShouldShowDestroyOpportunity { get; private set; }
		/// <summary>
		/// Follows whether an employee is chosen.
		/// </summary>
		public bool ShouldShowSaveOpportunity { get; private set; }

		protected List<IEntity> _mitarbeiter;
		
		protected IDatabaseService _databaseService { get; set; }

		private bool IsReadWrite { get; set; }

		public MitarbeiterSelection MitarbeiterSelection { get; set; }

		private Property _bemerkungProperty { get; set; }
		private Property _mitarbeiterPropery { get; set; }

		public Command<MitarbeiterSelection> MitarbeiterAdded { get; set; }

		public MitarbeiterSelectionPageModel (IDatabaseService databaseService)
		{
			_databaseService = databaseService;
			this.MitarbeiterSelection = new MitarbeiterSelection ();
			_mitarbeiter = new List<IEntity> ();
		}

		public void Init (object data)
		{
			this.IsReadWrite = ((App)Application.Current)._isEnabled;

			var model = (MitarbeiterSelectionPageModel)data;
			this.MitarbeiterAdded = model.MitarbeiterAdded;
			this.MitarbeiterSelection = model.MitarbeiterSelection;	
			this.ShouldShowDestroyOpportunity = (this.MitarbeiterSelection.Mitarbeiter != null);
		}			

		/// <summary>
		/// Fills the list anew with the stored employees matching the current name, so the list page
		/// opens preselected.
		/// </summary>
		public override void ReloadData ()
		{
			// Refilled only when an employee is set, and then every stored employee with that name
			// is preselected; without one, the list keeps the last pick.
			if (MitarbeiterSelection.Mitarbeiter != null) {
				_mitarbeiter.Clear ();
				var name = MitarbeiterSelection.Mitarbeiter.Name;
				foreach (var v in _databaseService.GetConnection ().Table<ResourceMitarbeiter> ()
				         .Where ((v) => v.Name.Equals (name))) {
					_mitarbeiter.Add (v);
				}
			}

			this.PropertyGroups = new ObservableCollection<PropertyGroup> ();

			var selectGroup = new PropertyGroup ("Mitarbeiter auswählen");

			// The employee row is kept in a field only in read-write mode, so OnPropertySelected
			// can recognise it by reference; the label rows of read-only mode open nothing.
			if(IsReadWrite)
			{
				selectGroup.Add ("Beginn", MitarbeiterSelection.Beginn, PropertyType.Time, 
					new Command ((s) => {
						BeginTimeSelected ((TimeSpan)s);
					}));

				// The end row appears only once there is a start value, since both time handlers
				// parse Beginn.
				if (!string.IsNullOrEmpty (MitarbeiterSelection.Beginn)) {
					selectGroup.Add ("Ende", MitarbeiterSelection.Ende, PropertyType.Time, 
						new Command ((s) => {
							EndTimeSelected ((TimeSpan)s);
						}));
				}

				_mitarbeiterPropery = new Property("Mitarbeiter", 
					MitarbeiterSelection.Mitarbeiter != null ? MitarbeiterSelection.Mitarbeiter.Name : "Mitarbeiter auswählen",
					PropertyType.FormattedGeneric);
				
				selectGroup.Add (_mitarbeiterPropery);
			}
			else
			{
				selectGroup.Add ("Beginn", MitarbeiterSelection.Beginn, PropertyType.SimpleLabelText, null);
				if (!string.IsNullOrEmpty (MitarbeiterSelection.Beginn)) {
					selectGroup.Add ("Ende", MitarbeiterSelection.Ende, PropertyType.SimpleLabelText, null);
				}
				selectGroup.Add("Mitarbeiter", MitarbeiterSelection.Mitarbeiter != null ? MitarbeiterSelection.Mitarbeiter.Name : "Mitarbeiter auswählen", PropertyType.SimpleLabelText);
			}

			this.PropertyGroups.Add (selectGroup);

			this.UpdatePageToolbar.Execute(null);
		}

		public override void Destroy ()
		{
			// Null signals the caller to remove the entry; the callback runs before the pop.
			MitarbeiterAdded.Execute(null);
			PopPageModel ();
		}

		public override void Done ()
		{
			MitarbeiterAdded.Execute(MitarbeiterSelection);
			PopPageModel ();
		}

		public override void OnPropertySelected (Property prop)
		{
			if (prop == _mitarbeiterPropery) {
				// The list page stays open while the choice is empty or null; a pick of at least
				// one employee closes it.
				var selectionChangedCommand = new Command<List<IEntity>> ((List<IEntity> mitarbeiter) => 
					{
						MitarbeiterSelected(mitarbeiter);
						if (mitarbeiter != null && mitarbeiter.Count > 0) {
							PopPageModel();
						}
					});

				var mitarbeiterListPageModel = new MitarbeiterListPageModel (_databaseService);
				mitarbeiterListPageModel.MitarbeitersSelected = selectionChangedCommand;
				// Preselection comes from the list seeded in ReloadData or returned by the last
				// pick.
				mitarbeiterListPageModel.SetSelectedItems (_mitarbeiter);
				this.PushPageModel<MitarbeiterListPageModel> (mitarbeiterListPageModel);
				return;
			}
		}

		public void MitarbeiterSelected(List<IEntity> mitarbeiterList)
		{
			_mitarbeiter = mitarbeiterList;

			// A non-empty list enables saving; the first entry becomes the employee through an as
			// cast.
			ShouldShowSaveOpportunity = mitarbeiterList.Count > 0;

			if (mitarbeiterList.Count > 0) {
				MitarbeiterSelection.Mitarbeiter = mitarbeiterList [0] as ResourceMitarbeiter;
			} else {
				MitarbeiterSelection.Mitarbeiter = null;
			}			
		}

		public void BeginTimeSelected (TimeSpan ts)
		{
			var formatted = Utils.DateUtils.TimeSpanToString (ts);

			// The old start is read before it is overwritten so that the end keeps the old length,
			// e.g. 13:00–15:30 moved to 14:00 ends at 16:30; with no end, the entry lasts one
			// hour.
			var alterBeginn = TimeSpan.Parse (this.MitarbeiterSelection.Beginn);
			// Must be stored before EndTimeSelected runs, because that method clamps against the
			// stored Beginn.
			this.MitarbeiterSelection.Beginn = formatted;

			if (string.IsNullOrEmpty (this.MitarbeiterSelection.Ende)) {
				EndTimeSelected (ts.Add(new TimeSpan (1, 0, 0)));
			} else {
				var diff = TimeSpan.Parse (MitarbeiterSelection.Ende) - alterBeginn;
				EndTimeSelected (ts.Add(diff));
			}

			ShouldShowSaveOpportunity = MitarbeiterSelection.Mitarbeiter != null;
		}

		public void EndTimeSelected (TimeSpan endTime)
		{
			var beginn = TimeSpan.Parse (this.MitarbeiterSelection.Beginn);

			// An end earlier than the start is raised to the start, e.g. 12:00 against a start of
			// 13:00 becomes 13:00.
			if (endTime.CompareTo (beginn) < 0) {
				endTime = beginn;
			}

			this.MitarbeiterSelection.Ende = Utils.DateUtils.TimeSpanToString (endTime);

			// Saving depends on the employee, not on the times.
			ShouldShowSaveOpportunity = MitarbeiterSelection.Mitarbeiter != null;
		}
	}
}
