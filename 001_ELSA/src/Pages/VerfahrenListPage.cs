/*
 * Shows ResourceVerfahren items from the page model in a grouped list of VerfahrenCell rows. Taps
 * go to the page model, and every appearance rebinds the list and scrolls to the first selected
 * item.
 */
using Xamarin.Forms;
using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.PageModels;
using ELSA.Views;


namespace ELSA.Pages
{
	public class VerfahrenListPage : ModeledListPage <VerfahrenCell> 
	{
		ListView _listView;

		public VerfahrenListPage () : base()
		{
			Title = "Verfahren";

			_listView = new ListView ();
			_listView.ItemTemplate = new DataTemplate (typeof(VerfahrenCell));
			_listView.HasUnevenRows = true;
			_listView.SeparatorColor = ThemeManager.Instance.ThemeGroupHeaderColors;
			// Only IEntity items the model accepts are reported, followed by a change
			// notification. The selection is then cleared so tapping the same row again raises
			// ItemSelected.
			_listView.ItemSelected += (sender, e) => 
			{
				var item = e.SelectedItem as IEntity;
				if (item != null && PageModel.ShouldSelectItem(item))
				{
					PageModel.ItemSelected(item);
					PageModel.NotifySelectedItemsChanged();
				}
				_listView.SelectedItem = null;
			};
			Content = new StackLayout
			{
				
				Children =
				{
					_listView,
				}
			};
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			// With grouping on, both the header text and the short index name bind to "Key", so
			// every group in Items must expose one.
			_listView.ItemsSource = this.PageModel.Items;
			_listView.IsGroupingEnabled = true;
			_listView.GroupDisplayBinding = new Binding("Key");
			_listView.GroupShortNameBinding = new Binding("Key");
			_listView.GroupHeaderTemplate = new DataTemplate(typeof(ListHeaderCell));

			// The cast needs PageModel to be a VerfahrenListPageModel; a null result skips
			// scrolling.
			ResourceVerfahren res = ((VerfahrenListPageModel)this.PageModel).GetFirstSelected ();
			if(res != null)
			{
				_listView.ScrollTo (res, ScrollToPosition.Start, true);
			}
		}
	}
}
