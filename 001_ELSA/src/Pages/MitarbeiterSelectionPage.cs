/*
 * Form page with the fixed title "Durchführender". Each appearance reloads its data and then
 * rebuilds the toolbar. Delete and save buttons are shown according to the
 * MitarbeiterSelectionPageModel flags, and they call Destroy or Done on the page model.
 */
using ELSA.PageModels;
using Xamarin.Forms;
using ELSA.Entities.Helper;
using ELSA.Entities;

namespace ELSA.Pages
{
    public class MitarbeiterSelectionPage : FormPage
    {

        public MitarbeiterSelectionPage()
        {
            NavigationPage.SetBackButtonTitle(this, "");
            Title = "Durchführender";
            NavigationPage.SetHasNavigationBar(this, true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            RefreshData();
            // The toolbar is built after RefreshData, so the flags are read once the data has been
            // reloaded.
            UpdateToolbar();
        }

        protected override void UpdateToolbar()
        {
            // Existing items are removed first, so each call leaves zero, one or two buttons.
            ToolbarItems.Clear();
            if ((PageModel as MitarbeiterSelectionPageModel).ShouldShowDestroyOpportunity)
                ToolbarItems.Add(new ToolbarItem("Löschen", "trash" + ThemeManager.Instance.ThemeIcons, () =>
                {
                    PageModel.Destroy();
                }, ToolbarItemOrder.Default));

            if ((PageModel as MitarbeiterSelectionPageModel).ShouldShowSaveOpportunity)
                ToolbarItems.Add(new ToolbarItem("Speichern", "save" + ThemeManager.Instance.ThemeIcons, () =>
                {
                    PageModel.Done();
                }, ToolbarItemOrder.Default));

        }

    }
}
