/*
 * Defines an ActionPage with an empty back-button title and a shown navigation bar. Its title
 * comes from StringManager for the key "Ernte" in the current app.Mode.
 */
using ELSA.Entities;
using ELSA.PageModels;
using ELSA.Views;
using Xamarin.Forms;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
    public class ErnteActionPage : ActionPage
    {
        public ErnteActionPage() : base()
        {
            App app = (Xamarin.Forms.Application.Current as App);
            NavigationPage.SetBackButtonTitle(this, "");
            Title = (app).StringManager.Value("Ernte", app.Mode); ;
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
