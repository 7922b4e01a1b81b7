/*
 * A menu page with a grid of equal cells that holds three tappable tiles. The constructor creates
 * the page model and an empty grid of four rows by two columns inside a stack layout. Each time
 * the page appears, it takes its title from the page model and rebuilds the tiles. A tap on a tile
 * calls the matching Add method on the page model. PushPage and PopPage hand pages to the
 * navigation stack.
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
	public class FeldbearbeitungPage : ContentPage
	{
		
		public ELSA.PageModels.FeldbearbeitungPageModel PageModel
		{
			get;set;
		}

		/// <summary>
		/// The grid is built once in the constructor and refilled by ReloadData on every
		/// appearance.
		/// </summary>
		Grid _grid;

		#pragma warning disable 1998
		public FeldbearbeitungPage()
		{		
			// Gives pages pushed on top of this one an empty back-button label.
			NavigationPage.SetBackButtonTitle (this, "");
			BackgroundColor = Entities.Helper.ThemeManager.Instance.ThemeBGColor;
			PageModel = new ELSA.PageModels.FeldbearbeitungPageModel ();



			//MARK: Create Grid
			_grid = new Grid()
			{
				ColumnSpacing = 0,
				RowSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Star sizing of 1 per row makes the four rows equal, so each tile is a quarter of the
			// grid's height.
			Enumerable.Range (0, 4).ToList ().ForEach (x => {
				_grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star)});
			});
			Enumerable.Range (0, 2).ToList ().ForEach (x => {
				_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)});
			});

			var mainLayout = new StackLayout();
			mainLayout.Children.Add(_grid);
			Content = mainLayout;
		}
		#pragma warning restore 1998


		/// <summary>
		/// Creates new tile views on each call: row 0 holds two tiles in columns 0 and 1, and row 1
		/// holds one tile in column 0. Labels come from the string manager for the app's current
		/// mode.
		/// </summary>
		public void ReloadData()
		{
			var app = Xamarin.Forms.Application.Current as App;

			//MARK: Add tiles
			var beregnung = new MenuTile()
			{
				IconImage = "beregnung"+ThemeManager.Instance.ThemeIcons,
				Text = app.StringManager.Value ("Beregnung", app.Mode),
				Column = 0,
				Row = 0
			};
			var beregnungTile = new MenuTileWidgetView(beregnung);
			beregnungTile.GestureRecognizers.Add (new TapGestureRecognizer { 
				Command = new Command( () => {
					PageModel.AddBeregnung();
				})
			});

			var duengen = new MenuTile()
			{
				IconImage = "duengen"+ThemeManager.Instance.ThemeIcons,
				Text = app.StringManager.Value ("Düngen", app.Mode),
				Column = 1,
				Row = 0
			};
			var duengenTile = new MenuTileWidgetView(duengen);
			duengenTile.GestureRecognizers.Add (new TapGestureRecognizer { 
				Command = new Command( () => {
					PageModel.AddDuengenAction();
				})
			});

			var psm = new MenuTile()
			{
				IconImage = "psm"+ThemeManager.Instance.ThemeIcons,
				Text = app.StringManager.Value ("PSM ausbringen", app.Mode),
				Column = 0,
				Row = 1
			};
			var psmTile = new MenuTileWidgetView(psm);
			psmTile.GestureRecognizers.Add (new TapGestureRecognizer { 
				Command = new Command( () => {
					PageModel.AddPSMAction();
				})
			});
			// Clearing first makes each reload replace the previous tiles instead of layering new
			// ones over the same cells.
			_grid.Children.Clear ();
			// Grid.Children.Add(view, left, top) places the view at the given column and row.
			_grid.Children.Add (beregnungTile, beregnung.Column, beregnung.Row);
			_grid.Children.Add (duengenTile, duengen.Column, duengen.Row);
			_grid.Children.Add (psmTile, psm.Column, psm.Row);
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// The title is read again on every appearance, so a change in the page model shows
			// when the user returns to this page.
			Title = PageModel.Title;

			ReloadData ();
		}

		public void PushPage(Page page,BasePageModel model)
		{
			// The navigation task is not awaited, so the caller continues before the push
			// finishes.
			Navigation.PushAsync (page);
		}

		public void PopPage()
		{
			Navigation.PopAsync ();
		}


	}
}
