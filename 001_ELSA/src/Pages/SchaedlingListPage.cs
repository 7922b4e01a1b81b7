/*
 * Shows the page model's Items in a grouped ListView of SchaedlingCell rows and forwards accepted
 * taps to the page model. The item source and the grouping are applied on every appearance. Group
 * headers use ListHeaderCell and bind to each group's Key. Afterwards the list scrolls to the
 * first selected entity, if there is one.
 */
using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.PageModels;
using ELSA.Views;
using Xamarin.Forms;

namespace ELSA.Pages
{
    public class SchaedlingListPage : ModeledListPage<SchaedlingCell>
    {
        ListView _listView;

        public SchaedlingListPage()
        {
            Title = "Schaderreger";

			_listView = new ListView
			{
				ItemTemplate = new DataTemplate(typeof(SchaedlingCell)),
                HasUnevenRows = true,
                SeparatorColor = ThemeManager.Instance.ThemeGroupHeaderColors,
            };

            // An entity is passed on only when ShouldSelectItem returns true. ItemSelected runs
            // before NotifySelectedItemsChanged, so listeners see the updated selection.
            _listView.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem is IEntity element)
					if (PageModel.ShouldSelectItem(element))
					{
						PageModel.ItemSelected(element);
						PageModel.NotifySelectedItemsChanged();
					}

				// Setting null clears the highlight and re-arms the row. The null event it raises
				// is skipped by the IEntity test.
				_listView.SelectedItem = null;
			};

			var layout = new StackLayout();
			layout.Children.Add(_listView);

            Content = layout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
			
            _listView.ItemsSource = PageModel.Items;

            // With grouping enabled, Items must hold groups that expose a Key. The same Key is
            // shown in each header and in the short-name index.
            _listView.IsGroupingEnabled = true;
            _listView.GroupDisplayBinding = new Binding("Key");
            _listView.GroupShortNameBinding = new Binding("Key");
            _listView.GroupHeaderTemplate = new DataTemplate(typeof(ListHeaderCell));
            
			// The cast assumes a SchaedlingListPageModel. ScrollTo centres the item with
			// animation.
			var selected = (PageModel as SchaedlingListPageModel).GetFirstSelected();
            if (selected != null)
                _listView.ScrollTo(selected, ScrollToPosition.Center, true);
        }
    }
}
