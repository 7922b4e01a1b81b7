/*
 * Defines an ActionPage with the literal title "Ertragsregulierung", an empty back-button title
 * and a visible navigation bar. Init only passes through to ActionPage.Init.
 */
using ELSA.Entities;
using ELSA.PageModels;
using ELSA.Views;
using Xamarin.Forms;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
    public class ErtragsRegPage : ActionPage
    {
        public ErtragsRegPage() : base()
        {

            NavigationPage.SetBackButtonTitle(this, "");
            Title = "Ertragsregulierung"; ;
            NavigationPage.SetHasNavigationBar(this, true);
        }



        public override void Init()
        {
            base.Init();
        }
    }
}
