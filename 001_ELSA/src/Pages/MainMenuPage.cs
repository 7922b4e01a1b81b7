/*
 * Builds the main menu: a tappable client-name label above a two-column grid of tiles. Each tile's
 * tap calls one action on its own MainMenuPageModel. ReloadData fills the grid in order, computing
 * each tile's cell from a running index. The tile set depends on the app mode: Wein replaces
 * Grünland with Fertigation and Ertragsregulierung. OnAppearing rebuilds everything so that label,
 * title, theme colours and tiles reflect the current settings. Navigation requests from page
 * models come back through PushPage and PopPage.
 */
using System;
using System.Linq;

using Xamarin.Forms;

using ELSA.PageModels;
using ELSA.Views.Templates;
using Acr.UserDialogs;
using ELSA.Views.ListViews;
using ELSA.Services;
using ELSA.Views.Templates.CustomMenu;
using ELSA.Entities.Helper;
using Refractored.Xam.Settings.Abstractions;
using Akavache;

namespace ELSA.Pages
{
    /// <summary>
    /// The IRootNavigation members at the bottom push and pop pages on this page's navigation
    /// stack.
    /// </summary>
    class MainMenuPage: ContentPage, IRootNavigation
    {
        public MainMenuPageModel PageModel { set; get; }

        private Grid _grid;
		private Label _label;


