/*
 * Generic list page that shows a ListPageModel's items using the given cell type and forwards taps
 * to the model. A tap counts only if the item is an IEntity and the model's ShouldSelectItem
 * agrees; the model then records it and is told that the selection changed. Items reload on every
 * appearance, and multi-select models get one more change notice when the page is left.
 */
using Xamarin.Forms;
using ELSA.Services;
using ELSA.Entities;
using ELSA.Views;
using ELSA.PageModels;
using ELSA.Entities.Helper;
using ELSA.Views.ListViews;

namespace ELSA.Pages
{
	public class ModeledListPage<CellType> : ContentPage
		where CellType : ViewCell
	{
		ExtendedListView listView;

		public ListPageModel PageModel { get; set; }

		public ModeledListPage()
		{
            NavigationPage.SetHasNavigationBar(this, true);

            listView = new ExtendedListView()
            {
				RowHeight = 40,
				ItemTemplate = new DataTemplate(typeof(CellType))
			};

			listView.ItemSelected += (sender, e) =>
			{
				var item = e.SelectedItem as IEntity;
				if (item != null && PageModel.ShouldSelectItem(item))
				{
					PageModel.ItemSelected(item);
					PageModel.NotifySelectedItemsChanged();
				}
				// Clearing the selection lets the same row be tapped again; the event this raises
				// carries null and fails the IEntity check.
				listView.SelectedItem = null;
			};

			StackLayout stackLayout = new StackLayout
			{
				BackgroundColor = ThemeManager.Instance.ThemeBGColor,
				Padding = new Thickness(0, 0, 0, 0),
			};

            // On Windows Phone a large bold label sits above the list.
            if (Device.OS == TargetPlatform.WinPhone)
            {
                stackLayout.Children.Add(new Label
                {
                    Text = "Todo",
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                });

                
            }
			listView.HasUnevenRows = true;
			stackLayout.Children.Add(listView);

			stackLayout.VerticalOptions = LayoutOptions.FillAndExpand;

			Content = stackLayout;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			PageModel.ReloadData();

            listView.ItemsSource = PageModel.Items;
			BackgroundColor = ThemeManager.Instance.ThemeBGColor;
		}
   
		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			if (PageModel.AllowsMultiSelection)
			{
				PageModel.NotifySelectedItemsChanged();
			}
		}
	}
}
