/*
 * Asks for a quantity, its unit and a per-ha flag, editing a MengeSelection taken from the calling
 * page model in Init. ReloadData rebuilds the form, and the unit row opens an options dialog
 * through ShowOptionsInUserInterface. Done writes the per-ha flag as "J" or "N", then passes the
 * selection to SelectionFinished and leaves the page.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using Xamarin.Forms;

using ELSA.Services;
using ELSA.Entities.Properties;
using ELSA.Entities.Helper;

namespace ELSA.PageModels
{
	public class MengeSelectionPageModel : FormPageModel
	{
		public bool ShouldShowSaveOpportunity { get; private set; }

		public Command<MengeSelection> SelectionFinished { get; set; }

		protected IDatabaseService _databaseService { get; set; }
		public MengeSelection Selection { get; set; }

		private Property _haConditionProperty { get; set; }
		private Property _mengeProperty { get; set; }
		private Property _einheitProperty;

		public MengeSelectionPageModel (IDatabaseService databaseService)
		{
			_databaseService = databaseService;
			Selection = new MengeSelection ();
		}

		public void Init(object data)
		{
			var model = (MengeSelectionPageModel)data;
			// A null selection in the source keeps the empty one made in the constructor, so
			// ReloadData can read its fields.
			this.Selection = model.Selection ?? this.Selection;
			this.SelectionFinished = model.SelectionFinished;
		}

		public override void ReloadData ()
		{
			this.PropertyGroups = new ObservableCollection<PropertyGroup> ();

			var app = (App)Application.Current;

			var g = new PropertyGroup (app.StringManager.Value ("Menge eingeben", app.Mode));
			// A missing quantity shows as "0"; the entered value is stored as a string.
			_mengeProperty = new Property("Menge", this.Selection.Menge ?? "0", PropertyType.Decimal, 
				new Command<string>((Menge) => {
					this.Selection.Menge = Menge;
				})
			);
			_mengeProperty.MinValue = 0;
			_mengeProperty.MaxValue = 99999;
			// Groups thousands and keeps up to two decimals, e.g. 1234.567 shows as 1,234.57 under
			// comma grouping, and 0 shows as 0.
			_mengeProperty.DisplayFormat = "{0:###,##0.##}";
			g.Add(_mengeProperty);

			if (app.Mode == App.AppMode.Agrar) {
				_einheitProperty = new Property("Einheit", this.Selection.Einheit, 
					PropertyType.Options, SelectEinheit);
			} else {
				_einheitProperty = new Property("Einheit", this.Selection.Einheit, 
					PropertyType.Options, SelectEinheit);
			}

			g.Add(_einheitProperty);

			// On a rebuild, the previous row's toggle state is first copied into the selection, so
			// the new row starts from what was last set.
			if (_haConditionProperty != null) {
				this.Selection.PerHa = _haConditionProperty.BoolValue ? "J" : "N";
			}

			_haConditionProperty = new Property("Per ha", this.Selection.PerHa, PropertyType.Condition, 
				new Command<Boolean>((PerHa) => {
					this.Selection.PerHa = PerHa ? "J" : "N";
				}));

			g.Add (_haConditionProperty);
		
			this.PropertyGroups.Add (g);
		}

		/// <summary>
		/// A new command is built on each read; the dialog gets a title, the selection's unit
		/// options and a callback that stores the picked unit.
		/// </summary>
		private Command SelectEinheit {
			get {
				return new Command (() => {
					IDictionary args = new Hashtable ();
					args.Add (Constants.TitleKey, "Einheit wählen");
					args.Add (Constants.ValuesKey, this.Selection.EinheitOptions);
					args.Add (Constants.CallbackKey, new Command<string>((einheit) => {
						this.Selection.Einheit = einheit;
					}));
					ShowOptionsInUserInterface.Execute (args);
				});
			}
		}
			
		public override void Done()
		{
			// This needs ReloadData to have created the per-ha row; its state is copied once more
			// so that Done saves the current toggle.
			this.Selection.PerHa = _haConditionProperty.BoolValue ? "J" : "N";
			SelectionFinished.Execute (Selection);
			PopPageModel ();
		}
	}
}
