/*
 * Draws a list row for a ResourceSchaderreger with its Name, its Einheit at the right end, and two
 * check icons of which UpdateView leaves one visible. Values for font, icon size, padding and row
 * height come from AndroidDeviceHelper according to phone or tablet, and the background and icon
 * suffix are read from ThemeManager once. OnBindingContextChanged forwards the cell's context to
 * the layout so that both labels bind to the same object UpdateView checks.
 */
using ELSA.Entities;
using System.ComponentModel;
using Xamarin.Forms;
using ELSA.Entities.Helper; 

namespace ELSA.Views {
    public class SchaedlingCell : SelectionCell {
        private Image _checkImage, _uncheckedImage;

        public SchaedlingCell() {
            // On an idiom that is neither Phone nor Tablet nothing below sets these, so the cell
            // gets a height of 0.
            double labelFontSize = 0, rowHeight = 0, imageSize = 0, fontSizeLabel = 0;
            Thickness labelPadding = 0;
            if (Device.Idiom == TargetIdiom.Phone) {
                labelFontSize = AndroidDeviceHelper.PhoneFontLabelSmall;
                fontSizeLabel = 16;
                imageSize = AndroidDeviceHelper.TenIconSizePhone;
                labelPadding = AndroidDeviceHelper.TwentyLeftRightPhonePadding;
                rowHeight = AndroidDeviceHelper.ThirtyTwoRowHeightPhone;
            }
            if (Device.Idiom == TargetIdiom.Tablet) {
                labelFontSize = AndroidDeviceHelper.TabletFontLabelMedium;
                fontSizeLabel = 24;
                imageSize = AndroidDeviceHelper.TenIconSizeTablet;
                labelPadding = AndroidDeviceHelper.TwentyLeftRightTabletPadding;
                rowHeight = AndroidDeviceHelper.ThirtyTwoRowHeightTablet;
            }

            var nameLabel = new Label { YAlign = TextAlignment.Center, FontSize = labelFontSize };
            // Overrides the helper value given in the initializer with 16 on a phone or 24 on a
            // tablet.
            nameLabel.FontSize = fontSizeLabel;
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var unitLabel = new Label { YAlign = TextAlignment.Center, FontSize = labelFontSize, HorizontalOptions = LayoutOptions.EndAndExpand };
            unitLabel.FontSize = fontSizeLabel;
            unitLabel.SetBinding(Label.TextProperty, "Einheit");

            _checkImage = new Image { Aspect = Aspect.AspectFit };
            _checkImage.WidthRequest = imageSize;
            _checkImage.HeightRequest = imageSize;
            // The theme suffix is concatenated once here and does not follow later theme changes.
            _checkImage.Source = ImageSource.FromFile("moon" + ThemeManager.Instance.ThemeIcons);

            _uncheckedImage = new Image { Aspect = Aspect.AspectFit };
            _uncheckedImage.WidthRequest = imageSize;
            _uncheckedImage.HeightRequest = imageSize;
            _uncheckedImage.Source = ImageSource.FromFile("uncheck");

            // Both images are children and both are visible until UpdateView sets them for a
            // ResourceSchaderreger.
            var stackNotSelected = new StackLayout
            {
                Padding = labelPadding,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = ThemeManager.Instance.ThemeBGColor,
                Children = {
                        _checkImage,
                        _uncheckedImage,
                        nameLabel,
                        unitLabel
                  }
            };

            View = stackNotSelected;

            Height = rowHeight;
        }

        protected override void UpdateView() {
            // A context that is null or no ResourceSchaderreger leaves both images as they are.
            var schaderreger = BindingContext as ResourceSchaderreger;
            if (schaderreger == null)
                return;

            // True makes only the check icon visible and false only the unchecked one.
            _checkImage.IsVisible = schaderreger.Selected;
            _uncheckedImage.IsVisible = !schaderreger.Selected;
        }

        /// <summary>
        /// The event arguments are ignored; every change reruns UpdateView.
        /// </summary>
        protected void HandlePropertyChanged(object sender, PropertyChangedEventArgs e) {
            UpdateView();
        }

        protected override void OnBindingContextChanged() {
            // Copying the context onto View is what lets the Name and Einheit bindings resolve.
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
        }
    }
}
