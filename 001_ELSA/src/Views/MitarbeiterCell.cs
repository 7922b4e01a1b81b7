/*
 * Builds a list cell that shows the bound item's Name beside a checked or an unchecked icon. Font,
 * icon size, padding, spacing and row height are picked by device idiom when the cell is
 * constructed. When the binding context changes, the context is passed to the inner view so the
 * Name binding resolves. UpdateView then shows one of the two icons if the context is a
 * ResourceMitarbeiter.
 */
using System.ComponentModel;
using System.Reactive.Linq;
using ELSA.Entities;
using ELSA.Entities.Helper;
using Xamarin.Forms;

namespace ELSA.Views
{
	public class MitarbeiterCell : SelectionCell
	{
		private Xamarin.Forms.Image _checkImage;
		private Xamarin.Forms.Image _uncheckedImage;

		public MitarbeiterCell()
		{
			Init();
		}

		/// <summary>
		/// Runs once from the constructor and builds the whole view tree. Each size comes from
		/// AndroidDeviceHelper according to the idiom.
		/// </summary>
		private void Init()
		{
		    // These zero defaults remain on any idiom other than Phone or Tablet. In that case
		    // font size, icon size, padding, spacing and height all stay 0.
		    double cellFontsize = 0;
           
		    double iconSize = 0;
		    Thickness cellPadding = new Thickness(0);
		    double cellSpacing=0;
            double  cellHeight = 0;
		    if (Device.Idiom == TargetIdiom.Phone)
		    {
		        cellFontsize = AndroidDeviceHelper.PhoneFontLabelSmall;
		        iconSize = AndroidDeviceHelper.TenIconSizePhone;
		        cellPadding = AndroidDeviceHelper.TwentyLeftRightFourBottomPhonePadding;
                cellSpacing = AndroidDeviceHelper.FourSpacingPhone;
		        cellHeight = AndroidDeviceHelper.FourtyFourRowHeightPhone;
            }

            // A separate if rather than else. Only one idiom can match, so at most one of the two
            // blocks assigns the sizes.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                cellFontsize = AndroidDeviceHelper.TabletFontLabelMedium;
                iconSize = AndroidDeviceHelper.TenIconSizeTablet;
                cellPadding = AndroidDeviceHelper.TwentyLeftRightFourBottomTabletPadding;
                cellSpacing = AndroidDeviceHelper.FourSpacingTablet;
                cellHeight = AndroidDeviceHelper.FourtyFourRowHeightTablet;

            }

			Label mitarbeiterLabel = new Label()
			{
				HorizontalOptions = LayoutOptions.End,
				FontSize = cellFontsize,
				YAlign = TextAlignment.Center,
			};
            // Resolves against View.BindingContext, which OnBindingContextChanged sets from the
            // cell's own context.
            mitarbeiterLabel.SetBinding(Label.TextProperty, "Name");

			_checkImage = new Xamarin.Forms.Image
			{
				Aspect = Aspect.AspectFit,
				WidthRequest = iconSize,
				HeightRequest = iconSize,
			};
			// The file name is "moon" followed by the current ThemeIcons value, so this icon
			// follows the theme. The unchecked icon below uses a fixed name.
			_checkImage.Source = ImageSource.FromFile("moon" + ThemeManager.Instance.ThemeIcons);

			_uncheckedImage = new Xamarin.Forms.Image
			{
				Aspect = Aspect.AspectFit,
				WidthRequest = iconSize,
				HeightRequest = iconSize,
			};
			_uncheckedImage.Source = ImageSource.FromFile("uncheck");

			// Both icons sit before the label. Until a ResourceMitarbeiter is bound, both are
			// visible. After that, UpdateView shows exactly one of them.
			var horizontalStack = new StackLayout
			{
				Padding = cellPadding,
				Spacing = cellSpacing,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Children = { _checkImage, _uncheckedImage,
							 new StackLayout {
				                Orientation = StackOrientation.Vertical,
				                Children = {
									new StackLayout { Orientation = StackOrientation.Horizontal,VerticalOptions = LayoutOptions.FillAndExpand, Children = { mitarbeiterLabel} }
						    }
						}
                    }
			};

		    this.View = horizontalStack;

            this.Height = cellHeight;
		}

		protected override void UpdateView()
		{
			// A BindingContext that is null or no ResourceMitarbeiter leaves the icons as they are.
			var resourceMitarbeiter = BindingContext as ResourceMitarbeiter;
			if (resourceMitarbeiter == null)
				return;

			// The two assignments are complementary, so Selected true shows the check icon and
			// false shows the unchecked icon.
			_checkImage.IsVisible = resourceMitarbeiter.Selected;
			_uncheckedImage.IsVisible = !resourceMitarbeiter.Selected;
		}

		protected void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateView();
		}

		protected override void OnBindingContextChanged()
		{
			// The inner view receives the context before the base handler and UpdateView run, so
			// the Name label is already bound to the new item.
			View.BindingContext = BindingContext;
			base.OnBindingContextChanged();
			UpdateView();
		}
	}
}
