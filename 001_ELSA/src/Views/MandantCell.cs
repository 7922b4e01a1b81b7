/*
 * Xamarin.Forms list cell that shows one Mandant as an icon beside a text label. Init builds the
 * layout with sizes picked by device idiom and binds the label to a property path given by the
 * caller, defaulting to "Name". When the binding context changes, the cell passes it on to its
 * view, keeps it when it is a Mandant, and picks the icon from the mandant type plus the current
 * theme's icon suffix.
 */
namespace ELSA.Views
{
    using System;
    using Xamarin.Forms;
    using ELSA.Data;
    using ELSA.Entities.Helper;

    public class MandantCell : ViewCell
    {
        private Label _label;
        private Image _mandantIcon;

        private Mandant MandantData {get;set;}
        
        public MandantCell()
        {
           Init("Name");
        }

        public MandantCell(string propertyKey)
        {
            Init(propertyKey);
        }

        public void Init(string propertyKey)
        {
            var fontsize = 0.0;
            var iconsize = 0.0;
            var paddingleft = new Thickness(0);
            var rowheight = 0;



            // On an idiom other than Phone or Tablet the zero defaults stay, so font size, icon
            // size, padding and row height are all zero.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                fontsize = AndroidDeviceHelper.PhoneFontLabelSmall;
                iconsize = AndroidDeviceHelper.TwentyIconSizePhone;
                paddingleft = AndroidDeviceHelper.TwentyLeftPhonePadding;
                rowheight = AndroidDeviceHelper.FourtyRowHeightPhone;
            }

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                fontsize = AndroidDeviceHelper.TabletFontLabelMedium;
                iconsize = AndroidDeviceHelper.TenIconSizeTablet;
                paddingleft = AndroidDeviceHelper.TwentyLeftTabletPadding;
                rowheight = AndroidDeviceHelper.FourtyRowHeightTablet;
            }
   
            _label = new Label
            {
                YAlign = TextAlignment.Center,
                FontSize = fontsize
            };
            // The label shows whatever property propertyKey names on the binding context, so the
            // parameterless constructor shows Name.
            _label.SetBinding(Label.TextProperty, propertyKey);

            _mandantIcon = new Image()
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = iconsize,
                HeightRequest = iconsize
            };

            var inner = new StackLayout()
            {
                Padding = paddingleft,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Entities.Helper.ThemeManager.Instance.ThemeBGColor, 
                Children = {
                        _mandantIcon, _label
                }
            };

            View = inner;
            Height = rowheight;

        }

        protected void Save()
        {
        }

        protected override void OnBindingContextChanged()
        {
            View.BindingContext = BindingContext;
            if (BindingContext != null)
            {
                // The 'as' cast gives null for a non-Mandant context, while a null context leaves
                // the previous MandantData in place.
                MandantData = BindingContext as Mandant;
            }
            base.OnBindingContextChanged();
            UpdateView();

        }

        private void UpdateView()
        {
            // Without a Mandant the icon source is left as it was.
            if (MandantData == null)
            {
                return;
            }

            // Each icon name is a base name followed by the theme's ThemeIcons suffix, so Wein
            // gives "ertragsreg" plus that suffix; any unlisted type gets the Agrar icon.
            switch (MandantData.Type)
            {
                case Mandant.MandantType.Agrar:
                    _mandantIcon.Source = "maschinen" + ThemeManager.Instance.ThemeIcons;
                    break;
                case Mandant.MandantType.Oeko:
                    _mandantIcon.Source = "organic" + ThemeManager.Instance.ThemeIcons;
                    break;
                case Mandant.MandantType.Wein:
                    _mandantIcon.Source = "ertragsreg" + ThemeManager.Instance.ThemeIcons;
                    break;
                default:
                    _mandantIcon.Source = "maschinen" + ThemeManager.Instance.ThemeIcons;
                    break;
            }
        }
    }
}
