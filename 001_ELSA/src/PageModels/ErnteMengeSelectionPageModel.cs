/*
 * Edits one harvest quantity for a caller that hands in the selection and a SelectionFinished
 * callback through Init. ReloadData rebuilds the form from Selection, and each field writes its
 * changes straight back into that selection. Done hands the selection to the callback and closes
 * the page.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;

using Xamarin.Forms;

using ELSA.Services;
using ELSA.Entities.Properties;
using ELSA.Entities.Helper;

namespace ELSA.PageModels
{
	/// <summary>
	/// Harvest quantity form with a unit (Wein only) and a per-hectare flag. The result is returned
	/// through SelectionFinished.
	/// </summary>
	public class ErnteMengeSelectionPageModel : FormPageModel
	{
		public Command<ErnteMengeSelection> SelectionFinished { get; set; }

		protected IDatabaseService _databaseService { get; set; }
		public ErnteMengeSelection Selection { get; set; }

		private Property _haConditionProperty { get; set; }

		public ErnteMengeSelectionPageModel (IDatabaseService databaseService)
		{
			_databaseService = databaseService;
			Selection = new ErnteMengeSelection ();
		}

		public void Init (object data)
		{
			var model = (ErnteMengeSelectionPageModel)data;
			// When the passed model has no selection, the empty one made by the constructor is
			// kept.
			this.Selection = model.Selection ?? this.Selection;
			this.SelectionFinished = model.SelectionFinished;
		}

		public override void ReloadData ()
		{
			this.PropertyGroups = new ObservableCollection<PropertyGroup> ();

			var app = (App)Application.Current;

			var g = new PropertyGroup (app.StringManager.Value ("Menge eingeben", app.Mode));
			// A missing Menge is shown as 0. The format groups thousands and shows at most two
			// decimals.
			var menge = new Property ("Menge", this.Selection.Menge ?? "0", PropertyType.Decimal,
				new Command<string> ((Menge) => this.Selection.Menge = Menge));
			menge.MinValue = 0;
			menge.MaxValue = 99999;
			menge.DisplayFormat = "{0:###,##0.##}";
			g.Add (menge);

			// Only Wein mode has units to choose from.
			if (this.Selection.EinheitOptions.Count > 0) {
				g.Add ("Einheit", this.Selection.Einheit, PropertyType.Options, SelectEinheit);
			}

			// The old switch's state is saved into PerHa as "J" or "N" before it is replaced, so a
			// reload keeps the choice.
			if (_haConditionProperty != null) {
				this.Selection.PerHa = _haConditionProperty.BoolValue ? "J" : "N";
			}
			_haConditionProperty = new Property ("Per ha", this.Selection.PerHa, PropertyType.Condition,
				new Command<bool> ((PerHa) => this.Selection.PerHa = PerHa ? "J" : "N"));
			g.Add (_haConditionProperty);

			this.PropertyGroups.Add (g);
		}

		private Command SelectEinheit {
			get {
				return new Command (() => {
					IDictionary args = new Hashtable ();
					args.Add (Constants.TitleKey, "Einheit wählen");
					args.Add (Constants.ValuesKey, this.Selection.EinheitOptions);
					args.Add (Constants.CallbackKey, new Command<string> ((einheit) => {
						this.Selection.Einheit = einheit;
					}));
					ShowOptionsInUserInterface.Execute (args);
				});
			}
		}

		public override void Done ()
		{
			// _haConditionProperty is created in ReloadData, so Done needs the form to have been
			// built.
			this.Selection.PerHa = _haConditionProperty.BoolValue ? "J" : "N";
			SelectionFinished.Execute (Selection);
			PopPageModel ();
		}
	}
}
