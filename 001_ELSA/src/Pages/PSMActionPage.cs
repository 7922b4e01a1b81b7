using Xamarin.Forms;
using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.Services;
using ELSA.PageModels;
using ELSA.Views.ListViews;
using ELSA.Views.Templates;
using System.Threading.Tasks;

namespace ELSA.Pages
{
    /// <summary>
    /// Crop protection action page, which uses the same rebinding refresh as the irrigation page.
    /// </summary>
    public class PSMActionPage : ActionPage
    {
        public PSMActionPage()
        {
            NavigationPage.SetBackButtonTitle(this, "");

            Title = "PSM";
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

		public override void Init ()
		{
			base.Init();
		}
    }
}
