/*
 * Form page whose title comes from the StringManager key "Menge" for the current app.Mode. Each
 * appearance refreshes the data and replaces the toolbar with a single save button. That button
 * calls Done on the MengeSelectionPageModel.
 */
using ELSA.PageModels;
using Xamarin.Forms;
using ELSA.Entities.Helper;
using ELSA.Entities;

namespace ELSA.Pages
{
    public class MengeSelectionPage : FormPage
    {
        public MengeSelectionPage() : base()
        {
            App app = (Xamarin.Forms.Application.Current as App);
            Title = (app).StringManager.Value("Menge", app.Mode); ;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            RefreshData();

            // Clearing before adding keeps exactly one save button, however often the page
            // appears.
            ToolbarItems.Clear();

            ToolbarItems.Add(new ToolbarItem("Speichern", "save" + ThemeManager.Instance.ThemeIcons, () =>
            {
                (PageModel as MengeSelectionPageModel).Done();
            }, ToolbarItemOrder.Default));

        }

    }
}
