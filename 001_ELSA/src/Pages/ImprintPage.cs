/*
 * The HTML and base URL are read once in the constructor through platform services. The title is
 * taken from the page model on each appearance, so PageModel must be set before the page is shown.
 */
using Xamarin.Forms;
using ELSA.PageModels;
using ELSA.Services;

namespace ELSA.Pages
{
    /// <summary>
    /// Shows the imprint from local.html; its styles and images load from the base URL.
    /// </summary>
    public class ImprintPage : ContentPage
    {
        public ImprintPageModel PageModel { get; set; }

        public ImprintPage()
        {
            // The empty back title leaves only the arrow.
            NavigationPage.SetBackButtonTitle(this, "");

            var webView = new BaseUrlWebView { VerticalOptions = LayoutOptions.FillAndExpand };
            webView.Source = new HtmlWebViewSource
            {
                Html = DependencyService.Get<IFileAccess>().LoadHtmlFile("local.html"),
                BaseUrl = DependencyService.Get<IBaseUrl>().Get()
            };

            Content = webView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Title = PageModel.Title;
        }
    }
}
