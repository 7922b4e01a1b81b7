/*
 * A list cell that shows the row item's Title in a label indented 100 units from the left.
 */
using Xamarin.Forms;

namespace ELSA
{
	public class MenuCell : ViewCell
	{
		public MenuCell()
		{
			var label = new Label { YAlign = TextAlignment.Center };
			label.SetBinding(Label.TextProperty, "Title");

			var layout = new StackLayout { Padding = new Thickness(100, 0, 0, 0), Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand,
				Children = { label }
			};

			View = layout;
		}

		protected override void OnBindingContextChanged()
		{
			// Hands the row item to the layout so the Title binding resolves.
			View.BindingContext = BindingContext;
			base.OnBindingContextChanged();
		}
	}
}
