/*
 * Defines list cells that show one bound text property in a themed horizontal row; RangArtCell
 * binds that label to Rangart.
 */
using Xamarin.Forms;
using ELSA.Data;
using ELSA.Services;
using TinyIoC;

namespace ELSA
{
	public class RangArtCell : ItemCell
	{
		public RangArtCell()
			:base("Rangart")
		{
		}
	}
		
	public class ItemCell : ViewCell
	{
		protected Label _label;

		public ItemCell(string propertyKey)
		{
			// These values stay zero when the idiom is neither phone nor tablet.
			double labelFontSize = 0;
			Thickness labelMargin = 0;

			if (Device.Idiom == TargetIdiom.Phone)
			{
				labelFontSize = ELSA.Entities.Helper.AndroidDeviceHelper.PhoneFontLabelSmall; 
				labelMargin = ELSA.Entities.Helper.AndroidDeviceHelper.TwentyLeftPhonePadding;
			}

			if (Device.Idiom == TargetIdiom.Tablet)
			{
				labelFontSize = ELSA.Entities.Helper.AndroidDeviceHelper.TabletFontLabelMedium; 
				labelMargin = ELSA.Entities.Helper.AndroidDeviceHelper.TwentyLeftTabletPadding;
			}				

			_label = new Label {  YAlign = TextAlignment.Center, FontSize = labelFontSize};
			// The binding path is the property name given by the subclass, resolved against the
			// row item.
			_label.SetBinding(Label.TextProperty, propertyKey);

			// The background color is read once at construction, so a later theme change does not
			// recolor cells that already exist.
			var layout = new StackLayout { Padding = labelMargin, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand, BackgroundColor = Entities.Helper.ThemeManager.Instance.ThemeBGColor,
				Children = { _label }
			};

			View = layout;
		}

		protected void Save()
		{
		}

		protected override void OnBindingContextChanged()
		{
			// Passes the row item down to the layout so the label's binding resolves against it.
			View.BindingContext = BindingContext;
			base.OnBindingContextChanged();
		}
	}
}
