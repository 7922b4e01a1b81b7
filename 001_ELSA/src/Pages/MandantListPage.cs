/*
 * Shows the client list from MandantListPageModel; tapping a client passes it to the model's
 * MandantSelected command and returns to the navigation root. The list reloads each time the page
 * appears, and ItemsSource is set only after Reload has finished.
 */
using System;
using Xamarin.Forms;
using ELSA.Services;
using ELSA.Views;
using ELSA.PageModels;
using ELSA.Entities.Helper;
using ELSA.Data;

namespace ELSA.Pages
{
	public class MandantListPage : ContentPage
	{
		ListView _listView;

		public MandantListPageModel PageModel { get; set; }

		public MandantListPage()
		{
			Title = "Mandanten";
			NavigationPage.SetHasNavigationBar(this, true);

			_listView = new ListView()
			{
				ItemTemplate = new DataTemplate(typeof(MandantCell)),
				HasUnevenRows = true
			};

			_listView.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem != null)
				{
					var mandant = e.SelectedItem as Mandant;
					PageModel.MandantSelected.Execute(mandant);
					Navigation.PopToRootAsync();
				}
			};

			var layout = new StackLayout
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.Start,
				BackgroundColor = ThemeManager.Instance.ThemeBGColor
			};

			layout.Children.Add(_listView);
			// FillAndExpand replaces the StartAndExpand set in the initializer.
			layout.VerticalOptions = LayoutOptions.FillAndExpand;
			Content = layout;
		}

		protected async override void OnAppearing()
		{
			base.OnAppearing();

			await this.PageModel.Reload();

			_listView.ItemsSource = this.PageModel.Mandanten;
		}
	}
}
