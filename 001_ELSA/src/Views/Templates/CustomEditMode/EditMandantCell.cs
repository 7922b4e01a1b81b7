/*
 * Builds a list row that shows two bound icons and a bound name label side by side, sized from
 * phone or tablet constants. The constructor picks the label width, font size, both icon sizes,
 * padding and row height by device idiom. It then places the icons and label in a one-row,
 * three-column grid inside a padded horizontal StackLayout. The bindings read Name, IconPath and
 * IconPath_Extended from each row's binding context, all of which MultipleSelection provides.
 */
using ELSA.Entities.Helper;
using Xamarin.Forms;

namespace ELSA.Views.Templates.CustomEditMode
{
	public class EditMandantCell : ViewCell
	{
		public EditMandantCell()
		{
			// Every size stays zero unless the idiom is phone or tablet, so on any other idiom the
			// row gets zero-sized icons, label width, padding and height.
			double TEXT_WIDTH = 0.0, FONT_LABEL_SIZE = 0.0, ICON_SIZE = 0.0, ICON_SIZE_EXT = 0.0;
			// The double converts implicitly to a Thickness, giving zero on all four sides.
			Thickness BORDER_SIZE = 0.0;
			double MAXROWHEIGHT = 0.0;

			if (Device.Idiom == TargetIdiom.Phone)
			{
				TEXT_WIDTH = AndroidDeviceHelper.TwohundretEightyWidthPhone;
				FONT_LABEL_SIZE = AndroidDeviceHelper.PhoneFontLabelSmall;
				ICON_SIZE = AndroidDeviceHelper.TenIconSizePhone;
				ICON_SIZE_EXT = AndroidDeviceHelper.TwentyIconSizePhone;
				BORDER_SIZE = AndroidDeviceHelper.TwentyLeftTenRightPhonePadding;
				MAXROWHEIGHT = AndroidDeviceHelper.FourtyRowHeightPhone;
			}
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				TEXT_WIDTH = AndroidDeviceHelper.TwohundretEightyWidthTablet;
				FONT_LABEL_SIZE = AndroidDeviceHelper.TabletFontLabelMedium;
				ICON_SIZE = AndroidDeviceHelper.TenIconSizeTablet;
				ICON_SIZE_EXT = AndroidDeviceHelper.TenIconSizePhone;
				BORDER_SIZE = AndroidDeviceHelper.TwentyLeftTenRightTabletPadding;
				MAXROWHEIGHT = AndroidDeviceHelper.FourtyRowHeightTablet;
			}
			var nameLabel = new Label();
			nameLabel.SetBinding(Label.TextProperty, "Name");
			nameLabel.VerticalOptions = LayoutOptions.Center;
			nameLabel.FontSize = FONT_LABEL_SIZE;
			nameLabel.WidthRequest = TEXT_WIDTH;
			nameLabel.BindingContextChanged += (sender, e) =>
			{
			};

			var iconImage = new Image
			{
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = ICON_SIZE,
				WidthRequest = ICON_SIZE
			};

			// With OneWay, the image follows IconPath in the source but never writes back to it.
			iconImage.SetBinding(Image.SourceProperty, "IconPath", BindingMode.OneWay);

			var iconImageExtended = new Image
			{
				VerticalOptions = LayoutOptions.Center,
				Aspect = Aspect.AspectFit,
				HeightRequest = ICON_SIZE_EXT,
				WidthRequest = ICON_SIZE_EXT
			};

			// The extended icon reads its own path property, so a row can show it independently of
			// the main icon.
			iconImageExtended.SetBinding(Image.SourceProperty, "IconPath_Extended", BindingMode.OneWay);

			// Each of the two Auto columns is as wide as its icon's request; the Star column gives
			// the label whatever width remains.
			var grid = new Grid
			{
				RowDefinitions =
					{
						new RowDefinition{ Height = new GridLength (1, GridUnitType.Star)},
					},
				ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength (1, GridUnitType.Auto)},
						new ColumnDefinition { Width = new GridLength (1, GridUnitType.Auto)},
						new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star)},
					}
			};
			grid.Children.Add(iconImage, 0, 0);
			grid.Children.Add(iconImageExtended, 1, 0);
			// Children.Add takes the column before the row, so the label lands in the third column
			// of the only row.
			grid.Children.Add(nameLabel, 2, 0);
			var stacklayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = BORDER_SIZE,
				Children = {
					grid
				}
			};

			View = stacklayout;
			// Sets the cell's requested row height from the idiom constant chosen above.
			Height = MAXROWHEIGHT;
		}
	}
}
