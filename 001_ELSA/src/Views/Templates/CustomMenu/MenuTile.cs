/*
 * Plain data for a menu tile: icon and background image names, text, grid column and row, and the
 * page type to open. WidgetTappedEventArgs carries a page type that is set once in its constructor
 * and is read-only afterwards.
 */
using Xamarin.Forms;

namespace ELSA.Views.Templates.CustomMenu
{
	public class MenuTile
	{
		public string IconImage { get; set;}
		public string BackgroundImage { get; set;}
		public string Text { get ;set;}
		public int Column { get; set;}
		public int Row { get; set;}
		public System.Type NavigateType { get; set;}
	}

	public class WidgetTappedEventArgs : System.EventArgs
	{
		private System.Type _page;

		public System.Type Page { get { return _page; } }

		public WidgetTappedEventArgs(System.Type page)
		{
			_page = page;
		}
	}
}
