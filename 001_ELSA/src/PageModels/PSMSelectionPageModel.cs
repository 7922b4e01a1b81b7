/*
 * Edits one PSMSelection (product, Menge, per-ha flag, Schaderreger set, H₂O and Bemerkung) as a
 * single form group of properties. Init takes the selection and the SelectionFinished callback
 * from a passed-in model and loads the Schaderreger entities named in its semicolon-joined name.
 * ReloadData then rebuilds the group, as editable properties or as plain labels depending on the
 * app's enabled flag. Tapping the product or Schaderreger property pushes a list page whose
 * callback writes the choice back into _psm, _schaedlinge and PSMSelection. Done passes the
 * selection to SelectionFinished and Destroy passes null, so Init and ReloadData must run before
 * either.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;

using ELSA.Entities;
using ELSA.Entities.Properties;
using ELSA.Entities.Helper;
using ELSA.Services;

namespace ELSA.PageModels
{
    public class PSMSelectionPageModel: FormPageModel
    {
        /// <summary>
        /// Set in Init, and true only when the selection arrived with a product already chosen.
        /// </summary>
        public bool ShouldShowDestroyOpportunity { get; private set; }
        /// <summary>
        /// Turns true when ReloadData finds a product, and follows the product list's choice in
        /// PSMsSelected.
        /// </summary>
        public bool ShouldShowSaveOpportunity { get; private set; }
        /// <summary>
        /// Entities pre-selected when the product list opens; only the first one becomes
        /// PSMSelection.PSM.
        /// </summary>
        protected List<IEntity> _psm;
        /// <summary>
        /// Rebuilt from names in Init and replaced by the list callback; the names of these
        /// entities, joined with ';', form PSMSelection.Schaedling.Name.
        /// </summary>
        protected List<IEntity> _schaedlinge;

        protected IDatabaseService _databaseService { get; set; }

        public PSMSelection PSMSelection { get; set; }

		public PSMSelectionPageModel(IDatabaseService databaseService)
		{
			_databaseService = databaseService;
			PSMSelection = new PSMSelection ();
            _psm = new List<IEntity> ();
            _schaedlinge = new List<IEntity> ();
		}

        private bool IsReadWrite { get; set; }
        private Property _bemerkungProperty { get; set; }
        private Property _psmProperty { get; set; }
        private Property _schaedlingProperty { get; set; }
        private Property _mengeProperty { get; set; }
        private Property _h2oProperty { get; set; }
        private Property _haConditionProperty { get; set; }

        public Command<PSMSelection> SelectionFinished{ get; set; }

        public void Init (object data)
        {
            IsReadWrite = ((App)Application.Current)._isEnabled;
            // data must be a PSMSelectionPageModel, or the cast throws.
            var model = (PSMSelectionPageModel)data;
            PSMSelection = model.PSMSelection;
            SelectionFinished = model.SelectionFinished;
            ShouldShowDestroyOpportunity = PSMSelection.PSM != null;
            // A name such as "A;B" is split into "A" and "B", and each is matched exactly against
            // the table, so every row with that name is added.
            if (PSMSelection.PSM != null && PSMSelection.Schaedling != null && PSMSelection.Schaedling.Name != null)
            {
                foreach (var schaedlingName in PSMSelection.Schaedling.Name.Split(';'))
                {
                    foreach (var eintrag in _databaseService.GetConnection ().Table<ResourceSchaderreger> ().Where (v => v.Name.Equals (schaedlingName)))
                        _schaedlinge.Add (eintrag);
                }
            }
            
        }

        public override void ReloadData ()
        {
            if (PSMSelection.PSM != null) {
                // _psm is filled anew on each reload, so the product is listed once.
                _psm.Clear();
                foreach (var eintrag in _databaseService.GetConnection ().Table<ResourcePSM> ().Where (v => v.Name.Equals (PSMSelection.PSM.Name)))
                    _psm.Add (eintrag);
                ShouldShowSaveOpportunity = true;
            }

			PropertyGroups = new ObservableCollection<PropertyGroup> ();
			var group = new PropertyGroup ("PSM auswählen");
            if (IsReadWrite) { 
                _psmProperty = new Property("PSM",PSMSelection.PSM!=null ? PSMSelection.PSM.Name : "PSM auswählen", PropertyType.FormattedGeneric);
                group.Add(_psmProperty);
            } else {
                group.Add("PSM",PSMSelection.PSM!=null ? PSMSelection.PSM.Name : "PSM auswählen", PropertyType.SimpleLabelText);
            }

            // A missing Menge is shown as an empty field.
            string mengeString = PSMSelection.Menge ?? "";

            // The Menge property is built once and reused on later reloads; its command sets Menge
            // on whatever PSMSelection holds when it runs.
            if (_mengeProperty == null) {
                if (IsReadWrite) {
                    _mengeProperty = new Property ("Menge", mengeString, PropertyType.Decimal, new Command<string> ((Menge) => PSMSelection.Menge = Menge));
                } else {
                    _mengeProperty = new Property ("Menge", mengeString, PropertyType.Decimal);
                }
            }
            _mengeProperty.Value = mengeString;
            // With a product, the format becomes the number pattern followed by a space and the
            // product's Einheit.
            if (_mengeProperty != null && PSMSelection.PSM != null) {
                _mengeProperty.DisplayFormat = string.Format ("{0} {1}", "{0:###,##0.####}", PSMSelection.PSM.Einheit);
            }
            _mengeProperty.MinValue = 0;
            _mengeProperty.MaxValue = 99999;
            // The amount shows up to four decimals, e.g. 1234.5 as "1,234.5", with the unit above
            // once a product is chosen.
            if (PSMSelection.PSM == null)
                _mengeProperty.DisplayFormat = "{0:###,##0.####}";
			group.Add (_mengeProperty);

            // The old toggle's state is written back as "J" or "N" before the toggle is replaced,
            // so the new one starts from what the user last set.
            if (_haConditionProperty != null) {
                PSMSelection.PerHa = _haConditionProperty.BoolValue ? "J" : "N";
            }
            _haConditionProperty = new Property ("Per ha", PSMSelection.PerHa, PropertyType.Condition, new Command<bool> ((PerHa) => PSMSelection.PerHa = PerHa ? "J" : "N"));
            group.Add (_haConditionProperty);

            if (IsReadWrite) {
                _schaedlingProperty = new Property ("Schaderreger", "Schaderreger auswählen", PropertyType.FormattedGeneric);
                group.Add (_schaedlingProperty);
            } else {
                group.Add ("Schaderreger", "", PropertyType.SimpleLabelText);
            }

            // Each selected Schaderreger gets its own label row under the header, with a label of
            // only spaces.
            if(PSMSelection.Schaedling != null)
                foreach (var eintrag in _schaedlinge)
                    group.Add ("                           ", ((ResourceSchaderreger)eintrag).Name, PropertyType.SimpleLabelText);


            // Unlike Menge, the H₂O property is rebuilt on every reload and shows up to three
            // decimals.
            if (IsReadWrite) {
                _h2oProperty = new Property ("H₂O / ha", PSMSelection.H2O, PropertyType.Decimal, new Command<string> ((v) => PSMSelection.H2O = v));
            } else {
                _h2oProperty = new Property ("H₂O / ha", PSMSelection.H2O, PropertyType.Decimal);
            }
            _h2oProperty.MinValue = 0;
            _h2oProperty.MaxValue = 99999;
            _h2oProperty.DisplayFormat = "{0:###,##0.###}";
			group.Add (_h2oProperty);

            if (IsReadWrite) {
                _bemerkungProperty = new Property ("Bemerkung", PSMSelection.Bemerkung ?? "", PropertyType.Text, new Command<string> ((Bemerkung) => PSMSelection.Bemerkung = Bemerkung));
            } else {
                _bemerkungProperty = new Property ("Bemerkung", PSMSelection.Bemerkung ?? "", PropertyType.SimpleLabelText);
            }
			group.Add (_bemerkungProperty);

			PropertyGroups.Add (group);
        }

		public override void Destroy ()
		{
			// A null selection tells the caller the selection was discarded.
			SelectionFinished.Execute (null);
		}

        public override void Done()
        {
            // Reads the toggle once more, and relies on ReloadData having created
            // _haConditionProperty.
            PSMSelection.PerHa = _haConditionProperty.BoolValue ? "J" : "N";
			SelectionFinished.Execute (PSMSelection);
		}

		public override void OnPropertySelected (Property prop)
		{
            // The product list opens with _psm pre-selected; its callback stores the choice and
            // closes the list only when at least one item came back.
            if (prop == _psmProperty) {
				var psmPageModel = new PSMListPageModel (_databaseService);
				
                psmPageModel.PSMsSelected = new Command<List<IEntity>> ((psm) => { 
                        PSMsSelected (psm);
                        if (psm.Count > 0)
                            PopPageModel ();
                    });

                psmPageModel.SetSelectedItems (_psm);
				PushPageModel<PSMListPageModel> (psmPageModel);
            } else if (prop == _schaedlingProperty) {
                // The Schaderreger list allows several choices and is not closed by its callback.
                var schaedlingPageModle = new SchaedlingListPageModel(_databaseService);
                schaedlingPageModle.AllowsMultiSelection = true;
                schaedlingPageModle.SchaedlingeSelected = new Command<List<IEntity>> ((schaedling) => {SchaedlingeSelected (schaedling);});
                schaedlingPageModle.SetSelectedItems (_schaedlinge);
				PushPageModel<SchaedlingListPageModel> (schaedlingPageModle);
			}
		}

		public void SchaedlingSelected(ResourceSchaderreger schaedling)
		{
			// Sets one entity directly, leaving _schaedlinge unchanged.
			PSMSelection.Schaedling = schaedling;
		}

        public void SchaedlingeSelected (List<IEntity> schaedlingList)
        {
            _schaedlinge = schaedlingList;
            UpdateSchaedlingText ();
        }

        /// <summary>
        /// Names A and B give "A;B" because the trailing semicolon is removed; an empty list gives
        /// an empty Name. A new entity replaces the old one, in the form Init splits.
        /// </summary>
        private void UpdateSchaedlingText()
        {
            var text = "";
            foreach (var eintrag in _schaedlinge)
                text += ((ResourceSchaderreger)eintrag).Name + ";";
            if (text.Length > 1)
                text = text.Remove (text.Length - 1);
            PSMSelection.Schaedling = new ResourceSchaderreger {
                Name = text
            };
        }

		public void PSMSelected(ResourcePSM psm)
		{
            PSMSelection.PSM = psm;
            ShouldShowSaveOpportunity = psm != null;
		}

        public void PSMsSelected(List<IEntity> psmList)
        {
            // Only the first entry becomes the product; an empty list clears the product and hides
            // the save option.
            _psm = psmList;
            if (psmList.Count > 0) {
                PSMSelection.PSM = psmList [0] as ResourcePSM;
                ShouldShowSaveOpportunity = (psmList [0] != null) ? true : false;
            } else {
                PSMSelection.PSM = null;
                ShouldShowSaveOpportunity = false;
            }
        }
	}
}