		/// <summary>
		/// The page creates its own page model from the given database service rather than
		/// receiving one.
		/// </summary>
		public MainMenuPage(IDatabaseService databaseService)
		{
         
            NavigationPage.SetBackButtonTitle(this, "");

			PageModel = new MainMenuPageModel(databaseService);

			double fontSize = 0;
            // Only phone and tablet set a size. On any other idiom fontSize stays 0.
            if ( Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
                fontSize =  AndroidDeviceHelper.PhoneFontLabelSmall;
            if ( Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet)
                fontSize = AndroidDeviceHelper.TabletFontLabelMedium;
           

			_label = new Label { FontSize = fontSize, XAlign = TextAlignment.Center, VerticalOptions = LayoutOptions.Start};
            var tapGesture = new TapGestureRecognizer();
            // Tapping the client-name label opens the client selection through the page model.
            tapGesture.Tapped += (sender, e) =>
            {
                PageModel.OpenMandantSelection();
            };
            _label.GestureRecognizers.Add(tapGesture);

			_grid = new Grid { ColumnSpacing = 0, RowSpacing = 0, VerticalOptions = LayoutOptions.FillAndExpand };
			// Four equal star rows and two equal star columns give eight equally sized cells,
			// enough for the seven tiles of Wein mode.
			System.Linq.Enumerable.Range(0, 4).ToList().ForEach(x => _grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }));
			System.Linq.Enumerable.Range(0, 2).ToList().ForEach(x => _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }));

			// ReloadData writes to both _label and _grid, so it has to run after both are created.
			ReloadData();

			ToolbarItem settings = null;

			settings = new ToolbarItem
			{
				Icon = "settings" + ThemeManager.Instance.ThemeIcons,
				Command = new Command(() => PageModel.OpenSettings())
			};

			ToolbarItems.Add(settings);

            var mainContent = new StackLayout();
            mainContent.VerticalOptions = LayoutOptions.FillAndExpand;
            mainContent.Children.Add(_label);
            mainContent.Children.Add(_grid);

            Content = mainContent;
		}

		/// <summary>
		/// The grid is cleared first so tiles are never added twice. Label text comes from the
		/// client stored in Settings, and colours come from the current theme.
		/// </summary>
		public void ReloadData()
		{
            var app = App.Current as App;

			_grid.Children.Clear();

			_label.Text = Data.Settings.Instance.Mandant.Name;

            _label.BackgroundColor = ThemeManager.Instance.ThemeGroupHeaderColors;
            _label.TextColor = ThemeManager.Instance.ThemeLabelTextColor;

            this.Title = PageModel.Title;
            this.BackgroundColor = ThemeManager.Instance.ThemeBGColor;
            // Tiles fill the grid left to right, then top to bottom: Column = index % 2 and Row =
            // index / 2. For example, index 3 gives column 1, row 1.
            int index = 0;

            var ovw_tile = new MenuTile { IconImage = "overview" + ThemeManager.Instance.ThemeIcons, Text = "Übersicht", Column = index % 2, Row = index / 2 };
			index++;
			var ovw_vw = new MenuTileWidgetView(ovw_tile);
			ovw_vw.GestureRecognizers.Add(new TapGestureRecognizer { 
                Command = new Command(()=>
				{
                    PageModel.OpenOverview();
				})
			});
			_grid.Children.Add(ovw_vw, ovw_tile.Column, ovw_tile.Row);

            // Tile labels that go through StringManager use the current mode, so their wording can
            // change with it.
            var aus_tile = new MenuTile { IconImage = "aussaat" + ThemeManager.Instance.ThemeIcons, Text = app.StringManager.Value("Aussaat", app.Mode), Column = index % 2, Row = index / 2 };
            index++;
            var aus_vw = new MenuTileWidgetView(aus_tile);
            aus_vw.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    PageModel.AddAussaat();
                })
            });
            _grid.Children.Add(aus_vw, aus_tile.Column, aus_tile.Row);

            var feld_tile = new MenuTile { IconImage = "feldbearbeitung" + ThemeManager.Instance.ThemeIcons, Text = "Feldbearbeitung", Column = index % 2, Row = index / 2 };
            index++;
            var feld_vw = new MenuTileWidgetView(feld_tile);
            feld_vw.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    PageModel.OpenFeldbearbeitung();
                })
            });
            _grid.Children.Add(feld_vw, feld_tile.Column, feld_tile.Row);

            // Outside Wein mode there are six tiles: overview, Aussaat, Feldbearbeitung, Grünland,
            // Maschinen and Ernte. They fill rows 0 to 2 and leave row 3 empty.
            if (app.Mode != App.AppMode.Wein)
            {
                var gruen_tile = new MenuTile { IconImage = "gruenland" + ThemeManager.Instance.ThemeIcons, Text = "Grünland", Column = index % 2, Row = index / 2 };
                var gruen_vw = new MenuTileWidgetView(gruen_tile);
                gruen_vw.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        PageModel.OpenGruenland();
                    })
                });
                // The increment comes after the view is built here, but Column and Row were
                // already fixed from index when the tile was created. Because of that, the order
                // inside this block does not change placement.
                index++;
                _grid.Children.Add(gruen_vw, gruen_tile.Column, gruen_tile.Row);
            }

            // Without the Grünland tile, Maschinen takes index 3 (column 1, row 1) instead of
            // index 4 (column 0, row 2).
            var mas_tile = new MenuTile { IconImage = "maschinen" + ThemeManager.Instance.ThemeIcons, Text = app.StringManager.Value("Maschinen", app.Mode), Column = index % 2, Row = index / 2 };
            index++;
            var mas_vw = new MenuTileWidgetView(mas_tile);
            mas_vw.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    PageModel.AddMaschinenAction();
                })
            });
            _grid.Children.Add(mas_vw, mas_tile.Column, mas_tile.Row);

            var ernte_tile = new MenuTile { IconImage = "heu" + ThemeManager.Instance.ThemeIcons, Text = app.StringManager.Value("Ernte", app.Mode), Column = index % 2, Row = index / 2 };
            index++;
            var ernte_vw = new MenuTileWidgetView(ernte_tile);
            ernte_vw.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    PageModel.AddErnteAction();
                })
            });
            _grid.Children.Add(ernte_vw, ernte_tile.Column, ernte_tile.Row);


            // In Wein mode Fertigation takes index 5 (column 1, row 2) and Ertragsregulierung
            // takes index 6 (column 0, row 3), the single tile in the last row.
            if (app.Mode == App.AppMode.Wein)
            {
                var fert_tile = new MenuTile { IconImage = "duengen" + ThemeManager.Instance.ThemeIcons, Text = app.StringManager.Value("Fertigation", app.Mode), Column = index % 2, Row = index / 2 };
                index++;
                var fert_vw = new MenuTileWidgetView(fert_tile);
                fert_vw.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        PageModel.AddFertigationAction();
                    })
                });
                _grid.Children.Add(fert_vw, fert_tile.Column, fert_tile.Row);

                var ertrag_tile = new MenuTile { IconImage = "ertragsreg" + ThemeManager.Instance.ThemeIcons, Text = app.StringManager.Value("Ertragsregulierung", app.Mode), Column = index % 2, Row = index / 2 };
                index++;
                var ertrag_vw = new MenuTileWidgetView(ertrag_tile);
                ertrag_vw.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        PageModel.AddErtragsRegulierungAction();
                    })
                });
                _grid.Children.Add(ertrag_vw, ertrag_tile.Column, ertrag_tile.Row);
            }

        }
        /// <summary>
        /// Rebuilding on each appearance shows a client, mode or theme change made on another page.
        /// ReloadData clears the grid itself as well.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _grid.Children.Clear();
            ReloadData();
        }

        /// <summary>
        /// The model argument is not used. The push is started but not awaited, so this returns
        /// before the navigation finishes.
        /// </summary>
        public void PushPage(Page page,BasePageModel model)
        {
            Navigation.PushAsync(page);

        }
        public void PopPage()
        {
            // Like PushPage, the pop is not awaited.
            Navigation.PopAsync();
        }

    }
}
