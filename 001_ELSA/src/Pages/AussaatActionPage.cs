/*
 * Defines an ActionPage with an empty back-button title and a visible navigation bar. Its title is
 * looked up through the app's StringManager by the key "Aussaat" and the current app.Mode.
 */
using ELSA.Entities;
using ELSA.PageModels;
using ELSA.Views;
using Xamarin.Forms;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
    public class AussaatActionPage : ActionPage
    {
        public AussaatActionPage() : base()
        {
            // The as-cast yields null when Application.Current is not an App, and then the title
            // lookup throws, so the page needs the running App.
            App app = (Xamarin.Forms.Application.Current as App);
            NavigationPage.SetBackButtonTitle(this, "");
            Title = (app).StringManager.Value("Aussaat", app.Mode); ;
            NavigationPage.SetHasNavigationBar(this, true);
        }
        public override void Init()
        {
            base.Init();
        }
    }
}
