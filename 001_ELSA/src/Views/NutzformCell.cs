/*
 * Renders one selectable ResourceNutzform row as a checked or unchecked icon next to a name label
 * bound to Name. The constructor builds the layout once, with sizes chosen by device idiom. When
 * the binding context changes, the context is passed down to the view so the label binds, and
 * UpdateView shows exactly one of the two icons according to Selected.
 */
using ELSA.Entities;
using ELSA.Entities.Helper;
using Xamarin.Forms;

namespace ELSA.Views
{
    public class NutzformCell : SelectionCell
    {
	    private Image _checkImage;
		private Image _uncheckedImage;

		public NutzformCell ()
		{
			Init ();
		}

		private void Init()
        {
            // All sizes, including the row height, stay zero when the idiom is neither phone nor
            // tablet, because only those two branches assign them.
            double fontSize = 0;
            double iconSize = 0;
            Thickness padding = 0;
            double space = 0;
            int height = 0;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                fontSize = AndroidDeviceHelper.PhoneFontLabelSmall;
                iconSize = AndroidDeviceHelper.TenIconSizePhone;
                padding = AndroidDeviceHelper.TwentyLeftRightFourBottomPhonePadding;
                space = AndroidDeviceHelper.FourSpacingPhone;
                height = AndroidDeviceHelper.ThirtyTwoRowHeightPhone;
            }
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                fontSize = AndroidDeviceHelper.TabletFontLabelMedium;
                iconSize = AndroidDeviceHelper.TenIconSizeTablet;
                padding = AndroidDeviceHelper.TwentyLeftRightFourBottomTabletPadding;
                space = AndroidDeviceHelper.FourSpacingTablet;
                height = AndroidDeviceHelper.ThirtyTwoRowHeightTablet;
            }

            var lblName = new Label { HorizontalOptions = LayoutOptions.End, FontSize = fontSize, YAlign = TextAlignment.Center };
            lblName.SetBinding(Label.TextProperty, "Name");

			// The checked icon's file name is "moon" plus the current theme's icon suffix. It is
			// read only once here, so a later theme change does not swap the icon of a cell that
			// is already built.
			_checkImage = new Image{Aspect = Aspect.AspectFit, WidthRequest = iconSize, HeightRequest = iconSize, Source = ImageSource.FromFile("moon"+ThemeManager.Instance.ThemeIcons)};
            _uncheckedImage = new Image{Aspect = Aspect.AspectFit, WidthRequest = iconSize, HeightRequest = iconSize, Source = ImageSource.FromFile("uncheck")};

			// Both icons are always children of the row. Only their IsVisible flags, set in
			// UpdateView, decide which one appears.
			var baseLayout = new StackLayout
			{
                Padding = padding,
                Spacing = space,
                VerticalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Children = { 
                    _checkImage,
                    _uncheckedImage,
                    new StackLayout {
                        Orientation = StackOrientation.Vertical,
						Children = { 
                            new StackLayout{Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand, Children = { lblName } } 
						} 
					} 
				}
			};
			View = baseLayout;
            Height = height;
		}


		protected override void UpdateView ()
		{
			// A null context or another type than ResourceNutzform leaves the icons as they are.
			var item = BindingContext as ResourceNutzform;
			if (item == null)
				return;
			_checkImage.IsVisible = item.Selected;
			_uncheckedImage.IsVisible = !item.Selected;
		}
            
		/// <summary>
		/// Re-reads Selected on any property change, whichever property the event names.
		/// </summary>
		protected void HandlePropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			UpdateView ();
		}

		protected override void OnBindingContextChanged ()
		{
			// The inner view gets the context first, so the label's Name binding resolves against
			// the bound item before the icons are refreshed.
			View.BindingContext = BindingContext;
			base.OnBindingContextChanged ();
			UpdateView ();
		}
    }
}
