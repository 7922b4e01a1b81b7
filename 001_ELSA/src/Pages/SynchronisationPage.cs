/*
 * Synchronisation screen built on FormPage. It shows a grouped property list and lets the
 * SynchronisationPageModel drive the UI through four commands: show or hide a loading dialog,
 * reload the list and show an alert. It builds its own list in the constructor and overrides Init
 * without calling the base, so FormPage's pickers and toolbar command are never set up and the
 * toolbar stays empty. Taps are routed by property type to navigation, text prompts, sync actions
 * or a copy prompt.
 */
using System;
using Xamarin.Forms;
using ELSA.Services;
using ELSA.Entities;
using ELSA.Views;
using ELSA.Views.ListViews;
using ELSA.Views.Templates;
using ELSA.PageModels;
using ELSA.Entities.Properties;
using ELSA.Entities.Helper;
using System.Threading.Tasks;

namespace ELSA.Pages
{
    public class SynchronisationPage : FormPage
    {
        /// <summary>
        /// Kept between ShowLoadingState and HideLoadingState so the same dialog can be hidden, and
        /// null while none is shown.
        /// </summary>
        protected Acr.UserDialogs.IProgressDialog ProgressDialog;

        public SynchronisationPage()
        {
            Title = "Synchronisieren";

            NavigationPage.SetHasNavigationBar(this, true);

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

            var layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = ThemeManager.Instance.ThemeBGColor
            };

            layout.Children.Add(this._listView);
            Content = layout;
        }

        /// <summary>
        /// Only the base Init sets FormPage's _init flag, so FormPage.OnAppearing calls this
        /// override on every appearance and replaces the four commands each time. The model must be
        /// a SynchronisationPageModel, or the casts yield null and the assignments throw.
        /// </summary>
        public override void Init ()
        {
            (PageModel as ELSA.PageModels.SynchronisationPageModel).ShowLoadingState = new Command<string>((message) =>
            {
                this.ShowLoadingState(message);
            });

            (PageModel as ELSA.PageModels.SynchronisationPageModel).HideLoadingState = new Command(() =>
            {
                this.HideLoadingState();
            });

            (PageModel as ELSA.PageModels.SynchronisationPageModel).ReloadUI = new Command(() =>
            {
                this.RefreshData();
            });

            (PageModel as ELSA.PageModels.SynchronisationPageModel).ShowMessageOnUI = new Command<string>((message) =>
            {
                this.ShowAlert(message);
            });
        }

        /// <summary>
        /// The base call runs Init and starts a refresh without waiting for it; this line then
        /// awaits a second refresh.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await RefreshData();
        }

        protected override void UpdateToolbar()
        {
        }

        /// <summary>
        /// Unlike the base version, this awaits the model's asynchronous ReloadData before
        /// rebinding and shows no refresh indicator.
        /// </summary>
        protected override async Task<int> RefreshData()
        {
            await (PageModel as SynchronisationPageModel).ReloadData();

            // this is a workaround due to a bug in xamarin forms
            // "selected" items do not properly update
            this._listView.ItemsSource = null;
            this._listView.SetBinding(ListView.ItemsSourceProperty, "PropertyGroups");
			return 0;
        }

        /// <summary>
        /// Only navigators, text and number fields, sync buttons and copyable text react to a tap.
        /// The selection is cleared on every tap, so the same row can be tapped again.
        /// </summary>
        public void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ELSA.Entities.Properties.Property prop = e.SelectedItem as ELSA.Entities.Properties.Property;
                // Clearing raises ItemSelected with null, which the check above skips.
                this._listView.SelectedItem = null;

                // Types not listed here, such as Decimal or Date, do nothing beyond clearing the
                // selection.
                if(prop.Type == PropertyType.PageNavigator)
                {
                    // get the FormPage from the propery page model
                    PageModel.OnPropertySelected(prop);
                    return;
                }
                else if(prop.Type == PropertyType.Text || prop.Type == PropertyType.Number)
                {
                    this.PromptCommand(prop);
                    return;
                }
                else if(prop.Type == PropertyType.SyncButton)
                {
                    prop.ValueUpdated.Execute(null);
                    return;
                }
                else if(prop.Type == PropertyType.CopyableText)
                {
                    // Calls the inherited two-string PromptCopy, which copies the value only after
                    // the user confirms.
                    this.PromptCopy(prop.Name, prop.Value);
                    return;
                }
            }
        }

        void PromptCopy(string name, ELSA.Entities.Properties.Property property)
        { 
        }

        public void ShowLoadingState(string msg)
        {
            ProgressDialog = Acr.UserDialogs.UserDialogs.Instance.Loading(msg, null, null, true);
			ProgressDialog.Show();
        }

        private void ShowAlert(string msg)
        {
            Acr.UserDialogs.UserDialogs.Instance.Alert(msg, null, null);
        }

        private void HideLoadingState()
        {
            // Hiding when no dialog is open does nothing. Clearing the field also makes a second
            // call do nothing.
            if(ProgressDialog != null)
            {
                ProgressDialog.Hide();
				ProgressDialog = null;
            }
        }
    }
}
