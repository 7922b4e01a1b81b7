/*
 * Shows ResourceDuenger items from the page model in a grouped list of DuengerCell rows. Row taps
 * are passed to the page model, and each appearance rebinds the list and scrolls to the first
 * selected item.
 */
using Xamarin.Forms;
using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.PageModels;
using ELSA.Views;

namespace ELSA.Pages
{
	public class DuengerListPage : ModeledListPage <DuengerCell>
	{
		ListView _listView;

		public DuengerListPage() : base()
		{
			Title = "Dünger";

			_listView = new ListView ();
			_listView.ItemTemplate = new DataTemplate (typeof(DuengerCell));
			_listView.HasUnevenRows = true;
			_listView.SeparatorColor = ThemeManager.Instance.ThemeGroupHeaderColors;
			// Only IEntity items the model accepts are passed on. Clearing SelectedItem removes
			// the highlight so the same row can fire again, and the resulting null selection is
			// skipped by the null check.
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

			// Items must be a sequence of groups that each expose a Key, because both header
			// bindings read "Key".
			_listView.ItemsSource = this.PageModel.Items;
			_listView.IsGroupingEnabled = true;
			_listView.GroupDisplayBinding = new Binding("Key");
			_listView.GroupShortNameBinding = new Binding("Key");
			_listView.GroupHeaderTemplate = new DataTemplate(typeof(ListHeaderCell));

			// The cast requires PageModel to be a DuengerListPageModel; when nothing is selected,
			// no scrolling happens.
			ResourceDuenger res = ((DuengerListPageModel)this.PageModel).GetFirstSelected ();
			if(res != null)
			{
				_listView.ScrollTo (res, ScrollToPosition.Start, true);
			}
		}
	}
}
