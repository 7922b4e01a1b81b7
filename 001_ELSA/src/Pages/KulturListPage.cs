/*
 * Shows the page model's Items in a grouped ListView of KulturCell rows and passes taps on to the
 * page model. The item source and the grouping are set on every appearance. Each group header is
 * bound to its group's Key and drawn by ListHeaderCell. The list then scrolls to the first
 * selected item, if there is one.
 */
using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.PageModels;
using ELSA.Views;
using Xamarin.Forms;

namespace ELSA.Pages
{
    public class KulturListPage : ModeledListPage<KulturCell>
    {
        ListView _listView;

        public KulturListPage()
        {
            Title = "Kulturen";
			_listView = new ListView
			{
				ItemTemplate = new DataTemplate(typeof(KulturCell))
			};

            _listView.HasUnevenRows = true;
            _listView.SeparatorColor = ThemeManager.Instance.ThemeGroupHeaderColors;

            // A tap reaches the page model only for IEntity items that ShouldSelectItem accepts.
            // ItemSelected records the item, and NotifySelectedItemsChanged then announces the
            // change.
            _listView.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem is IEntity element)
					if (PageModel.ShouldSelectItem(element))
					{
						PageModel.ItemSelected(element);
						PageModel.NotifySelectedItemsChanged();
					}

				// Clearing the selection removes the row highlight and lets the same row fire
				// again. The resulting null event fails the IEntity check and does nothing.
				_listView.SelectedItem = null;

			};

			var layout = new StackLayout
			{
			};

            layout.Children.Add(_listView);

            Content = layout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
			
            _listView.ItemsSource = PageModel.Items;

            // Grouping expects Items to be a collection of groups that each expose a Key property.
            _listView.IsGroupingEnabled = true;
            _listView.GroupDisplayBinding = new Binding("Key");
            _listView.GroupShortNameBinding = new Binding("Key");
            _listView.GroupHeaderTemplate = new DataTemplate(typeof(ListHeaderCell));

            // The cast assumes a KulturListPageModel. A null result means nothing is selected, and
            // the list keeps its position.
            var selected = (PageModel as KulturListPageModel).GetFirstSelected();
            if (selected != null)
                _listView.ScrollTo(selected, ScrollToPosition.Center, true);
        }
    }
}
