/*
 * Defines an ActionPage titled through the app's StringManager with the key "Fertigation" and the
 * current app.Mode. The back-button title is empty and the navigation bar is shown.
 */
using ELSA.Entities;
using ELSA.PageModels;
using ELSA.Views;
using Xamarin.Forms;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
    public class FertigationActionPage : ActionPage
    {
        public FertigationActionPage() : base()
        {
            // Application.Current must be an App; otherwise app is null and reading StringManager
            // throws.
            App app = (Xamarin.Forms.Application.Current as App);
            NavigationPage.SetBackButtonTitle(this, "");
            Title = (app).StringManager.Value("Fertigation", app.Mode); ;
            NavigationPage.SetHasNavigationBar(this, true);
        }
        public override void Init()
        {
            base.Init();
        }
    }
}
