/*
 * Shows the page model's Items as RegulierungsCell rows in a single flat ListView. Taps on
 * entities that ShouldSelectItem accepts are recorded through ItemSelected and announced with
 * NotifySelectedItemsChanged. On each appearance the list rebinds to Items and centres the first
 * selected entry.
 */
using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.PageModels;
using ELSA.Views;
using Xamarin.Forms;

namespace ELSA.Pages
{
    public class RegulierungListPage : ModeledListPage<RegulierungsCell>
    {
        ListView _listView;

        public RegulierungListPage()
        {
            Title = "Regulierungsverfahren";
			_listView = new ListView
			{
				ItemTemplate = new DataTemplate(typeof(RegulierungsCell))
			};

            _listView.HasUnevenRows = true;
            _listView.SeparatorColor = ThemeManager.Instance.ThemeGroupHeaderColors;

            // Only IEntity items can be selected; anything else falls straight through to the
            // selection reset.
            _listView.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem is IEntity element)
					if (PageModel.ShouldSelectItem(element))
					{
						PageModel.ItemSelected(element);
						PageModel.NotifySelectedItemsChanged();
					}

				// Without this reset, tapping the same row twice would not raise ItemSelected
				// again.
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

            // Depends on PageModel being a RegulierungListPageModel. The animated scroll happens
            // only when a selected item exists.
            var selected = (PageModel as RegulierungListPageModel).GetFirstSelected();
            if (selected != null)
                _listView.ScrollTo(selected, ScrollToPosition.Center, true);
        }
    }
}
