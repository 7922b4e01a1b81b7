/*
 * A menu page whose grid holds two tappable tiles side by side in its top row. The constructor
 * creates the page model and a grid of four equal rows and two equal columns, wrapped in a stack
 * layout. On each appearance, the title is copied from the page model and ReloadData rebuilds the
 * tiles. A tap on a tile calls the matching Add action on the page model.
 */
using System;
using Xamarin.Forms;
using System.Linq;
using System.Reactive.Linq;
using ELSA.PageModels;
using ELSA.Views.Templates.CustomMenu;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
	public class GruenlandPage : ContentPage
	{
		
		public ELSA.PageModels.GruenlandPageModel PageModel
		{
			get;set;
		}

		/// <summary>
		/// The grid is created once and refilled on every appearance.
		/// </summary>
		Grid _grid;

		public GruenlandPage()
		{		
			// Pages pushed from this one show an empty back-button label.
			NavigationPage.SetBackButtonTitle (this, "");
			BackgroundColor = Entities.Helper.ThemeManager.Instance.ThemeBGColor;
			PageModel = new ELSA.PageModels.GruenlandPageModel ();

			//MARK: Create Grid
			_grid = new Grid()
			{
				ColumnSpacing = 0,
				RowSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Four star rows share the grid's height equally, so the tiles in row 0 each take a
			// quarter of it.
			Enumerable.Range (0, 4).ToList ().ForEach (x => {
				AddRowDefinition(x);
			});
			Enumerable.Range (0, 2).ToList ().ForEach (x => {
				AddColumnDefinition(x);
			});


			var mainLayout = new StackLayout();
			mainLayout.Children.Add(_grid);
			Content = mainLayout;
		}


		public void ReloadData()
		{
			// Builds fresh tile views, with labels localized through the string manager in the
			// app's current mode.
			App app = Xamarin.Forms.Application.Current as App;

			//MARK: Add tiles
			var nutzung = new MenuTile()
			{
				IconImage = "glnutzung"+ThemeManager.Instance.ThemeIcons,
				Text = app.StringManager.Value ("Grünlandnutzung", app.Mode),
				Column = 0,
				Row = 0
			};
			var nutzungTile = new MenuTileWidgetView(nutzung);
			nutzungTile.GestureRecognizers.Add (new TapGestureRecognizer { 
				Command = new Command( () => {
					PageModel.AddGruenlandNutzungAction();
				})
			});

			var verbesserung = new MenuTile()
			{
				IconImage = "glverbesserung"+ThemeManager.Instance.ThemeIcons,
				Text = app.StringManager.Value("GL Verbesserung",app.Mode),
				Column = 1,
				Row = 0
			};
			var verbesserungTile = new MenuTileWidgetView(verbesserung);
			verbesserungTile.GestureRecognizers.Add (new TapGestureRecognizer { 
				Command = new Command( () => {
					PageModel.AddGruenlandVerbesserungAction();
				})
			});
			// Old tiles are removed before adding the new ones, so repeated appearances don't
			// stack views in the same cells.
			_grid.Children.Clear ();
			_grid.Children.Add (nutzungTile, nutzung.Column, nutzung.Row);
			_grid.Children.Add (verbesserungTile, verbesserung.Column, verbesserung.Row);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			Title = PageModel.Title;
			// The title is set before the reload, both taken from the page model on each
			// appearance.
			ReloadData ();
		}

		public void PushPage(Page page,BasePageModel model)
		{
			// Returns without awaiting, so the push may still be running when the method returns.
			Navigation.PushAsync (page);
		}

		public void PopPage()
		{
			Navigation.PopAsync ();
		}
		/// <summary>
		/// Adds one star-sized row, which gets an equal share of the grid's height.
		/// </summary>
		private void AddRowDefinition(int x)
		{
			this._grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star)});
		}

		private void AddColumnDefinition(int x)
		{
			this._grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)});
		}



	}
}
