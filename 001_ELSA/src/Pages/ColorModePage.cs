/*
 * Lists the themes from the page model and switches the app's colour mode when one is tapped, then
 * goes back. PageModel must be set before the page appears, because OnAppearing reloads it and
 * binds its _modes list; each row shows a theme's Name.
 */
using Xamarin.Forms;
using ELSA.PageModels;
using ELSA.Entities.Helper;

namespace ELSA.Pages
{
    /// <summary>
    /// Theme picker. Choosing a theme sets the colour mode and goes back.
    /// </summary>
    public class ColorModePage : ContentPage
    {
        ListView _listView;

        public ColorModePageModel PageModel { get; set; }

        public ColorModePage()
        {
            Title = "Farbmodus";
            NavigationPage.SetHasNavigationBar(this, true);

            var template = new DataTemplate(typeof(TextCell));
            template.SetBinding(TextCell.TextProperty, "Name");

            _listView = new ListView() { ItemTemplate = template };

            // The null check skips the event raised when a selection is cleared.
            _listView.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    var theme = e.SelectedItem as Theme;
                    // "m" is monochrome, any other mode is the coloured ELSA theme.
                    ((App)Application.Current).SetMode(theme.Name == "Monochrome" ? "m" : "e");
                    Navigation.PopAsync();
                }
            };

            var layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = ThemeManager.Instance.ThemeBGColor
            };

            layout.Children.Add(_listView);
            Content = layout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reloaded on every appearance, so the list follows the current themes.
            PageModel.Reload();
            _listView.ItemsSource = PageModel._modes;
        }
    }
}
