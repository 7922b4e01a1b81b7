/*
 * Builds a grouped-list header row: a themed horizontal strip with one label bound to the group's
 * Key, sized and padded by whether the device is a phone or tablet.
 */
namespace ELSA.Views
{
	using ELSA.Entities.Helper;
	using Xamarin.Forms;

	public class ListHeaderCell : ViewCell
	{
		public ListHeaderCell()
		{
			var rowHeight = 0;
			var labelFontSize = 0.0;
			var innerLabelFontSize = 0.0;
			var headerPadding = new Thickness(0);
			// Idioms other than phone or tablet keep the zero defaults, so the row gets zero
			// height and zero padding.
			if (Device.Idiom == TargetIdiom.Phone)
			{
				rowHeight = AndroidDeviceHelper.TwentyTwoRowHeightPhone;
				labelFontSize = AndroidDeviceHelper.PhoneFontLabelSmall;
				innerLabelFontSize = 16;
				headerPadding = AndroidDeviceHelper.TwentyLeftPhonePadding;
			}
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				rowHeight = 26;
				labelFontSize = AndroidDeviceHelper.TabletFontLabelMedium;
				innerLabelFontSize = 18;
				headerPadding = AndroidDeviceHelper.TwentyLeftTabletPadding;
			}

			var label = new Label {
				FontSize = labelFontSize,
				TextColor =  ThemeManager.Instance.ThemeLabelTextColor,

				VerticalOptions = LayoutOptions.Center};
			// This replaces the size set above, so the label shows at 16 on a phone and 18 on a
			// tablet.
			label.FontSize = innerLabelFontSize;
			label.SetBinding(Label.TextProperty, "Key");

			var header = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = ThemeManager.Instance.ThemeGroupHeaderColors,
				Padding = headerPadding,
				Orientation = StackOrientation.Horizontal,
				Children =
				{
					label
				}
			};
			View = header;
			Height = rowHeight;
		}
	}
}
