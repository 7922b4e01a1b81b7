using Xamarin.Forms;

namespace ELSA.Pages
{
    /// <summary>
    /// Settings list built on the form list; its rows open the settings screens.
    /// </summary>
    public class SettingsPage : FormPage
    {
        public SettingsPage()
        {
            NavigationPage.SetBackButtonTitle(this, "");
            Title = "Einstellungen";
            NavigationPage.SetHasNavigationBar(this, true);
        }

        /// <summary>
        /// Nothing is saved here, so no "Fertig" button.
        /// </summary>
        protected override void UpdateToolbar()
        {
        }
    }
}
