/*
 * Renders one ResourceKultur row in a list: a checked or unchecked icon above the bound Name, next
 * to a Kürzel caption above the bound Kuerzel. Init builds the layout once, choosing font sizes,
 * icon size, padding and row height by device idiom. Whenever the binding context changes, it is
 * passed to the inner layout so the text bindings resolve, and UpdateView then shows exactly one
 * of the two icons according to the item's Selected flag.
 */
using Xamarin.Forms;
using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.Views;

namespace ELSA
{
    public class KulturCell : SelectionCell
    {
        /// <summary>
        /// Visible only while the bound item's Selected is true; _uncheckedImage is its complement.
        /// </summary>
        Xamarin.Forms.Image _checkImage;
        Xamarin.Forms.Image _uncheckedImage;

       
        public KulturCell() : base()
        {
            this.Init();
        }

        void Init()
        {
            // These stay zero when the idiom is neither Phone nor Tablet, giving zero font sizes,
            // zero-size icons and a row height of 0.
            double leftLabelFontSize = 0.0;
            double rightLabelFontSize = 0.0;
            double imageSize = 0.0;
            Thickness leftImagePad = 0.0;
            Thickness leftImagePadText = 0.0;
            int rowHeight = 0;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                leftLabelFontSize = 16;
                rightLabelFontSize = AndroidDeviceHelper.PhoneFontLabelSmall;
                imageSize = AndroidDeviceHelper.TenIconSizePhone;
                leftImagePad = AndroidDeviceHelper.TwentyLeftPhonePadding;
                leftImagePadText = AndroidDeviceHelper.SixteenLeftPhonePadding;
                rowHeight = AndroidDeviceHelper.FiftyRowHeightPhone;

            }
            // Independent if rather than else; Phone and Tablet cannot both match, so at most one
            // block runs.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                leftLabelFontSize = 24;
                rightLabelFontSize = AndroidDeviceHelper.TabletFontLabelMedium;
                imageSize = AndroidDeviceHelper.TenIconSizeTablet;
                leftImagePad = AndroidDeviceHelper.TwentyLeftTabletPadding;
                leftImagePadText = new Thickness(26, 0, 0, 0);
                rowHeight = AndroidDeviceHelper.FiftyRowHeightTablet;

            }

            var leftLabel = new Xamarin.Forms.Label()
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = rightLabelFontSize,
                YAlign = TextAlignment.Center,
                Text = "Name:"
            };

            var rightLabel = new Xamarin.Forms.Label()
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = rightLabelFontSize,
                YAlign = TextAlignment.Center
            };

            rightLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "Name");
            // Overrides the initializer's size: the Name text ends up at 16 on a phone and 24 on a
            // tablet.
            rightLabel.FontSize = leftLabelFontSize;

            var kuerzelCaptionLabel = new Xamarin.Forms.Label()
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = rightLabelFontSize,
                YAlign = TextAlignment.Center,
                Text = "Kürzel:"
            };
            // Same override as for the Name label, so the caption and its value share one size.
            kuerzelCaptionLabel.FontSize = leftLabelFontSize;

            var kuerzelLabel = new Xamarin.Forms.Label()
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = rightLabelFontSize,
                YAlign = TextAlignment.Center

            };
            kuerzelLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "Kuerzel");
            kuerzelLabel.FontSize = leftLabelFontSize;

            // The file name is built from "moon" plus the theme's icon suffix, so the checked icon
            // follows the active theme; the unchecked icon is fixed.
            _checkImage = new Xamarin.Forms.Image()
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = imageSize,
                HeightRequest = imageSize,
                Source = ImageSource.FromFile("moon" + ThemeManager.Instance.ThemeIcons)
            };

            _uncheckedImage = new Xamarin.Forms.Image()
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = imageSize,
                HeightRequest = imageSize,
                Source = ImageSource.FromFile("uncheck")
            };

            // A horizontal row indented by leftImagePad: the first column stacks the icon pair
            // above the Name, and the second adds leftImagePadText before the Kürzel caption and
            // value.
            View = new Xamarin.Forms.StackLayout
            {
                Padding = leftImagePad,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    new Xamarin.Forms.StackLayout
                    {
                        Orientation=StackOrientation.Vertical,
                        VerticalOptions=LayoutOptions.FillAndExpand,
                        Children={
                            new Xamarin.Forms.StackLayout
                            {
                                Orientation=StackOrientation.Vertical,
                                VerticalOptions=LayoutOptions.FillAndExpand,
                                Children={_checkImage,_uncheckedImage}
                            },
                            rightLabel
                        }
                    },
                    new Xamarin.Forms.StackLayout
                    {
                        Padding = leftImagePadText,
                        Orientation=StackOrientation.Vertical,
                        VerticalOptions=LayoutOptions.FillAndExpand,
                        Children={kuerzelCaptionLabel,kuerzelLabel}
                    }
                }
            };
            // Row height comes from the idiom branch above.
            Height = rowHeight;
        }

        /// <summary>
        /// The icons are not bound, so their visibility is set here rather than through bindings.
        /// </summary>
        protected override void UpdateView()
        {
            // A null binding context, or one that is not a ResourceKultur, leaves the row as it is.
            var km = BindingContext as ResourceKultur;
            if (km == null)
                return;

            _checkImage.IsVisible = km.Selected;
            _uncheckedImage.IsVisible = !km.Selected;
        }

        /// <summary>
        /// Re-runs UpdateView for any property change, whichever property raised it.
        /// </summary>
        protected void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.UpdateView();
        }

        protected override void OnBindingContextChanged()
        {
            // Hands the item to the inner layout, where the Name and Kuerzel label bindings
            // resolve against it.
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
            // Refreshes last, after the context has been replaced, so the icons reflect the new
            // item's Selected flag.
            this.UpdateView();
        }
    }
}
