/*
 * Prepares an ActionPage with an empty back-button title, a title read from the app's
 * StringManager for the current Mode, and a visible navigation bar.
 */
using Xamarin.Forms;
using ELSA.Entities;
using ELSA.PageModels;
using ELSA.Views;

namespace ELSA.Pages
{
	public class MaschinenActionPage : ActionPage
	{
		public MaschinenActionPage ()
		{
			NavigationPage.SetBackButtonTitle (this, "");
			App app = Application.Current as App;
			this.Title = app.StringManager.Value("Maschinen", app.Mode);
			NavigationPage.SetHasNavigationBar (this, true);
		}
	}
}
