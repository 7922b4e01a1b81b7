/*
 * Form page for a PSM selection whose toolbar offers delete and save buttons. Each button depends
 * on a PSMSelectionPageModel flag, and both appear only while the app's _isEnabled is set.
 */
using Xamarin.Forms;
using ELSA.Services;
using ELSA.Entities;
using ELSA.Views;
using ELSA.Views.ListViews;
using ELSA.Views.Templates;
using ELSA.PageModels;
using ELSA.Entities.Properties;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
	public class PSMSelectionPage : FormPage
	{
		public PSMSelectionPage()
        {
            Title = "PSM";
        }

        protected override void OnAppearing()

		{
			// FormPage.RefreshData contains no await, so the base call initialises the form,
			// reloads it and may add its "Fertig" item before it returns.
			base.OnAppearing();
            var app = Xamarin.Forms.Application.Current as App;
            
            this.RefreshData();
           
			// Clearing therefore drops the base "Fertig" item, so only the buttons added below
			// remain. With _isEnabled unset the toolbar ends up empty.
			this.ToolbarItems.Clear();
           
            //if there is a selection of psm -> add buttons to toolbar
            if (app._isEnabled)
            {
                // The cast requires a PSMSelectionPageModel; any other model makes this throw.
                if ((PageModel as ELSA.PageModels.PSMSelectionPageModel).ShouldShowDestroyOpportunity)
                {
                    // The icon name joins "trash" or "save" with the theme's icon suffix, and both
                    // buttons use the default order with priority 0.
                    this.ToolbarItems.Add(new ToolbarItem(
                            "Löschen",
                            "trash" + ThemeManager.Instance.ThemeIcons,
                            () =>
                            {
                                PageModel.Destroy();
                            },
                            ToolbarItemOrder.Default,
                            0));
                            
                }

                //check if save/erfasse button should be available
                if ((PageModel as ELSA.PageModels.PSMSelectionPageModel).ShouldShowSaveOpportunity)
                {
                    this.ToolbarItems.Add(new ToolbarItem(
                            "Speichern",
                            "save" + ThemeManager.Instance.ThemeIcons,
                            () =>
                            {
                                PageModel.Done();
                            },
                            ToolbarItemOrder.Default,
                            0));
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
