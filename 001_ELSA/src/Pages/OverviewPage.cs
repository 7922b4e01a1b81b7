/*
 * Home screen that places menu tiles on a grid of 4 equal rows by 2 equal columns. Tile taps go to
 * an OverviewPageModel that the page creates itself. The constructor builds the empty grid once.
 * On each appearance the page sets its title from the page model, waits briefly and then calls
 * ReloadData. ReloadData fills only the top row, with two tiles that call SchlagListSelected and
 * BuchungListSelected. PushPage and PopPage wrap this page's Navigation stack.
 */
using ELSA.Entities.Helper;
using ELSA.PageModels;
using ELSA.Views.Templates.CustomMenu;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ELSA.Pages
{
    public class OverviewPage : ContentPage
    {
        /// <summary>
        /// The constructor defines the rows and columns of this grid, and ReloadData fills it.
        /// </summary>
        Grid _grid;

        public OverviewPageModel PageModel { get; set; }

        public OverviewPage()
        {
            NavigationPage.SetBackButtonTitle(this, "");
            BackgroundColor = ThemeManager.Instance.ThemeBGColor;

            // Each page gets its own model here. The setter can replace it, and the tile commands
            // read PageModel at tap time, so they use whichever model is current then.
            PageModel = new OverviewPageModel();

            _grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // Four rows of star weight 1 share the grid height equally. For example, a grid 800
            // units tall gets rows of 200 each.
            Enumerable.Range(0, 4).ToList().ForEach((x) =>
            {
                _grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            });
            // Two columns of weight 1 split the width in half. A tile's Column value of 0 or 1
            // selects the left or right half.
            Enumerable.Range(0, 2).ToList().ForEach((x) =>
            {
                _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            });



            var layout = new StackLayout();
            layout.Children.Add(_grid);

            Content = layout;
        }

        /// <summary>
        /// New tile views are built on each call and all grid children are replaced. Calling this
        /// on every appearance therefore never piles up tiles.
        /// </summary>
        public void ReloadData()
        {
            var schlaguebersicht = new MenuTile
            {
                IconImage = "schlaguebersicht" + ThemeManager.Instance.ThemeIcons,
                Text = "Schlagübersicht",
                Column = 0,
                Row = 0,
            };
            var schlaguebersichtWidget = new MenuTileWidgetView(schlaguebersicht);
            // The recognizer sits on the widget view, so a tap anywhere on the tile runs the
            // command.
            schlaguebersichtWidget.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command (() => 
                {
                        PageModel.SchlagListSelected();
                })
            });


            var buchungsuebersicht = new MenuTile
            {
                IconImage = "buchungsuebersicht" + ThemeManager.Instance.ThemeIcons,
                Text = "Buchungsübersicht",
                Column = 1,
                Row = 0,
            };
            var buchungsuebersichtWidget = new MenuTileWidgetView(buchungsuebersicht);
            buchungsuebersichtWidget.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    PageModel.BuchungListSelected();
                })
            });

            // Clearing here is what makes repeated reloads idempotent.
            _grid.Children.Clear();
            // Grid.Children.Add(view, left, top) places each tile at the Column and Row stored on
            // its MenuTile, so both tiles land in row 0.
            _grid.Children.Add(schlaguebersichtWidget, schlaguebersicht.Column, schlaguebersicht.Row);
            _grid.Children.Add(buchungsuebersichtWidget, buchungsuebersicht.Column, buchungsuebersicht.Row);
        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The title is taken from the page model on every appearance, before the delay.
            Title = PageModel.Title;
            // Tiles are added only after a 120 ms delay, for the reason given below.
            // Because the method is async void, any exception thrown by ReloadData is not returned
            // to the caller.
            await Task.Delay(120);

            //Xamarin forms bug : if immediately loaded the widgets are not displayed
            ReloadData();


        }
        /// <summary>
        /// Pushes the given page onto this page's Navigation stack without awaiting the returned
        /// task.
        /// </summary>
        public void PushPage(Page page, BasePageModel model)
        {
            Navigation.PushAsync(page);
        }
        /// <summary>
        /// Pops the top page from the same Navigation stack without awaiting the result.
        /// </summary>
        public void PopPage()
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Appends one weight-1 star row, the same kind the constructor adds four of.
        /// </summary>
        void AddStarRow(int x)
        {
            _grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        }

        /// <summary>
        /// Appends one weight-1 star column, matching those built in the constructor.
        /// </summary>
        void AddStarColumn(int x)
        {
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        }
    }
}
