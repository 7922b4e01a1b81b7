using Xamarin.Forms;
using ELSA.Entities;
using ELSA.Services;
using ELSA.PageModels;
using ELSA.Views.ListViews;
using ELSA.Views.Templates;
using System.Threading.Tasks;

namespace ELSA.Pages
{
    /// <summary>
    /// Irrigation action page. Its title comes from the string manager for the current app mode.
    /// </summary>
    public class BeregnungActionPage : ActionPage
    {
        public BeregnungActionPage()
        {
            NavigationPage.SetBackButtonTitle(this, "");

            var app = Application.Current as App;
            Title = app.StringManager.Value("Beregnung", app.Mode);

			NavigationPage.SetHasNavigationBar(this, true);
        }

        /// <summary>
        /// Reloads without the list refresh indicator and binds again so that changes to the
        /// selection show.
        /// </summary>
        protected override async Task<int> RefreshData()
        {
            PageModel.ReloadData();

            // this is a workaround due to a bug in xamarin forms
            // "selected" items do not properly update
            this._listView.ItemsSource = null;
            this._listView.SetBinding(ListView.ItemsSourceProperty, "PropertyGroups");
			return 0;
        }
    }
}
