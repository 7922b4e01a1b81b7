/*
 * A form page titled with a localized string from the app's string manager. Each time the page
 * appears, it refreshes its data and rebuilds its toolbar with a single save button that calls
 * Done on its page model.
 */
using System;
using Xamarin.Forms;
using System.Reactive.Linq;
using ELSA.PageModels;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
	public class ErnteMengeSelectionPage:FormPage
	{
		public ErnteMengeSelectionPage()
		{		
			var app = Xamarin.Forms.Application.Current as App;
			Title = app.StringManager.Value("Menge", app.Mode);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			RefreshData ();

			//Buttons
			ToolbarItems.Clear();
			ToolbarItems.Add(new ToolbarItem("Speichern", "save"+ThemeManager.Instance.ThemeIcons, new Action(() =>
			{
				(PageModel as ErnteMengeSelectionPageModel).Done ();
			})));
		}


	}
}
