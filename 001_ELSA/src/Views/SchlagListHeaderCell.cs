/*
 * Builds a group header row for a list: a themed icon beside a bold title whose text is bound to a
 * property path given at construction, with "Key" as the default. Init picks the font, icon,
 * padding and row height by device idiom, then nests the icon stack and title stack in one themed
 * horizontal row. When the binding context changes, it is passed on to the row's view and the icon
 * is then chosen from the title text.
 */
using Xamarin.Forms;
using ELSA.Entities;
using ELSA.Entities.Helper;

namespace ELSA.Views
{
    public class SchlagListHeaderCell : ViewCell
    {
        private Image _artIcon;
        Label _title;
        ResourceSchlag Schlag { get; set; }

        public SchlagListHeaderCell()
        {
            Init("Key");
        }
        public SchlagListHeaderCell(string propertyKey)
        {
            Init(propertyKey);
        }

        public void Init(string propertyKey)
        {
            double fontsize = 0;
            double imagesize = 0;
            Thickness titlePadding = 0;
            Thickness rowPadding = 0;
            double RowHeight = 0;
            // Only phone and tablet set values; on any other idiom the font size, icon size,
            // paddings and row height all stay 0.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                fontsize = AndroidDeviceHelper.PhoneFontLabelMedium;
                imagesize = AndroidDeviceHelper.TwentyIconSizePhone;
                titlePadding = new Thickness(0, 0, 0, 0);
                rowPadding = AndroidDeviceHelper.TenLeftPhonePadding;
                RowHeight = AndroidDeviceHelper.ThirtyRowHeightPhone;
            }
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                fontsize = AndroidDeviceHelper.TabletFontLabelMedium;
                imagesize = AndroidDeviceHelper.TwentyIconSizeTablet;
                titlePadding = new Thickness(8, 0, 0, 0);
                rowPadding = AndroidDeviceHelper.TenLeftTabletPadding;
                RowHeight = 42;

            }


            _title = new Label
            {
                FontSize = fontsize,
                FontAttributes = FontAttributes.Bold,
                TextColor = ThemeManager.Instance.ThemeSchlagGroupHeaderFontColors,
                VerticalOptions = LayoutOptions.Center
            };
            // The path is resolved against the context that OnBindingContextChanged copies onto
            // the view.
            _title.SetBinding(Label.TextProperty, propertyKey);

            StackLayout titlestack = new StackLayout
            {
                Padding = titlePadding,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    _title
                }
            };

            _artIcon = new Image()
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = imagesize,
                HeightRequest = imagesize,
                VerticalOptions = LayoutOptions.Center,
            };
            StackLayout imagestack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                    _artIcon
                }

            };

            StackLayout layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = ThemeManager.Instance.ThemeSchlagGroupHeaderBGColors,
                Padding = rowPadding,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    imagestack,
                    titlestack
                }

            };
            View = layout;
            // Height is the idiom-dependent value chosen above, for example 42 on a tablet.
            Height = RowHeight;
        }

        protected override void OnBindingContextChanged()
        {
            // The context is copied to the view before UpdateView runs, so the title binding has
            // already refreshed when the icon is chosen from its text.
            View.BindingContext = BindingContext;
            if (BindingContext != null)
            {
                // A context that is not a ResourceSchlag sets Schlag to null, while a null context
                // leaves the previous value in place.
                Schlag = BindingContext as ResourceSchlag;
            }
            base.OnBindingContextChanged();
            UpdateView();
        }

        private void UpdateView()
        {
            // The icon name is a base name plus the theme's icon suffix; a title matching none of
            // the three cases leaves the current source unchanged.
            if (_title.Text == "Ackerland") { _artIcon.Source = "ackerland" + ThemeManager.Instance.ThemeIcons; }
            if (_title.Text == "Grünland") { _artIcon.Source = "grland" + ThemeManager.Instance.ThemeIcons; }
            if (_title.Text == "Weinland") { _artIcon.Source = "weinland" + ThemeManager.Instance.ThemeIcons; }
        }

    }
}
