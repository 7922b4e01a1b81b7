/*
 * PSM list page that replaces the inherited list with its own grouped list, with each header bound
 * to its group's Key. Taps follow the same ShouldSelectItem, ItemSelected and
 * NotifySelectedItemsChanged sequence as the base page. On each appearance the list scrolls to the
 * first selected PSM, if there is one.
 */
using ELSA.PageModels;
using Xamarin.Forms;
using ELSA.Services;
using ELSA.Views;
using ELSA.Entities;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
    public class PSMListPage : ModeledListPage<PSMCell>
    {
        private ListView _listView;

        public PSMListPage()
        {
            Title = "PSM";

            this._listView = new ListView()
            {
                ItemTemplate = new DataTemplate(typeof(PSMCell)),
                HasUnevenRows = true           
            };

            _listView.SeparatorColor = ThemeManager.Instance.ThemeGroupHeaderColors;

            this._listView.ItemSelected += (sender, e) =>
            {
                var item = e.SelectedItem as IEntity;
				if (item != null && PageModel.ShouldSelectItem(item))
				{
					PageModel.ItemSelected(item);
					PageModel.NotifySelectedItemsChanged();
				}
                this._listView.SelectedItem = null;
            };

            var layout = new StackLayout();
            layout.Children.Add(_listView);

            // Replacing Content hides the list built by ModeledListPage, although base.OnAppearing
            // still reloads the model into it.
            Content = layout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _listView.ItemsSource = PageModel.Items;

            this._listView.IsGroupingEnabled = true;
            this._listView.GroupDisplayBinding = new Binding("Key");
            this._listView.GroupHeaderTemplate = new DataTemplate(typeof(ListHeaderCell));

            // The cast requires the page model to be a PSMListPageModel; any other model throws
            // here.
            var selectedPSM = ((PSMListPageModel)PageModel).GetFirstSelected();

            if(selectedPSM != null)
            {
                this._listView.ScrollTo(selectedPSM,ScrollToPosition.Start, true);
            }
        }
    }
}
