/*
 * Lists the page model's Items as QualitaetCell rows in a flat ListView without grouping. A tap
 * hands the entity to the page model when ShouldSelectItem allows it, then clears the list's
 * selection. On each appearance the item source is reassigned and the list scrolls to the first
 * selected item.
 */
using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.PageModels;
using ELSA.Views;
using Xamarin.Forms;

namespace ELSA.Pages
{
    public class QualitaetListPage : ModeledListPage<QualitaetCell>
    {
        ListView _listView;

        public QualitaetListPage()
        {
            Title = "Qualität";
			_listView = new ListView
			{
				ItemTemplate = new DataTemplate(typeof(QualitaetCell))
			};

            _listView.HasUnevenRows = true;
            _listView.SeparatorColor = ThemeManager.Instance.ThemeGroupHeaderColors;

            // Items that are not IEntity, and those the model rejects, are ignored, but the
            // highlight is still cleared.
            _listView.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem is IEntity element)
					if (PageModel.ShouldSelectItem(element))
					{
						PageModel.ItemSelected(element);
						PageModel.NotifySelectedItemsChanged();
					}

				// Resetting SelectedItem lets the same row be tapped again. The resulting null
				// event passes through harmlessly.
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
			
            // Reassigning on each appearance picks up the current Items collection of the page
            // model.
            _listView.ItemsSource = PageModel.Items;

            // The cast requires a QualitaetListPageModel. When nothing is selected, no scrolling
            // happens.
            var selected = (PageModel as QualitaetListPageModel).GetFirstSelected();
            if (selected != null)
                _listView.ScrollTo(selected, ScrollToPosition.Center, true);
        }
    }
}
