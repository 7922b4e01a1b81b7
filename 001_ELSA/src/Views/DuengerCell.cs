/*
 * Builds a list row that shows an item's Name and Einheit next to a pair of check icons, sized for
 * phone or tablet. The constructor lays out the row once and keeps both images in fields, so
 * UpdateView can show just one of them from the bound ResourceDuenger's Selected flag.
 * OnBindingContextChanged hands the cell's context to the layout, where the label bindings read
 * it.
 */
using ELSA.Entities;
using System.ComponentModel;
using Xamarin.Forms;
using ELSA.Entities.Helper; 

namespace ELSA.Views {
    public class DuengerCell : SelectionCell {
        private Image _checkImage, _uncheckedImage;

        public DuengerCell() {
            // Only the Phone and Tablet branches set these values, so on any other idiom the font,
            // icon size, padding and row height all stay 0.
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
            // This replaces the helper font size set just above, so the label shows 16 on a phone
            // and 24 on a tablet.
            nameLabel.FontSize = fontSizeLabel;
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var unitLabel = new Label {
                YAlign = TextAlignment.Center,
                FontSize = labelFontSize,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            unitLabel.FontSize = fontSizeLabel;
            unitLabel.SetBinding(Label.TextProperty, "Einheit");

            _checkImage = new Image { Aspect = Aspect.AspectFit };
            _checkImage.WidthRequest = imageSize;
            _checkImage.HeightRequest = imageSize;
            // The theme icon suffix is read once, here, so a later theme change does not reach a
            // cell that is already built.
            _checkImage.Source = ImageSource.FromFile("moon" + ThemeManager.Instance.ThemeIcons);

            _uncheckedImage = new Image { Aspect = Aspect.AspectFit };
            _uncheckedImage.WidthRequest = imageSize;
            _uncheckedImage.HeightRequest = imageSize;
            _uncheckedImage.Source = ImageSource.FromFile("uncheck");

            // Both icons are added and both start visible until UpdateView hides one. EndAndExpand
            // on the unit label pushes it to the right edge of the row.
            var stackNotSelected = new StackLayout
            {
                Padding = labelPadding,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = ThemeManager.Instance.ThemeBGColor,
                Children =
                    {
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
            // A context that is null or no ResourceDuenger leaves both images as they are.
            var product = BindingContext as ResourceDuenger;
            if (product == null)
                return;

            // Selected true shows the check icon and hides the other one, and false does the
            // reverse, so one icon is visible at a time.
            _checkImage.IsVisible = product.Selected;
            _uncheckedImage.IsVisible = !product.Selected;
        }

        /// <summary>
        /// Ignores which property changed and recomputes both icons from Selected.
        /// </summary>
        protected void HandlePropertyChanged(object sender, PropertyChangedEventArgs e) {
            UpdateView();
        }

        protected override void OnBindingContextChanged() {
            // The Name and Einheit bindings on the labels resolve against the layout's context, so
            // the item is copied onto View here.
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
        }
    }
}
