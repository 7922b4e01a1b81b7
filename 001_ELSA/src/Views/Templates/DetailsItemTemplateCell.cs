/*
 * Builds a list row that shows a Property's name and value, with font size, width and padding
 * taken from AndroidDeviceHelper depending on whether the device is a phone or a tablet. The
 * constructor creates both labels and a starting row that holds only the value label. Each time
 * the binding context changes, the row is replaced by a new StackLayout whose children, colours
 * and alignment depend on the Property's Type. UpdateView then fills in the value label's text
 * from the same Property, and HandlePropertyChanged runs UpdateView again.
 */
using ELSA.Entities.Helper;
using ELSA.Entities.Properties;
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace ELSA.Views.Templates
{
    public class DetailsItemTemplateCell : ViewCell
    {
		/// <summary>
		/// Bound to the Property's Name in the constructor; only the FormattedGeneric,
		/// FormattedGenericDecimal, SimpleLabelText and default layouts show it.
		/// </summary>
		private Label propertyNameLabel{ get; set;}
		private ExtendedEntry propertyEditValueEntry{ get; set;}
		/// <summary>
		/// Has no binding; UpdateView writes its Text directly, so the text changes only when
		/// UpdateView runs.
		/// </summary>
		public Label propertyValueLabel{ get; set;}

		public DetailsItemTemplateCell ()
		{
			// On an idiom that is neither phone nor tablet these stay zero, so the labels get font
			// size 0 and there is no minimum width or padding.
			double fontLabelSmall = 0;
			double widthMinName = 0;
			Thickness padding = 0;
			if (Device.Idiom == TargetIdiom.Phone) {
				fontLabelSmall = ELSA.Entities.Helper.AndroidDeviceHelper.PhoneFontLabelSmall;
				widthMinName = AndroidDeviceHelper.TwohundretWidthPhone;
				padding = AndroidDeviceHelper.SixteenAllPhonePadding;
			} else if (Device.Idiom == TargetIdiom.Tablet) {
				fontLabelSmall = ELSA.Entities.Helper.AndroidDeviceHelper.TabletFontLabelMedium;
				widthMinName = AndroidDeviceHelper.TwohundretWidthTablet;
				padding = AndroidDeviceHelper.SixteenAllTabletPadding;
			}
			propertyNameLabel = new Label {
				YAlign = TextAlignment.Center,
				FontSize = fontLabelSmall, 
				FontAttributes = FontAttributes.None,
				TextColor = Color.Black, 
				HorizontalOptions = LayoutOptions.StartAndExpand, MinimumWidthRequest = widthMinName };
			propertyNameLabel.SetBinding (Label.TextProperty, "Name");

			propertyValueLabel = new Label{
				YAlign = TextAlignment.Center, 
				XAlign = TextAlignment.End,
				FontSize = fontLabelSmall,
				TextColor = Color.Gray, 
				HorizontalOptions = LayoutOptions.End,
				LineBreakMode = LineBreakMode.TailTruncation};

			StackLayout stackLayoutValues = new StackLayout {
				Padding =  padding,
				VerticalOptions = LayoutOptions.StartAndExpand, 
				Orientation = StackOrientation.Horizontal, 
				Children = { propertyValueLabel }
			};

			// Starting row with only the value label; OnBindingContextChanged replaces it once a
			// Property is bound.
			this.View = stackLayoutValues;
		}

		/// <summary>
		/// Picks the row layout by Property.Type. Button, MenuButton, SyncButton, the two formatted
		/// types and SimpleLabelText each get their own arrangement, and every other type falls to
		/// the last branch, where name and value are 10 units apart.
		/// </summary>
		protected override void OnBindingContextChanged ()
		{
			double imageSizeSmall = 0;
			Thickness phonePaddingLeftRightBottom = 0;
			Thickness phonePadding = 0;
			if (Device.Idiom == TargetIdiom.Phone) {
				imageSizeSmall =  ELSA.Entities.Helper.AndroidDeviceHelper.FifteenWidthPhone;
				phonePaddingLeftRightBottom = ELSA.Entities.Helper.AndroidDeviceHelper.SixteenAllRightTenPhonePadding;
				phonePadding = ELSA.Entities.Helper.AndroidDeviceHelper.SixteenAllPhonePadding;
			} else if (Device.Idiom == TargetIdiom.Tablet) {
				imageSizeSmall = ELSA.Entities.Helper.AndroidDeviceHelper.FifteenWidthTablet;
				phonePaddingLeftRightBottom = ELSA.Entities.Helper.AndroidDeviceHelper.SixteenAllRightTenTabletPadding;
				phonePadding = ELSA.Entities.Helper.AndroidDeviceHelper.SixteenAllTabletPadding;
			}

			// The cast assumes Application.Current is an App; only the Button branch reads this
			// mode.
			var mode = (Xamarin.Forms.Application.Current as App).Enable;
			Property property = this.BindingContext as Property;
			// A context that is null or is not a Property is logged to standard error, and the
			// View built earlier is kept.
			if (property == null)
			{
				System.Console.Error.WriteLine("DetailsItemTemplateCell:OnBindingContextChanged() null pointer for binding context found");
				return;
			}

			// Label settings changed in the branches below start again from the constructor's, so
			// none of them persist if the same cell is bound again.
			propertyValueLabel.TextColor = Color.Gray;
			propertyValueLabel.FontAttributes = FontAttributes.None;
			propertyValueLabel.XAlign = TextAlignment.End;
			propertyValueLabel.HorizontalOptions = LayoutOptions.End;
			if (property.Type == PropertyType.Button)
			{
				// Disabled mode greys the button text; every other mode shows it in black.
				if (mode == App.EnableMode.Disabled)
				{
					propertyValueLabel.TextColor = Color.Gray;
				}
				else
				{
					propertyValueLabel.TextColor = Color.Black;
				}
				propertyValueLabel.FontAttributes = FontAttributes.Italic;
				propertyValueLabel.HorizontalOptions = LayoutOptions.StartAndExpand;

				// The icon file name is "forward" followed by the theme's icon suffix, so the
				// arrow image follows the current theme.
				Image imageForward = new Image { Source = "forward" + ThemeManager.Instance.ThemeIcons, HeightRequest = imageSizeSmall, WidthRequest = imageSizeSmall };
				StackLayout stackLayoutValues = new StackLayout
				{
					Padding = phonePaddingLeftRightBottom,
					VerticalOptions = LayoutOptions.StartAndExpand,
					Orientation = StackOrientation.Horizontal,
					Children = {
						propertyValueLabel,
						imageForward
					}
				};
				this.View = stackLayoutValues;
			}
			else if (property.Type == PropertyType.MenuButton)
			{
				// Unlike Button, a menu button stays black in every mode, is not italic, and uses
				// the plain padding instead of the right-ten padding.
				propertyValueLabel.TextColor = Color.Black;
				propertyValueLabel.HorizontalOptions = LayoutOptions.StartAndExpand;

				Image imageForward = new Image { Source = "forward" + ThemeManager.Instance.ThemeIcons, HeightRequest = imageSizeSmall, WidthRequest = imageSizeSmall };
				
				StackLayout stackLayoutValues = new StackLayout
				{
					Padding = phonePadding,
					VerticalOptions = LayoutOptions.StartAndExpand,
					Orientation = StackOrientation.Horizontal,
					Children = {
						propertyValueLabel,
						imageForward
					}
				};
				this.View = stackLayoutValues;
			}
			else if (property.Type == PropertyType.SyncButton) // no property label
			{
                // Black, italic and centred whatever the mode, with no name label and no arrow.
                propertyValueLabel.TextColor = Color.Black;
                propertyValueLabel.FontAttributes = FontAttributes.Italic;
				propertyValueLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;

				StackLayout stackLayoutValues = new StackLayout
				{
					Padding = phonePadding,
					VerticalOptions = LayoutOptions.StartAndExpand,
					Orientation = StackOrientation.Horizontal,
					Children = {
						propertyValueLabel
					}
				};
				this.View = stackLayoutValues;
			}
			else if( property.Type == PropertyType.FormattedGeneric || property.Type == PropertyType.FormattedGenericDecimal)
			{
				// Formatted values show name, value and a forward arrow, and keep the value
				// label's reset gray colour and end alignment.
				Image imageForward = new Image { Source = "forward" + ThemeManager.Instance.ThemeIcons, HeightRequest = imageSizeSmall, WidthRequest = imageSizeSmall };

				StackLayout stackLayoutValues = new StackLayout
				{
					Padding = phonePaddingLeftRightBottom,
					VerticalOptions = LayoutOptions.StartAndExpand,
					Orientation = StackOrientation.Horizontal,
					Children = {
						propertyNameLabel,
						propertyValueLabel,
						imageForward
					}
				};
				this.View = stackLayoutValues;
			}
			else if (property.Type == PropertyType.SimpleLabelText)
			{
				// Text starts at the left of the label here, while the reset value and every other
				// layout align it to the end.
				propertyValueLabel.XAlign = TextAlignment.Start;
				StackLayout stackLayoutValues = new StackLayout
				{
					Padding = phonePaddingLeftRightBottom,
					VerticalOptions = LayoutOptions.StartAndExpand,
					Orientation = StackOrientation.Horizontal,
					Children = {
						propertyNameLabel, propertyValueLabel
					}
				};
				this.View = stackLayoutValues;
			}
			else
			{
				// EndAndExpand lets the value label take the free width beside the name label and
				// sit at its far end.
				propertyValueLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
				StackLayout stackLayoutValues = new StackLayout
				{
					Padding = phonePadding,
					VerticalOptions = LayoutOptions.StartAndExpand,
					Orientation = StackOrientation.Horizontal,
					Spacing = 10,
					Children = {
						propertyNameLabel, propertyValueLabel
					}
				};
				this.View = stackLayoutValues;
			}
			// UpdateView casts the context again and has no null test of its own, so it is called
			// only after the check above has passed.
			UpdateView();
			base.OnBindingContextChanged ();
		}
		/// <summary>
		/// Button, MenuButton, SyncButton and ReadOnlyMenu always show GetFormattedString(), even
		/// without a value. Other types show it only when HasValue is true and show PlaceHolder
		/// otherwise. Example: a SimpleLabelText property with HasValue false shows its
		/// PlaceHolder.
		/// </summary>
		protected void UpdateView()
		{
			Property property = this.BindingContext as Property;
			if (property.HasValue || property.Type == PropertyType.Button || property.Type == PropertyType.MenuButton 
				|| property.Type == PropertyType.SyncButton || property.Type == PropertyType.ReadOnlyMenu)
			{
				propertyValueLabel.Text = property.GetFormattedString();
			}
			else
			{
				propertyValueLabel.Text = property.PlaceHolder;
			}
		}

		/// <summary>
		/// Refreshes only the value text, whatever property name e carries; the layout is not
		/// rebuilt.
		/// </summary>
		protected void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			UpdateView();
		}
	}
}
