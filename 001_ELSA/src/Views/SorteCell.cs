/*
 * Builds a list row for a ResourceSorte with a check or unchecked icon and the Name label, without
 * a unit column. The constructor lays the row out once, using phone or tablet sizes, left and
 * bottom padding and a small spacing, and it takes the icon suffix from ThemeManager at that
 * moment. Each time the binding context changes, the layout receives the same context for the Name
 * binding, and UpdateView then shows one icon based on Selected.
 */
using ELSA.Entities;
using System.ComponentModel;
using Xamarin.Forms;
using ELSA.Entities.Helper; 

namespace ELSA.Views {
    public class SorteCell : SelectionCell
    {
        private Image _checkImage, _uncheckedImage;

        public SorteCell()
        {
            // Only the Phone and Tablet branches assign these values; any other idiom keeps the
            // font, icon size, spacing, padding and row height at 0.
            double labelFontSize = 0, imageSize = 0, rowHeight = 0, spacing = 0;
            Thickness labelPadding = 0;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                labelFontSize = AndroidDeviceHelper.PhoneFontLabelSmall;
                imageSize = AndroidDeviceHelper.TenIconSizePhone;
                labelPadding = AndroidDeviceHelper.TwentyLeftFourBottomPhonePadding;
                spacing = AndroidDeviceHelper.FourSpacingPhone;
                rowHeight = AndroidDeviceHelper.ThirtyTwoRowHeightPhone;
            }
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                labelFontSize = AndroidDeviceHelper.TabletFontLabelMedium;
                imageSize = AndroidDeviceHelper.TenIconSizeTablet;
                labelPadding = AndroidDeviceHelper.TwentyLeftFourBottomTabletPadding;
                spacing = AndroidDeviceHelper.FourSpacingTablet;
                rowHeight = AndroidDeviceHelper.ThirtyTwoRowHeightTablet;
            }

            // This label keeps the helper font size, because no fixed size overrides it
            // afterwards.
            var nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = labelFontSize,
                YAlign = TextAlignment.Center,
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");

            _checkImage = new Image { Aspect = Aspect.AspectFit };
            _checkImage.WidthRequest = imageSize;
            _checkImage.HeightRequest = imageSize;
            // The icon is chosen from the theme suffix current at construction and is not
            // refreshed later.
            _checkImage.Source = ImageSource.FromFile("moon" + ThemeManager.Instance.ThemeIcons);


            _uncheckedImage = new Image { Aspect = Aspect.AspectFit };
            _uncheckedImage.WidthRequest = imageSize;
            _uncheckedImage.HeightRequest = imageSize;
            _uncheckedImage.Source = ImageSource.FromFile("uncheck");


            // The Name label sits inside two nested stacks to the right of the icons. Both icons
            // start visible until UpdateView hides one.
            var stackNotSelected = new StackLayout
            {
                Padding = labelPadding,
                Spacing = spacing,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                    {
                    _checkImage,
                    _uncheckedImage,
                      new StackLayout {
                        Orientation = StackOrientation.Vertical,
                          Children = {
                        new StackLayout {
                            Orientation = StackOrientation.Horizontal,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Children =
                            {
                              nameLabel
                            }
                        }}
                      }
                    }
                };


            View = stackNotSelected;

            Height = rowHeight;
        }

        protected override void UpdateView()
        {
            // A null context or any other type than ResourceSorte leaves the row as it is; this
            // runs on every change of context.
            var sorte = BindingContext as ResourceSorte;
            if (sorte == null)
                return;
            {
                // Selected true shows only the check icon, and false shows only the unchecked
                // icon.
                _checkImage.IsVisible = sorte.Selected;
                _uncheckedImage.IsVisible = !sorte.Selected;
            }
        }
        /// <summary>
        /// Recomputes the icons for any property change, whatever its name.
        /// </summary>
        protected void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateView();
        }

        protected override void OnBindingContextChanged()
        {
            // View gets the context first so the Name binding resolves. UpdateView then runs after
            // the base handler, so the icons match the new item at once instead of both staying
            // visible.
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
            UpdateView();
        }
    }
}
