/*
 * Renders one selectable ResourcePSM as a horizontal row: a check or unchecked icon, the Name
 * label, then the Einheit label aligned to the far right. The constructor picks font, icon,
 * padding and height values for the device idiom and reads the theme background and icon suffix a
 * single time. Later, UpdateView toggles which of the two stored images is visible from Selected,
 * while OnBindingContextChanged passes the context down to the layout for the label bindings.
 */
using ELSA.Entities;
using System.ComponentModel;
using Xamarin.Forms;
using ELSA.Entities.Helper; 

namespace ELSA.Views {
    public class PSMCell : SelectionCell {
        private Image _checkImage, _uncheckedImage;

        public PSMCell() {
            // These values stay 0 unless the idiom is Phone or Tablet, which also makes the row
            // height 0 elsewhere.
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
            // The label shows the value set here, 16 on a phone or 24 on a tablet, not the helper
            // font size from the line above.
            nameLabel.FontSize = fontSizeLabel;
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var unitLabel = new Label { YAlign = TextAlignment.Center, FontSize = labelFontSize, HorizontalOptions = LayoutOptions.EndAndExpand };
            unitLabel.FontSize = fontSizeLabel;
            unitLabel.SetBinding(Label.TextProperty, "Einheit");

            _checkImage = new Image { Aspect = Aspect.AspectFit };
            _checkImage.WidthRequest = imageSize;
            _checkImage.HeightRequest = imageSize;
            // The suffix from ThemeManager is taken at construction, so existing rows keep the
            // icon of the theme active then.
            _checkImage.Source = ImageSource.FromFile("moon" + ThemeManager.Instance.ThemeIcons);

            _uncheckedImage = new Image { Aspect = Aspect.AspectFit };
            _uncheckedImage.WidthRequest = imageSize;
            _uncheckedImage.HeightRequest = imageSize;
            _uncheckedImage.Source = ImageSource.FromFile("uncheck");

            // The two images sit side by side and both are visible until UpdateView hides one.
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
            // A null BindingContext, or any object that is not a ResourcePSM, leaves the icons as
            // they are.
            var product = BindingContext as ResourcePSM;
            if (product == null)
                return;

            // Selected decides the pair: true shows the check icon, false shows the unchecked
            // icon.
            _checkImage.IsVisible = product.Selected;
            _uncheckedImage.IsVisible = !product.Selected;
        }

        /// <summary>
        /// Any change, whatever property it names, leads to a full recompute of the icons.
        /// </summary>
        protected void HandlePropertyChanged(object sender, PropertyChangedEventArgs e) {
            UpdateView();
        }

        protected override void OnBindingContextChanged() {
            // The label bindings read from the layout, so the product is copied onto View before
            // the base handler runs.
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
        }
    }
}
