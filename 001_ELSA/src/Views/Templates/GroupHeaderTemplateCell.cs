/*
 * Builds a bold, theme-coloured section header row whose label shows the bound group's Title. Font
 * size, row height and left padding come from AndroidDeviceHelper, chosen for phone or tablet.
 */
using Xamarin.Forms;
using ELSA.Entities.Properties;
using ELSA.Entities.Helper;

namespace ELSA.Views.Templates
{
    public class GroupHeaderTemplateCell : ViewCell
    {
		public GroupHeaderTemplateCell ()
		{
			double fontLabelMedium = 0;
			int heightSmallLarge = 0;
			Thickness phonePaddingLeft = 0;
			if (Device.Idiom == TargetIdiom.Phone) {
				fontLabelMedium = AndroidDeviceHelper.PhoneFontFourteen;
				heightSmallLarge = AndroidDeviceHelper.TwentyTwoRowHeightPhone;
				phonePaddingLeft = AndroidDeviceHelper.SixteenLeftPhonePadding;
			} else if (Device.Idiom == TargetIdiom.Tablet) {
				fontLabelMedium = AndroidDeviceHelper.TabletFontFourteen;
				heightSmallLarge = AndroidDeviceHelper.TwentyTwoRowHeightTablet;
				phonePaddingLeft = AndroidDeviceHelper.SixteenLeftTabletPadding;
			}

			Label header = new Label {
				YAlign = TextAlignment.Center,
				TextColor = ThemeManager.Instance.ThemeLabelTextColor,
				FontAttributes = FontAttributes.Bold,
				FontSize = fontLabelMedium
			};
			header.SetBinding (Label.TextProperty, "Title");
			// The cell Height and the layout's HeightRequest share this value; on idioms other
			// than phone or tablet it stays zero.
			Height = heightSmallLarge;

			StackLayout stackLayout = new StackLayout { 
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = heightSmallLarge,
				BackgroundColor = ThemeManager.Instance.ThemeGroupHeaderColors,
				Orientation = StackOrientation.Horizontal,
				Padding = phonePaddingLeft,
				Children = { 
					header
				}
			};

			View = stackLayout;
		}

		protected override void OnBindingContextChanged ()
		{
			// The direct cast throws InvalidCastException when the context is some other type; a
			// null context passes through.
			PropertyGroup group = (PropertyGroup)this.BindingContext;
			base.OnBindingContextChanged ();
		}
    }
}
