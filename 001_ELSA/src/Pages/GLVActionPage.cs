/*
 * Defines an ActionPage titled "Grünlandverbesserung", with an empty back-button title and a shown
 * navigation bar. Init only calls through to the base ActionPage.
 */
using ELSA.PageModels;
using Xamarin.Forms;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
    public class GLVActionPage : ActionPage
    {

        public GLVActionPage() : base()
        {
            NavigationPage.SetBackButtonTitle(this, "");
            Title = "Grünlandverbesserung";
            NavigationPage.SetHasNavigationBar(this, true);
        }

        public override void Init()
        {
            base.Init();
        }
    }
}
