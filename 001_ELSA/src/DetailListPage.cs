/*
 * Extends the list page so that picking a row pushes a new DetailPageType page whose binding
 * context is the picked item.
 */
using Xamarin.Forms;

namespace ELSA
{
	public class DetailListPage<ItemType, CellType, DetailPageType> : ListPage<ItemType, CellType> where ItemType : class where CellType : ViewCell where DetailPageType : ContentPage, new()
	{
		public DetailListPage()
			: base()
		{
			// detail item gets pushed to NavigationStack on OnItemSelected
			listView.ItemSelected += (sender, e) =>
			{
				var item = e.SelectedItem;
				var detailPage = createDetailPage<DetailPageType>();
				detailPage.BindingContext = item;
				this.Navigation.PushAsync(detailPage);
			};
		}

		/// <summary>
		/// The new() constraint lets the page type be built directly, with no reflection.
		/// </summary>
		static T createDetailPage<T>() where T : ContentPage, new()
		{
			return new T();
		}
    }
}
