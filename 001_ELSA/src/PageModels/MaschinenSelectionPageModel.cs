/*
 * Edits one machine entry: its start and end time, machine, employee and remark, all held in a
 * MaschinenSelection. Init takes the selection and the MaschineAdded callback from the page model
 * passed as data. ReloadData then rebuilds the form, either as editable rows or as plain labels,
 * depending on the app's _isEnabled flag that Init reads. Choosing the machine or employee row
 * pushes a list page, and that page's callback writes the first chosen entry back into the
 * selection. Done hands the selection to MaschineAdded and Destroy hands it null, and both then
 * leave the page.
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
	public class MaschinenSelectionPageModel : FormPageModel
	{
		/// <summary>
		/// True when the page opens on an entry that already has a machine.
		/// </summary>
		public bool ShouldShowDestroyOpportunity { get; private set; }
		/// <summary>
		/// Each setter in this class derives it from whether a machine is set.
		/// </summary>
		public bool ShouldShowSaveOpportunity { get; private set; }

		/// <summary>
		/// Entities handed to the list pages as their preselection; replaced by the list each
		/// picker returns.
		/// </summary>
		protected List<IEntity> _mitarbeiter;
		protected List<IEntity> _maschinen;
		protected IDatabaseService _databaseService { get; set; }
		public MaschinenSelection MaschinenSelection { get; set; }
		private bool IsReadWrite { get; set; }

		private Property _bemerkungProperty { get; set; }
		private Property _maschineProperty { get; set; }
		private Property _mitarbeiterPropery { get; set; }
		
		public Command<MaschinenSelection> MaschineAdded { get; set; }

		public MaschinenSelectionPageModel (IDatabaseService databaseService)
		{
			_databaseService = databaseService;
			this.MaschinenSelection = new MaschinenSelection ();
			_mitarbeiter = new List<IEntity> ();
			_maschinen = new List<IEntity> ();
		}

		public void Init (object data)
		{
			// Read on each opening; ReloadData uses it to choose between editable rows and labels.
			// In read-only mode the picker fields stay unassigned, so OnPropertySelected matches
			// none of the label rows.
			this.IsReadWrite = ((App)Application.Current)._isEnabled;
		
			// The data is another page model of this type; only its selection and callback are
			// taken over.
			var model = (MaschinenSelectionPageModel)data;
			this.MaschinenSelection = model.MaschinenSelection;
			this.MaschineAdded = model.MaschineAdded;

			ShouldShowDestroyOpportunity = (this.MaschinenSelection.Maschine != null);
		}

		/// <summary>
		/// Seeds the picker lists with stored resources whose name matches the current selection,
		/// so the list pages open with it preselected. The lists are filled anew on each reload.
		/// </summary>
		public override void ReloadData ()
		{
			// Refilled only when an employee is set; otherwise the list keeps what the last pick
			// stored.
			if (MaschinenSelection.Mitarbeiter != null) {
				_mitarbeiter.Clear ();
				// Matching is by name, so every stored employee with the same name is preselected.
				var name = MaschinenSelection.Mitarbeiter.Name;
				foreach (var v in _databaseService.GetConnection ().Table<ResourceMitarbeiter> ()
					.Where ((v) => v.Name.Equals (name))) {
					_mitarbeiter.Add (v);
				}
			}

			if (MaschinenSelection.Maschine != null) {
				_maschinen.Clear ();
				var maschinenName = MaschinenSelection.Maschine.Name;
				foreach (var v in _databaseService.GetConnection ().Table<ResourceMaschine> ()
					.Where ((v) => v.Name.Equals (maschinenName))) {
					_maschinen.Add (v);
				}
			}

			this.PropertyGroups = new ObservableCollection<PropertyGroup> ();

			var selectGroup = new PropertyGroup ("Maschine auswählen");

			// Read-write mode gets an editable time row; read-only mode shows the same value as a
			// label.
			if(IsReadWrite)
			{
				selectGroup.Add ("Beginn", MaschinenSelection.Beginn, PropertyType.Time, 
					new Command ((s) => {
						BeginTimeSelected ((TimeSpan)s);
					}));
			}
			else
			{
				selectGroup.Add ("Beginn", MaschinenSelection.Beginn, PropertyType.SimpleLabelText, null);
			}

			// Ende is offered only once Beginn has a value, because both time handlers parse
			// Beginn with TimeSpan.Parse, which throws on an empty string.
			if (!string.IsNullOrEmpty (MaschinenSelection.Beginn)) {
				if(IsReadWrite)
				{
					selectGroup.Add ("Ende", MaschinenSelection.Ende, PropertyType.Time, 
						new Command ((s) => {
							EndTimeSelected ((TimeSpan)s);
						}));
				}
				else
				{
					selectGroup.Add ("Ende", MaschinenSelection.Ende, PropertyType.SimpleLabelText, null);
				}
			}

			if(IsReadWrite)
			{
				// The row shows a prompt when nothing is chosen; OnPropertySelected recognises it
				// by reference, which is why it is kept in a field.
				_maschineProperty =	new Property("Maschine", 
					MaschinenSelection.Maschine != null ? MaschinenSelection.Maschine.Name : "Maschine auswählen", 
					PropertyType.FormattedGeneric);

				selectGroup.Add (_maschineProperty);

				_mitarbeiterPropery = new Property("Mitarbeiter", 
					MaschinenSelection.Mitarbeiter != null ? MaschinenSelection.Mitarbeiter.Name : "Mitarbeiter auswählen", 
					PropertyType.FormattedGeneric);
				
				selectGroup.Add (_mitarbeiterPropery);

				// Editing the remark also re-evaluates the save flag, so a remark change on an
				// entry with a machine can be saved.
				_bemerkungProperty = new Property("Bemerkung", 
					MaschinenSelection.Bemerkung ?? "", PropertyType.Text, 
					new Command<string>((Bemerkung) => 
					{ 
						MaschinenSelection.Bemerkung = Bemerkung;
						ShouldShowSaveOpportunity = MaschinenSelection.Maschine != null;
					}));

				selectGroup.Add (_bemerkungProperty);
			}
			else
			{
				selectGroup.Add("Maschine", MaschinenSelection.Maschine != null ? MaschinenSelection.Maschine.Name : "Maschine auswählen", PropertyType.SimpleLabelText);
				selectGroup.Add("Mitarbeiter", MaschinenSelection.Mitarbeiter != null ? MaschinenSelection.Mitarbeiter.Name : "Mitarbeiter auswählen", PropertyType.SimpleLabelText);
				selectGroup.Add("Bemerkung", MaschinenSelection.Bemerkung ?? "", PropertyType.SimpleLabelText);
			}

			this.PropertyGroups.Add (selectGroup);

			this.UpdatePageToolbar.Execute(null);
		}

		public override void Destroy ()
		{
			// Null tells the caller to drop the entry; the callback runs before the page is
			// popped.
			MaschineAdded.Execute(null);
			PopPageModel ();
		}
			
		public override void Done ()
		{
			// Passes the edited selection back to the command taken over in Init.
			MaschineAdded.Execute(MaschinenSelection);
			PopPageModel ();
		}

		public override void OnPropertySelected (Property prop)
		{
			if (prop == _maschineProperty) {
				// The list page reports every change, but the page is popped only when at least
				// one machine was chosen, so an empty choice keeps the list open.
				var selectionChangedCommand = new Command<List<IEntity>> ((List<IEntity> maschine) => 
					{
						MaschinenSelected (maschine);
						if(maschine.Count > 0) {
							PopPageModel();
						}
					});

				var maschineListPageModel = new MaschineListPageModel (_databaseService);
				maschineListPageModel.MaschinenSelected = selectionChangedCommand;
				// Preselects the entries seeded in ReloadData or returned by the last pick.
				maschineListPageModel.SetSelectedItems (_maschinen);
				this.PushPageModel<MaschineListPageModel> (maschineListPageModel);
				return;
			} 

			if (prop == _mitarbeiterPropery) {
				var selectionChangedCommand = new Command<List<IEntity>> ((List<IEntity> mitarbeiter) => 
					{
						MitarbeiterSelected(mitarbeiter);
						if (mitarbeiter != null && mitarbeiter.Count > 0) {
							PopPageModel();
						}
					});

				var mitarbeiterListPageModel = new MitarbeiterListPageModel (_databaseService);
				mitarbeiterListPageModel.MitarbeitersSelected = selectionChangedCommand;
				mitarbeiterListPageModel.SetSelectedItems (_mitarbeiter);
				this.PushPageModel<MitarbeiterListPageModel> (mitarbeiterListPageModel);
				return;
			}
		}

		public void MitarbeiterSelected(List<IEntity> mitarbeiterList)
		{
			_mitarbeiter = mitarbeiterList;
			if (mitarbeiterList.Count > 0) {
				// The first entry wins; an entry of another type becomes null through the as cast.
				MaschinenSelection.Mitarbeiter = mitarbeiterList [0] as ResourceMitarbeiter;
			} else {
				MaschinenSelection.Mitarbeiter = null;
			}

			// The save option depends on the machine, not on the employee.
			ShouldShowSaveOpportunity = MaschinenSelection.Maschine != null;

			UpdateMitarbeiterText ();
		}

		public void MaschineSelected(ResourceMaschine maschine)
		{
			MaschinenSelection.Maschine = maschine;
			ShouldShowSaveOpportunity = MaschinenSelection.Maschine != null;
		}

		/// <summary>
		/// Takes the first entry as the machine. Clearing the machine also takes the save option
		/// away, because an entry needs its machine.
		/// </summary>
		public void MaschinenSelected(List<IEntity> maschinenList)
		{
			_maschinen = maschinenList;
			if (maschinenList.Count > 0) {
				// The as cast yields null for a non-machine entry, and the flag then turns false.
				MaschinenSelection.Maschine = maschinenList [0] as ResourceMaschine;
				ShouldShowSaveOpportunity = MaschinenSelection.Maschine != null;
			} else {
				MaschinenSelection.Maschine = null;
				ShouldShowSaveOpportunity = false;
			}
		}

		public void BeginTimeSelected (TimeSpan ts)
		{
			var formatted = Utils.DateUtils.TimeSpanToString (ts);

			// The old start is read before it is overwritten, because the entry's length is
			// measured from it.
			var alterBeginn = TimeSpan.Parse (this.MaschinenSelection.Beginn);
			// Beginn is stored before EndTimeSelected runs, since that method clamps against the
			// stored Beginn.
			this.MaschinenSelection.Beginn = formatted;

			// With no end yet, the entry defaults to one hour, e.g. start 08:00 gives end 09:00.
			// Otherwise the old length is kept, e.g. 08:00–10:00 moved to 09:00 becomes
			// 09:00–11:00.
			if (string.IsNullOrEmpty (this.MaschinenSelection.Ende)) {
				EndTimeSelected (ts.Add(new TimeSpan (1, 0, 0)));
			} else {
				var diff = TimeSpan.Parse (MaschinenSelection.Ende) - alterBeginn;
				EndTimeSelected (ts.Add(diff));
			}

			ShouldShowSaveOpportunity = MaschinenSelection.Maschine != null;
		}

		public void EndTimeSelected (TimeSpan endTime)
		{
			var beginn = TimeSpan.Parse (this.MaschinenSelection.Beginn);

			// An end before the start is clamped to the start, e.g. end 07:30 with start 08:00 is
			// stored as 08:00.
			if (endTime.CompareTo (beginn) < 0) {
				endTime = beginn;
			}

			this.MaschinenSelection.Ende = Utils.DateUtils.TimeSpanToString (endTime);

			ShouldShowSaveOpportunity = MaschinenSelection.Maschine != null;			
		}

		private void UpdateMitarbeiterText()
		{			
			// Joins the chosen names with ';' and strips the trailing separator, e.g. 'A;B;'
			// becomes 'A;B'; with no employees the text stays empty.
			var text = "";
			foreach(ResourceMitarbeiter m in _mitarbeiter)
			{				
				text += m.Name + ";";
			}
			if(text.Length > 1) {
				text = text.Remove(text.Length - 1);
			}
		}
	}
}
