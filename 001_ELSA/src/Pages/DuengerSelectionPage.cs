/*
 * Lets the user fill in a grouped list of properties that is bound to the page model's
 * PropertyGroups. Each time the page appears it refreshes the data and rebuilds the toolbar.
 * Delete and save buttons appear only when the app is enabled and the page model allows them. A
 * tapped Text or Number property opens an input prompt, and any other property type goes to the
 * page model.
 */
using System;

using Xamarin.Forms;
using ELSA.Views.Templates;
using ELSA.Views.ListViews;
using ELSA.Entities.Properties;
using ELSA.PageModels;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
    public class DuengerSelectionPage : FormPage
    {
        public DuengerSelectionPage() :base()
        {
            Title = "Dünger";
            NavigationPage.SetHasNavigationBar(this, true);
            _listView = new ExtendedListView()
            {
                IsGroupingEnabled = true
            };

            // The handler is the OnItemSelected override further down.
            _listView.ItemSelected += OnItemSelected;
            _listView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "PropertyGroups");

            _listView.GroupHeaderTemplate = new DataTemplate(typeof(GroupHeaderTemplateCell));
            // Cells are chosen per item by FormsItemSelector instead of one fixed template, and
            // HasUnevenRows lets those cells differ in height.
            _listView.ItemTemplateSelector = new FormsItemSelector();
            _listView.HasUnevenRows = true;
            _listView.IsGroupingEnabled = true;


            var stack = new StackLayout();
            stack.VerticalOptions = LayoutOptions.StartAndExpand;
            stack.Children.Add(_listView);

            Content = stack;
        }
        
		protected override void OnAppearing()
		{
			base.OnAppearing();
            var app = Application.Current as App;
			RefreshData();

			// Add toolbar
			ToolbarItems.Clear();

			if (app._isEnabled)
			{
                // The page model must be a DuengerSelectionPageModel for this cast to give the two
                // visibility flags.
                if ((this.PageModel as DuengerSelectionPageModel).ShouldShowDestroyOpportunity)
                {

                    ToolbarItems.Add(new ToolbarItem("Löschen", "trash" + ThemeManager.Instance.ThemeIcons, () =>
                    {
                        PageModel.Destroy();
                    }, ToolbarItemOrder.Default));
                }
                if ((this.PageModel as DuengerSelectionPageModel).ShouldShowSaveOpportunity)
                {
                    ToolbarItems.Add(new ToolbarItem("Speichern", "save" + ThemeManager.Instance.ThemeIcons, () =>
                    {
                        PageModel.Done();
                    }, ToolbarItemOrder.Default));

                }
			}
		}

		public override void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {


			if (e.SelectedItem != null)
			{
				Property element = ((Property)e.SelectedItem);

			   
				// Free-entry types need a typed value and go to PromptCommand; every other type is
				// handed to the page model to deal with.
				if (element.Type == PropertyType.Text || element.Type == PropertyType.Number)
					PromptCommand(element);
				else
					PageModel.OnPropertySelected(element);

				// Clearing the selection lets the same row be tapped again. It raises ItemSelected
				// with a null item, which the check above ignores.
				_listView.SelectedItem = null;
			}

		}
    }
}
