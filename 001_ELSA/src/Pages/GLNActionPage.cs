/*
 * Defines an ActionPage with the literal title "Grünlandnutzung", an empty back-button title and a
 * visible navigation bar.
 */
using ELSA.PageModels;
using Xamarin.Forms;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
    public class GLNActionPage : ActionPage
    {

        public GLNActionPage() : base()
        {
            NavigationPage.SetBackButtonTitle(this, "");
            Title = "Grünlandnutzung";
            NavigationPage.SetHasNavigationBar(this, true);
        }

    }
}
