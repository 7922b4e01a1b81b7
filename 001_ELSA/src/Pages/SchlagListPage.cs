/*
 * Lists ResourceSchlag items in groups under a button that switches all rows between the full
 * SchlagGridCell layout and SchlagGridCellMinimal. Row taps are forwarded to the page model. Each
 * appearance rebinds the items, sets up grouping with SchlagListHeaderCell headers, and scrolls to
 * the first selected item.
 */
using Xamarin.Forms;

using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.PageModels;
using ELSA.Tools;
using ELSA.Views;

namespace ELSA.Pages
{
	public class SchlagListPage : ModeledListPage<SchlagGridCell>
	{
		ListView _listView;
		/// <summary>
		/// Starting as false matches the initial full template and the button text "Details
		/// ausblenden".
		/// </summary>
		bool _MinimalView = false;
		DataTemplate _MinView;
		DataTemplate  _MaxView;

		public SchlagListPage () : base()
		{
			
			// Both templates are built once and reused, so toggling only swaps ItemTemplate.
			_MaxView = new DataTemplate (typeof(SchlagGridCell));
			_MinView = new DataTemplate (typeof(SchlagGridCellMinimal));

			Title = "Schläge";

			_listView = new ListView ();
			_listView.ItemTemplate = new DataTemplate (typeof(SchlagGridCell));
			_listView.SeparatorVisibility = SeparatorVisibility.None;

			// Only entities the model accepts are reported. Resetting SelectedItem to null lets
			// the same row be tapped again, and the null event this raises fails the null check.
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

			var hide = new Button
			{
				BorderWidth = 4,
				BorderColor =Color.White,
				BorderRadius = 0,
				Text = "Details ausblenden",
				TextColor = Color.White,
				BackgroundColor = ThemeManager.Instance.ThemeGroupHeaderColors,
			};

			hide.Clicked += (sender, e) =>
			{
				// The first click sets the flag to true, shows "Details anzeigen" and the minimal
				// rows; a second click restores the full rows and "Details ausblenden".
				this._MinimalView = !this._MinimalView;

				hide.Text = this._MinimalView ? "Details anzeigen": "Details ausblenden";
				_listView.ItemTemplate = this._MinimalView? this._MinView : this._MaxView;
				// Each switch is written to the device log under "ELSA-Mobile.Ansicht", naming the
				// view now in use.
				Helper.WriteDeviceLogging (this._MinimalView ? "Reduzierte Ansicht" : "Detailierte Ansicht", "ELSA-Mobile.Ansicht", MsgType.MSG);
			};

			_listView.HasUnevenRows = true;

			Content = new StackLayout
			{
				Children = 
				{
					hide,
					_listView,
				}
			};

		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			_listView.ItemsSource = this.PageModel.Items;
			_listView.IsGroupingEnabled = true;
			// Only the header text binds to "Key", so each group in Items needs a Key property.
			_listView.GroupDisplayBinding = new Binding("Key");
			_listView.GroupHeaderTemplate = new DataTemplate(typeof(SchlagListHeaderCell));

			// Requires PageModel to be a SchlagListPageModel; with no selection the list stays at
			// its current position.
			ResourceSchlag res = ((SchlagListPageModel)this.PageModel).GetFirstSelected ();
			if(res != null)
			{
				_listView.ScrollTo (res, ScrollToPosition.Start, true);
			}
		}
	}
}
