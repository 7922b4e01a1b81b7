/*
 * Themed page for the fertilizing action that shows a navigation bar and an empty back-button
 * title.
 */
using Xamarin.Forms;
using ELSA.Services;
using ELSA.PageModels;
using ELSA.Views.Templates;
using ELSA.Views.Templates.CustomMenu;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
    public class DuengenActionPage:ActionPage
	{
		public DuengenActionPage():base()
        {
            BackgroundColor = ThemeManager.Instance.ThemeBGColor;

            NavigationPage.SetBackButtonTitle(this, "");

            var app = Application.Current as App;


            // The title is looked up for the current app mode, so the text can differ between
            // modes.
            Title = app.StringManager.Value("Düngen", app.Mode);
            NavigationPage.SetHasNavigationBar(this, true);
        }

        public override void Init()
        {
            base.Init();
        }
	}
}
