/*
 * Lists the page model's Items as SorteCell rows in an ungrouped ListView. An accepted tap records
 * the entity and raises the selection-changed notification, and the row is then deselected. Each
 * appearance rebinds Items and scrolls to the first selected item.
 */
using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.PageModels;
using ELSA.Views;
using Xamarin.Forms;

namespace ELSA.Pages
{
    public class SortenListPage : ModeledListPage<SorteCell>
    {
        ListView _listView;

        public SortenListPage()
        {
            Title = "Sorten";

			_listView = new ListView
			{
				ItemTemplate = new DataTemplate(typeof(SorteCell))
			};

            _listView.HasUnevenRows = true;
            _listView.SeparatorColor = ThemeManager.Instance.ThemeGroupHeaderColors;

            // Taps on non-IEntity items, or on items that ShouldSelectItem refuses, change nothing
            // in the model.
            _listView.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem is IEntity element)
					if (PageModel.ShouldSelectItem(element))
					{
						PageModel.ItemSelected(element);
						PageModel.NotifySelectedItemsChanged();
					}

				// Clearing the selection allows the same row to be chosen again.
				_listView.SelectedItem = null;
			};

			var layout = new StackLayout
			{
			};

            _listView.HasUnevenRows = true;
            layout.Children.Add(_listView);

            Content = layout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
			
            _listView.ItemsSource = PageModel.Items;

            // Requires a SortenListPageModel. A null result leaves the scroll position unchanged.
            var selected = (PageModel as SortenListPageModel).GetFirstSelected();
            if (selected != null)
                _listView.ScrollTo(selected, ScrollToPosition.Center, true);
        }
    }
}
