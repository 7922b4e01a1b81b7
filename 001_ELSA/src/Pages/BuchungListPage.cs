/*
 * Shows Buchung entries as a grouped list of BuchungCell rows that come from the page model, and
 * keeps the list in step with deletions. Taps are passed to the page model, and then the selection
 * is cleared so the same row can be tapped again. A delete message sent by a cell removes that
 * cell's ActionBuchung on the main thread, reloads the model and rebuilds the list. RefreshPage
 * runs on every appearance and after each change: it rebinds the items and shows the clear-all
 * toolbar button only when the model allows it.
 */
using System;
using Xamarin.Forms;
using ELSA.Entities;
using ELSA.Data;
using ELSA.Entities.Helper;

using ELSA.Views;
using ELSA.PageModels;

namespace ELSA.Pages
{
	public class BuchungListPage : ModeledListPage<BuchungCell>
	{
		ListView _listView;
		public BuchungListPage() : base()
		{
			NavigationPage.SetBackButtonTitle(this, "");
			Title = "Buchungen";
			_listView = new ListView();
			_listView.ItemTemplate = new DataTemplate(typeof(BuchungCell));
			_listView.HasUnevenRows = true;
			_listView.SeparatorColor = ThemeManager.Instance.ThemeGroupHeaderColors;
			// Items that are not IEntity, or that the page model declines through
			// ShouldSelectItem, are ignored; in every case the row is deselected afterwards.
			_listView.ItemSelected += (sender, e) =>
			{
				IEntity item = e.SelectedItem as IEntity;
				if (item != null && PageModel.ShouldSelectItem(item))
				{
					PageModel.ItemSelected(item);
					PageModel.NotifySelectedItemsChanged();
				}
				// Clearing the selection raises ItemSelected again with a null item, and the null
				// check above skips that second call.
				_listView.SelectedItem = null;
			};

			var navPageStackLayout = new StackLayout();
			navPageStackLayout.Children.Add(_listView);

			// The sender is a BuchungCell whose BindingContext is expected to be the ActionBuchung
			// to delete; PageModel must be a BuchungListPageModel for the cast to work.
			MessagingCenter.Subscribe<BuchungCell>(this, BuchungCell.DeleteMessageKey, (buchungCell) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{ 
					BuchungListPageModel pm = (PageModel as BuchungListPageModel);
					pm.DeleteItem(buchungCell.BindingContext as ActionBuchung);
					pm.ReloadData();
					RefreshPage();
				});
			}, null);

			this.Content = navPageStackLayout;
            
		}

        private void RefreshPage()
        {
            // Setting the source to null first makes the ListView rebind even when PageModel.Items
            // returns the same collection object.
            _listView.ItemsSource = null;
            _listView.ItemsSource = PageModel.Items;
            _listView.IsGroupingEnabled = true;
            _listView.GroupDisplayBinding = new Binding("Key");
            _listView.GroupHeaderTemplate = new DataTemplate(typeof(ListHeaderCell));
            // The toolbar is rebuilt from scratch on every refresh, so the clear button never
            // appears twice.
            this.ToolbarItems.Clear();
            if ((PageModel as BuchungListPageModel).ShouldShowDestroyOpportunity)
            {
                this.ToolbarItems.Add(new ToolbarItem("Löschen", "broom.png", () =>
                {
                    ConfirmDelete();
                }, ToolbarItemOrder.Default, 0));
            }
        }

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			RefreshPage();
		}


		/// <summary>
		/// After the user confirms, the list is cleaned, reloaded and redrawn; cancelling leaves
		/// everything unchanged.
		/// </summary>
		public async void ConfirmDelete()
		{
			if (await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync ("", "Wollen Sie wirklich alle bestätigten Buchungen ausblenden? Dies kann nicht rückgängig gemacht werden.", "Ok", "Abbrechen")) {
				(PageModel as BuchungListPageModel).CleanBuchungList ();
				PageModel.ReloadData();
                RefreshPage();
                this.ToolbarItems.Clear();
			}
		}
	}
}
