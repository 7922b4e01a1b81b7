using ELSA.PageModels.Selection;
using Xamarin.Forms;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
	/// <summary>
	/// Animal selection page; delete and save appear only when the page model allows them.
	/// </summary>
	public class TiereSelectionPage : FormPage
	{
		public TiereSelectionPage()
		{
			NavigationPage.SetBackButtonTitle(this, "");
			Title = "Tier";
			NavigationPage.SetHasNavigationBar(this, true);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Data is refreshed before the toolbar is built, so the save flag reflects an animal
			// type chosen on the list page.
			RefreshData();
			UpdateToolbar();
		}

		protected override void UpdateToolbar()
		{
			// Cleared first because OnAppearing runs on every return to the page.
			ToolbarItems.Clear();
			if ((PageModel as TiereSelectionPageModel).ShouldShowDestroyOpportunity)
				ToolbarItems.Add(new ToolbarItem("Löschen", "trash" + ThemeManager.Instance.ThemeIcons, () =>
				{
					PageModel.Destroy();
				}, ToolbarItemOrder.Default));

			if ((PageModel as TiereSelectionPageModel).ShouldShowSaveOpportunity)
				ToolbarItems.Add(new ToolbarItem("Speichern", "save" + ThemeManager.Instance.ThemeIcons, () =>
				{
					PageModel.Done();
				}, ToolbarItemOrder.Default));
		}
	}
}
