/*
 * A generic page that lists every stored ItemType row from the app database and draws each row
 * with CellType; the rows are reloaded each time the page appears.
 */
using Xamarin.Forms;

namespace ELSA
{
    public class ListPage<ItemType, CellType> : ContentPage where ItemType : class where CellType : ViewCell
    {
		protected ListView listView;

        public ListPage()
        {
            Title = "ListPage";

            NavigationPage.SetHasNavigationBar(this, true);

			// A type-based DataTemplate creates a fresh CellType for each row, so CellType needs a
			// parameterless constructor.
			listView = new ListView { RowHeight = 40,  ItemTemplate = new DataTemplate(typeof(CellType))};

            var stackLayout = new StackLayout();
            if (Device.OS == TargetPlatform.iOS)
                stackLayout.Children.Add(new Label {Text = "Todo", FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), FontAttributes = FontAttributes.Bold});
            stackLayout.Children.Add(listView);
            stackLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            Content = stackLayout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
			// Loading here, not in the constructor, picks up rows that changed while another page
			// was on top.
			var database = ((App)Application.Current).Database;
			listView.ItemsSource = database.GetItems<ItemType>();
        }
    }
}
