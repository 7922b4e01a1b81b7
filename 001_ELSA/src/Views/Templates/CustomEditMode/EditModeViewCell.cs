/*
 * Builds a list row with one bound icon and a bound name label, sized from phone or tablet
 * constants, and defines a plain data class for selectable rows. The cell constructor picks sizes
 * by device idiom, puts the icon in an Auto column and the label in a Star column of a one-row
 * grid, and wraps the grid in a padded horizontal StackLayout. MultipleSelection carries the Name
 * and IconPath values that the bindings read, along with a selection flag, an ID string and an
 * extended icon path.
 */
using ELSA.Entities.Helper;
using Xamarin.Forms;

namespace ELSA.Views.Templates.CustomEditMode
{
	public class EditModeViewCell : ViewCell
	{
        public EditModeViewCell()
		{
            // These stay zero unless the idiom is phone or tablet, so any other idiom yields a
            // zero-sized icon, zero padding and zero row height.
            double TEXT_WIDTH = 0.0, FONT_LABEL_SIZE = 0.0, ICON_SIZE = 0.0;
            Thickness BORDER_SIZE = 0.0;
            double MAXROWHEIGHT = 0.0;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                TEXT_WIDTH = AndroidDeviceHelper.TwohundretEightyWidthPhone;
                FONT_LABEL_SIZE = AndroidDeviceHelper.PhoneFontLabelSmall;
                ICON_SIZE = AndroidDeviceHelper.TenIconSizePhone;
                BORDER_SIZE = AndroidDeviceHelper.TwentyLeftTenRightPhonePadding;
                MAXROWHEIGHT = AndroidDeviceHelper.FourtyRowHeightPhone;
            }
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                TEXT_WIDTH = AndroidDeviceHelper.TwohundretEightyWidthTablet;
                FONT_LABEL_SIZE = AndroidDeviceHelper.TabletFontLabelMedium;
                ICON_SIZE = AndroidDeviceHelper.TenIconSizeTablet;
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

			// OneWay binding: the image source follows IconPath but never writes back to it.
			iconImage.SetBinding(Image.SourceProperty, "IconPath", BindingMode.OneWay);

			// The Auto column takes the icon's requested width; the Star column gives the label
			// all remaining width.
			var grid = new Grid
			{
				RowDefinitions =
					{
                        new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
					},
				ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength (1, GridUnitType.Auto)},
						new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star)}
					}
			};
			grid.Children.Add(iconImage, 0, 0);
			// Column index comes before row index, so the label sits in the second column.
			grid.Children.Add(nameLabel, 1, 0);
			var stacklayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = BORDER_SIZE,
				Children = {
					grid
				}
			};

			View = stacklayout;
            // Sets the cell's requested row height from the idiom constant.
            Height = MAXROWHEIGHT;
		}
	}
	
	/// <summary>
	/// No property-change notifications are raised, so bound cells show values set before binding
	/// but not later edits.
	/// </summary>
	public class MultipleSelection
	{
		public string IconPath { get; set; }
		public string Name { get; set; }
		public bool IsSelected { get; set; }
		public string MandantID { get; set; }
		public string IconPath_Extended { get; set; }
	}

}
