/*
 * Builds a list row with a check or unchecked icon and the Name of a bound ResourceRegulierung.
 * Init chooses sizes by device idiom and assembles the layout once when the cell is constructed. A
 * new binding context is handed to the layout, which lets the Name binding resolve, and UpdateView
 * then shows one icon according to Selected. The image fields link Init, which creates them, with
 * UpdateView, which toggles them.
 */
using ELSA.Entities.Helper;
using Xamarin.Forms;

namespace ELSA.Views
{
    public class RegulierungsCell : SelectionCell
    {
        /// <summary>
        /// Shown when the bound item is selected; hidden otherwise by UpdateView.
        /// </summary>
        private Image _checkImage;
        /// <summary>
        /// Always given the opposite visibility of _checkImage whenever UpdateView finds a
        /// ResourceRegulierung.
        /// </summary>
        private Image _uncheckedImage;

        public RegulierungsCell()
        {
            // Runs before any binding context can be set, so View is never null in
            // OnBindingContextChanged.
            Init();
        }

        private void Init()
        {
            double androidLabelFontSize = 0;

            double iconSize = 0;
            Thickness padding = 0;
            double spacing = 0;
            // Declared as int here, so the helper values assigned to it must convert implicitly to
            // int; it stays 0 if the device is neither phone nor tablet.
            int rowHeight = 0;

            //Phone
            if (Device.Idiom == TargetIdiom.Phone)
            {
                androidLabelFontSize = AndroidDeviceHelper.PhoneFontLabelSmall;

                iconSize = AndroidDeviceHelper.TenIconSizePhone;
                padding = AndroidDeviceHelper.TwentyLeftFourBottomPhonePadding;
                spacing = AndroidDeviceHelper.FourSpacingPhone;
                rowHeight = AndroidDeviceHelper.ThirtyTwoRowHeightPhone;
            }
            //Tablet
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                androidLabelFontSize = AndroidDeviceHelper.TabletFontLabelMedium;

                iconSize = AndroidDeviceHelper.TenIconSizeTablet;
                padding = AndroidDeviceHelper.TwentyLeftFourBottomTabletPadding;
                spacing = AndroidDeviceHelper.FourSpacingTablet;
                rowHeight = AndroidDeviceHelper.ThirtyTwoRowHeightTablet;
            }

            var label = new Label()
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = androidLabelFontSize,
                YAlign = TextAlignment.Center
            };
            // Binds to Name on the layout's context, not on the cell's own context.
            label.SetBinding(Label.TextProperty, "Name");

            // The source name adds the theme's icon suffix to a fixed prefix; until UpdateView
            // runs, both images are visible by default.
            _checkImage = new Image() { Aspect = Aspect.AspectFit, WidthRequest = iconSize, HeightRequest = iconSize, Source = ImageSource.FromFile("moon" + ThemeManager.Instance.ThemeIcons) };
            _uncheckedImage = new Image() { Aspect = Aspect.AspectFit, WidthRequest = iconSize, HeightRequest = iconSize, Source = ImageSource.FromFile("uncheck") };

            // Icon, icon, then the nested label stack; the hidden icon is skipped in layout, so
            // only one icon slot appears.
            var contentLayout = new StackLayout
            {
                Padding = padding,
                Spacing = spacing,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                    {
                        _checkImage,
                        _uncheckedImage,
                        new StackLayout()
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                new StackLayout()
                                {
                                    Orientation = StackOrientation.Vertical,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    Children ={label }
                                },
                            }

                        }
                    }
            };

            View = contentLayout;

            // Zero if neither idiom branch matched.
            Height = rowHeight;
        }

        /// <summary>
        /// A BindingContext that is null or no ResourceRegulierung leaves the icons as they are.
        /// Otherwise exactly one icon is visible afterwards.
        /// </summary>
        protected override void UpdateView()
        {

            var data = BindingContext as ELSA.Entities.ResourceRegulierung;
            if (data == null)
                return;
            _checkImage.IsVisible = data.Selected;
            _uncheckedImage.IsVisible = !data.Selected;
        }

        protected void HandlePropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Re-runs the full icon update for any property change, whatever the property name is.
            UpdateView();
        }

        protected override void OnBindingContextChanged()
        {
            // Must come before UpdateView so the label text and icon state refer to the same item.
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
            UpdateView();
        }
    }
}
