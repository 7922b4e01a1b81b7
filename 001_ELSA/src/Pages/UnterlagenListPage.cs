/*
 * Shows the page model's Items as UnterlagenCell rows in a grouped ListView. Taps go to the page
 * model after a ShouldSelectItem check. On every appearance the page rebinds the items and turns
 * on grouping. Headers come from ListHeaderCell bound to each group's Key. Then the list scrolls
 * so that the first selected entity sits in the centre.
 */
using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.PageModels;
using ELSA.Views;
using Xamarin.Forms;

namespace ELSA.Pages
{
    public class UnterlagenListPage : ModeledListPage<UnterlagenCell>
    {
        ListView _listView;

        public UnterlagenListPage()
        {
            Title = "Unterlage";
			_listView = new ListView
			{
				ItemTemplate = new DataTemplate(typeof(UnterlagenCell))
			};

            _listView.HasUnevenRows = true;
            _listView.SeparatorColor = ThemeManager.Instance.ThemeGroupHeaderColors;

            // Selection is recorded and announced only for IEntity items that the model accepts.
            _listView.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem is IEntity element)
					if (PageModel.ShouldSelectItem(element))
					{
						PageModel.ItemSelected(element);
						PageModel.NotifySelectedItemsChanged();
					}

				// The reset removes the highlight so that a repeated tap fires again. Its null
				// event does nothing.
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

            // Grouping requires Items to be made of groups with a Key property, which the header
            // and the short-name index both display.
            _listView.IsGroupingEnabled = true;
            _listView.GroupDisplayBinding = new Binding("Key");
            _listView.GroupShortNameBinding = new Binding("Key");
            _listView.GroupHeaderTemplate = new DataTemplate(typeof(ListHeaderCell));

            // The cast assumes an UnterlagenListPageModel. Nothing scrolls when no item is
            // selected.
            var selected = (PageModel as UnterlagenListPageModel).GetFirstSelected();
            if (selected != null)
                _listView.ScrollTo(selected, ScrollToPosition.Center, true);
        }
    }
}
