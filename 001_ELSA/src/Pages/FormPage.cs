/*
 * Base page for grouped property forms. Init builds a grouped list bound to "PropertyGroups" and
 * two hidden pickers, one for dates and one for times. Tapping a row opens a text prompt or a
 * picker, or hands the row to its own command or to the page model, depending on the property
 * type. Each edit goes through the property's ValueUpdated command, and RefreshData then reloads
 * the page model and rebinds the list. The page model must be assigned before the page first
 * appears, because its setter installs the dialog commands and Init installs the toolbar command.
 */
using System;
using System.Globalization;

using Xamarin.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Threading.Tasks;
using ELSA.Services;
using ELSA.Entities;
using ELSA.Views;
using ELSA.Views.ListViews;
using ELSA.Views.Templates;
using ELSA.PageModels;
using ELSA.Entities.Properties;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
	public abstract class FormPage : ContentPage
	{
		private ELSA.PageModels.FormPageModel _pageModel;

		/// <summary>
		/// Setting the model gives it two commands that open dialogs on this page. Each command
		/// expects a dictionary holding the Constants title key, the values or message key, and the
		/// callback key. Assigning null throws, because the setter dereferences the new value.
		/// </summary>
		public virtual FormPageModel PageModel 
		{
			get { return _pageModel; }
			set {
				_pageModel = value;

				_pageModel.ShowOptionsInUserInterface = new Command<IDictionary>(args =>
				{
					var title = args[Constants.TitleKey] as string;
					var values = args[Constants.ValuesKey] as IDictionary;
					var callback = args[Constants.CallbackKey] as Command<string>;

					this.PromptOptions(title, values, callback);
				});

				_pageModel.ShowConfirmInUserInterface = new Command<IDictionary>(args =>
				{
					var title = args[Constants.TitleKey] as string;
					var message = args[Constants.MessageKey] as string;
					var callback = args[Constants.CallbackKey] as Command<bool>;

					this.PromptConfirm(title, message, callback);
				});				
			}
		}

		public virtual void Done()
		{

		}

		protected DatePicker _datePicker = new DatePicker();
		protected TimePicker _timePicker = new TimePicker();
		// Set while the code itself puts the shown time on the picker, so that only a time the
		// user confirms reaches the property.
		bool _showingTime;

		protected DateTime _date;
		private bool _init
		{
			get;
			set;
		}

		protected ExtendedListView _listView
		{
			get; set;
		}

		protected ELSA.Entities.Properties.Property _selectedProperty;

		/// <summary>
		/// Decimal and Number use numeric keyboards, and every other property type uses default
		/// text input.
		/// </summary>
		protected Acr.UserDialogs.InputType PropertyTypeToInputType(PropertyType type)
		{
			switch (type)
			{
				case PropertyType.Decimal: return Acr.UserDialogs.InputType.DecimalNumber;
				case PropertyType.Number: return Acr.UserDialogs.InputType.Number;
				default: return Acr.UserDialogs.InputType.Default;
			}
		}

		/// <summary>
		/// Prompts for one value, normalises decimal separators and checks the result with
		/// property.IsValid. An accepted value goes to ValueUpdated and the list refreshes; a
		/// rejected value opens an error dialog that shows MinValue and MaxValue.
		/// </summary>
		protected async void PromptCommand(ELSA.Entities.Properties.Property property)
		{
			var name = property.Name;
			var value = property.Value;
			var type = this.PropertyTypeToInputType(property.Type);
			var finishCommand = property.ValueUpdated;

			// Handle , and . as same 
			bool mulitpleDot = false;

			var title = string.Format("{0} eingeben", name);

			var config = new Acr.UserDialogs.PromptConfig
			{
				Title = title,
				IsCancellable = true,
				InputType = type,
				CancelText = "Abbruch"
			};

			// Number and Decimal fields always open empty, and only other types show their current
			// text for editing.
			if (!string.IsNullOrEmpty(value))
				if(property.Type != PropertyType.Number && property.Type != PropertyType.Decimal)
					config.SetText(value);

			var result = await Acr.UserDialogs.UserDialogs.Instance.PromptAsync(config);
			// Cancelling is treated like an empty entry, so nothing changes.
			var val = result.Ok ? result.Text : "";

			if(val.Length > 0)
			{
				if(property.Type == PropertyType.Decimal)
				{
					// Both separators become commas, so "1.5" becomes "1,5". When more than one
					// appears, "1.2.3" becomes "1,2,3" and is cut at the first comma to "1".
					val = val.Replace(".", ",");

					if (val.Contains(","))
					{
						if (val.IndexOf(',') != val.LastIndexOf(','))
						{
							mulitpleDot = true;
						}
						if (mulitpleDot)
						{
							if (val.Contains(","))
								val = val.Substring(0, val.IndexOf(','));
							if (val.Contains("."))
								val = val.Substring(0, val.IndexOf('.'));
						}
					}
				}
				if (property.IsValid(val))
				{
					finishCommand.Execute(val);
					await RefreshData();
				}
				else
					PromptConfirm("Fehler", "Der eingegebene Wert ist ungültig!\nGültige Werte: " + property.MinValue + " bis " + property.MaxValue, null);
			}
		}
		
		/// <summary>
		/// Passes the Ok/Abbrechen answer to the callback when one is given, and refreshes the list
		/// in every case.
		/// </summary>
		protected async void PromptConfirm(string title, string message, Command<bool> callback)
		{
			var result = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(message, title, "Ok", "Abbrechen");

			if (callback != null)
				callback.Execute(result);

			await this.RefreshData();
		}

		/// <summary>
		/// Copies through the platform IPasteboardService only after the user confirms.
		/// </summary>
		protected async void PromptCopy(string name, string value)
		{
			var message = string.Format("{0} in Zwischenablage kopieren?", name);

			var confirmed = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(message, name, "Ok", "Abbrechen");

			if(confirmed)
			{
				DependencyService.Get<IPasteboardService>().CopyToPasteBoard(value);
			}
		}

		/// <summary>
		/// Wraps ReloadData in the list's refresh indicator, then drops and re-creates the
		/// ItemsSource binding so "PropertyGroups" is resolved against the binding context again.
		/// </summary>
		protected virtual async Task<int> RefreshData()
		{
			this._listView.BeginRefresh();

			PageModel.ReloadData();

			this._listView.EndRefresh();
			this._listView.RemoveBinding(ListView.ItemsSourceProperty);

			// this is a workaround due to a bug in xamarin forms
			// "selected" items do not properly update
			this._listView.SetBinding(ListView.ItemsSourceProperty, "PropertyGroups");
			return 0;
		}

		/// <summary>
		/// Shows the dictionary values as labels, ordered by their keys. Choosing a label hands its
		/// key, not the label, to the callback and then refreshes. Keys must be strings, or the
		/// foreach casts throw.
		/// </summary>
		protected virtual void PromptOptions(string title, IDictionary Values, Command<string> callback)
		{			
			var config = new Acr.UserDialogs.ActionSheetConfig();
			config.SetTitle(title);
			config.SetCancel("Abbrechen");

			ArrayList sortArr = new ArrayList();

			foreach (string key in Values.Keys)
			{
				sortArr.Add(key);
			}

			sortArr.Sort();

			foreach (string key in sortArr)
			{
				config.Add(Values[key] as string, async () =>
				{
                    callback.Execute(key);
					await this.RefreshData();

				});
			}
			Acr.UserDialogs.UserDialogs.Instance.ActionSheet(config);
		}

		/// <summary>
		/// The _init flag makes this run once per page, and later calls return at once.
		/// </summary>
		public virtual void Init()
		{
			if(this._init)
				return;

			this._init = true;

			this._listView = new ExtendedListView()
			{
				IsGroupingEnabled = true
			};

			// set the reference data SOURCE
			this._listView.ItemSelected += OnItemSelected;
			this._listView.SetBinding(ListView.ItemsSourceProperty, "PropertyGroups");

			this._listView.GroupHeaderTemplate = new DataTemplate(typeof(GroupHeaderTemplateCell));
			this._listView.ItemTemplateSelector = new FormsItemSelector();

			this._listView.HasUnevenRows = true;
			this._listView.IsGroupingEnabled = true;
			this._listView.SeparatorVisibility = SeparatorVisibility.None;

			// The pickers stay invisible; focusing one opens its native dialog, and the chosen
			// value comes back through DateSelected or the Time change.
			_datePicker.IsVisible = false;
			_datePicker.BindingContext = _date;

			_timePicker.IsVisible = false;

			_datePicker.DateSelected += (s, dateEvent) =>
			{			

				OnDateChanged (dateEvent.NewDate);
			};

			_timePicker.IsVisible = false;

			// TimePicker has no selected event, so changes are caught through the "Time" property
			// change. Setting Time in code also raises it, which _showingTime skips.
			_timePicker.PropertyChanged += (s, propertyChangedEvent) => {
				if (propertyChangedEvent.PropertyName == "Time" && !_showingTime)
				{
					OnTimeChanged(_timePicker.Time);
				}
			};

			PageModel.UpdatePageToolbar = new Command(() =>
			{
				this.UpdateToolbar();
			});

			var layout = new StackLayout
			{ 
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = ThemeManager.Instance.ThemeBGColor
			};        

			layout.Children.Add(this._datePicker);
			layout.Children.Add(this._timePicker);
			layout.Children.Add(this._listView);

			Content = layout;
		}


		/// <summary>
		/// Initialises lazily on first appearance, then reloads the data and rebuilds the toolbar
		/// every time the page appears.
		/// </summary>
		protected override async void OnAppearing()
		{
			if(!this._init)
				this.Init();

			await RefreshData();
			UpdateToolbar();
		}

		/// <summary>
		/// Both picker handlers write to whichever property was tapped last, so _selectedProperty
		/// must still refer to the date or time row.
		/// </summary>
		async void OnDateChanged(DateTime date)
		{
			// update the selected entity
			_selectedProperty.ValueUpdated.Execute(date);
			await RefreshData();
		}

		protected virtual void UpdateToolbar()
		{
			// Clearing first stops repeated calls from stacking duplicate items.
			this.ToolbarItems.Clear();

			var ap = Xamarin.Forms.Application.Current as App;

			// The save button only appears when the app is in Enabled mode, on a form that is not
			// read-only.
			if(ap.Enable == App.EnableMode.Enabled && !PageModel.IsReadonly())
			{
				this.ToolbarItems.Add(new ToolbarItem(
					"Fertig",
					null,
					() =>
					{
						this.ConfirmSave();
					}
					));
			}
		}              

		async void OnTimeChanged(TimeSpan t)
		{
			// update the selected entity
			_selectedProperty.ValueUpdated.Execute(t);
			await RefreshData();
		}

		/// <summary>
		/// In an editable form each type gets its own editor. When the model is read-only, only
		/// ReadOnlyMenu rows react, and they go to the page model.
		/// </summary>
		public virtual void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if(!PageModel.IsReadonly() && e.SelectedItem != null)
			{
				_selectedProperty = e.SelectedItem as ELSA.Entities.Properties.Property;

				if(_selectedProperty.Type == PropertyType.Date)
				{
					// The stored value must match the de-DE short date pattern "d", or ParseExact
					// throws.
					System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("de-DE");

					if (_selectedProperty.HasValue)
						_datePicker.Date = DateTime.ParseExact(_selectedProperty.Value, "d", provider);

					_datePicker.Focus();	
				}
				else if(_selectedProperty.Type == PropertyType.Text || _selectedProperty.Type == PropertyType.Number ||
					_selectedProperty.Type == PropertyType.Decimal)
				{
					PromptCommand(_selectedProperty);
				}
				else if(_selectedProperty.Type == PropertyType.Time)
				{
					_showingTime = true;
					if (_selectedProperty.HasValue)
					{
						_timePicker.Time = TimeSpan.Parse(_selectedProperty.Value);
					}
					else
					{
						// An empty time defaults to the current time plus one hour, taken on the
						// day after 23:00.
						_timePicker.Time = DateTime.Now.AddHours(1).TimeOfDay;
					}
					_showingTime = false;
					_timePicker.Focus();	
				}
				else if (_selectedProperty.Type == PropertyType.Options)
				{
					// Options rows get no editor here; they are handed to the property's own
					// command with a null argument.
					_selectedProperty.ValueUpdated.Execute(null);
				}
				else
				{
					PageModel.OnPropertySelected(_selectedProperty);
				}
			}
			else 
			{
				if (e.SelectedItem != null)
				{
					_selectedProperty = e.SelectedItem as ELSA.Entities.Properties.Property;
				
                    if (_selectedProperty.Type == PropertyType.ReadOnlyMenu)
                    {
                        PageModel.OnPropertySelected(_selectedProperty);
                    }
				}
			}

			// Clearing the selection lets the same row be tapped again. The ItemSelected event
			// this raises carries null, and both branches skip it.
			_listView.SelectedItem = null;
		}

		/// <summary>
		/// An invalid form gets an alert with the model's error text instead of a save prompt. A
		/// valid form is saved through PageModel.Done only after the user confirms.
		/// </summary>
		public async void ConfirmSave()
		{
			if (PageModel.IsValid())
			{
				var answer = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync("", "Buchung speichern?", "Ok", "Abbrechen");

				if (answer)
				{
					PageModel.Done();
				}
			}
			else
			{
				var alertConfig = new Acr.UserDialogs.AlertConfig();
				alertConfig.Message = PageModel.NonValidErrorMessage();
				alertConfig.Title = "Buchung unvollständig";

				Acr.UserDialogs.UserDialogs.Instance.Alert(alertConfig);
			}
		}  
	}
}
