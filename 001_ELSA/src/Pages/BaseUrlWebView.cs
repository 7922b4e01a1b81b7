/*
 * A WebView subclass that adds no behavior beyond the base view.
 */
using Xamarin.Forms;

namespace ELSA.Pages
{
	public class BaseUrlWebView: WebView
	{
		public BaseUrlWebView()
		{

		}
	}
}
