/*
 * Builds a selectable list row for a ResourceMaschine, with its Name on the left and its Einheit
 * pushed to the right behind a check or unchecked icon. Sizes come from AndroidDeviceHelper for a
 * phone or a tablet, and the theme colour and icon suffix come from ThemeManager when the cell is
 * constructed. UpdateView sets the icons' visibility from Selected, and OnBindingContextChanged
 * copies the cell's context onto the layout so the labels can bind.
 */
using ELSA.Entities;
using System.ComponentModel;
using Xamarin.Forms;
using ELSA.Entities.Helper; 

namespace ELSA.Views {
    public class MaschinenCell : SelectionCell {
        private Image _checkImage, _uncheckedImage;

        public MaschinenCell() {
            // Any idiom other than Phone or Tablet skips both branches, leaving every size and the
            // row height at 0.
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
            // This replaces the helper font size from the initializer: the label ends up at 16 on
            // a phone or 24 on a tablet.
            nameLabel.FontSize = fontSizeLabel;
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var unitLabel = new Label { YAlign = TextAlignment.Center, FontSize = labelFontSize, HorizontalOptions = LayoutOptions.EndAndExpand };
            unitLabel.FontSize = fontSizeLabel;
            unitLabel.SetBinding(Label.TextProperty, "Einheit");

            _checkImage = new Image { Aspect = Aspect.AspectFit };
            _checkImage.WidthRequest = imageSize;
            _checkImage.HeightRequest = imageSize;
            // The icon file name is the word moon plus the current theme suffix, fixed when the
            // cell is built.
            _checkImage.Source = ImageSource.FromFile("moon" + ThemeManager.Instance.ThemeIcons);

            _uncheckedImage = new Image { Aspect = Aspect.AspectFit };
            _uncheckedImage.WidthRequest = imageSize;
            _uncheckedImage.HeightRequest = imageSize;
            _uncheckedImage.Source = ImageSource.FromFile("uncheck");


            // Both images start visible, so the row shows two icons until UpdateView runs for a
            // ResourceMaschine.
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
            // A null context or another type than ResourceMaschine leaves both images as they are.
            var maschine = BindingContext as ResourceMaschine;
            if (maschine == null)
                return;

            // With Selected true only the check icon is visible; with false only the unchecked
            // one.
            _checkImage.IsVisible = maschine.Selected;
            _uncheckedImage.IsVisible = !maschine.Selected;
        }

        /// <summary>
        /// Reacts to any property name by recomputing both icons.
        /// </summary>
        protected void HandlePropertyChanged(object sender, PropertyChangedEventArgs e) {
            UpdateView();
        }

        protected override void OnBindingContextChanged() {
            // Passing the context to View lets the Name and Einheit label bindings find the
            // machine object.
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
        }
    }
}
