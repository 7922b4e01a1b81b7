/*
 * Form page for choosing a Maschine, with a toolbar that is rebuilt on each appearance. Delete and
 * save buttons appear only while the app's _isEnabled flag is true, and each one also needs its
 * flag on the MaschinenSelectionPageModel. The buttons call Destroy and Done on the page model.
 */
using ELSA.PageModels;
using Xamarin.Forms;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
	public class MaschinenSelectionPage : FormPage
    {
		public MaschinenSelectionPage()
		{
            Title = "Maschine";
			NavigationPage.SetHasNavigationBar(this, true);
		}

		protected override void OnAppearing()
        {
            base.OnAppearing();
            UpdateToolbar();
		}

        protected override void UpdateToolbar()
        {
            // Clearing first stops repeated calls from stacking duplicate buttons. When _isEnabled
            // is false, the toolbar stays empty.
            ToolbarItems.Clear();
            if ((Xamarin.Forms.Application.Current as App)._isEnabled == true)
            {
                // The icon name is the base name plus ThemeManager's ThemeIcons suffix, so icons
                // follow the active theme.
                if ((PageModel as MaschinenSelectionPageModel).ShouldShowDestroyOpportunity)
                    ToolbarItems.Add(new ToolbarItem("Löschen", "trash" + ThemeManager.Instance.ThemeIcons, () =>
                    {
                        PageModel.Destroy();
                    }, ToolbarItemOrder.Default));

                if ((PageModel as MaschinenSelectionPageModel).ShouldShowSaveOpportunity)
                    ToolbarItems.Add(new ToolbarItem("Speichern", "save" + ThemeManager.Instance.ThemeIcons, () =>
                    {
                        PageModel.Done();
                    }, ToolbarItemOrder.Default));
            }
        }
    }
}
