/*
 * Builds a three-row list cell that shows one ResourceSchlag: a header row with a selection icon
 * and the bound Name on the theme's group-header color, then rows for the Schlag number and the
 * Kultur. Init picks sizes and paddings from AndroidDeviceHelper by device idiom, builds the
 * layout once and keeps the labels and images that change per item in fields. Name and Kultur
 * reach their labels through bindings, while UpdateView writes the Schlag number, status text and
 * icon visibility by hand from the current BindingContext. OnBindingContextChanged passes the
 * cell's context on to the root layout so both paths read the same item.
 */
using Xamarin.Forms;
using ELSA.Entities;
using ELSA.Entities.Helper;

namespace ELSA.Views
{
    public class SchlagGridCellMinimal : SelectionCell
    {
        /// <summary>
        /// The checked and unchecked images sit side by side in one row, and UpdateView shows
        /// exactly one of them according to the item's Selected flag.
        /// </summary>
        Image _checkImage;
        Image _uncheckedImage;
        /// <summary>
        /// Filled by UpdateView rather than by a binding, because its text combines two properties
        /// of the item.
        /// </summary>
        Label _schlagNrLabel = null;
        /// <summary>
        /// When this label is set and the item has a non-empty Status, UpdateView writes a readable
        /// status word into it.
        /// </summary>
        Label _statusLabel = null;

        public SchlagGridCellMinimal()
        {
            Init();
        }

        void Init()
        {
            App.AppMode mode = (Application.Current as App).Mode;

            // Standard:
            double gridWidth = 0;
            // All sizes start at zero, so if the idiom is neither Phone nor Tablet, no branch
            // below runs and every size, padding and the cell height stay zero.
            double cultureWidth = 0;
            double iconSize = 0;
            double valueSize = 0;
            int cellHeight = 0;
            double fontSize = 0;
            Thickness leftPaddingIcons = 0;
            Thickness leftPadding = 0;
            Thickness leftPaddingLabels = 0;
            Thickness bottomPadding = 0;

            // Android Phone:
            if (Device.Idiom == TargetIdiom.Phone)
            {
                gridWidth = AndroidDeviceHelper.FivehundretWidthPhone;

                // This branch runs for every phone, whatever the platform, and only the culture
                // column width differs: iOS phones get the narrower constant.
                if (Device.OS == TargetPlatform.iOS)
                {
                    cultureWidth = AndroidDeviceHelper.TwoHundretTwentyWidthPhone;
                }
                else
                {
                    cultureWidth = AndroidDeviceHelper.TwoHundretFourtyWidthPhone;
                }

                iconSize = AndroidDeviceHelper.TenIconSizePhone;

                valueSize = AndroidDeviceHelper.HundretWidthPhone;
                cellHeight = AndroidDeviceHelper.ThirtyRowHeightPhone;
                fontSize = AndroidDeviceHelper.PhoneFontLabelSmall;

                leftPaddingIcons = AndroidDeviceHelper.FifteenLeftPhonePadding;
                leftPadding = AndroidDeviceHelper.FiveLeftPhonePadding;
                leftPaddingLabels = AndroidDeviceHelper.ThirtysixLeftPhonePadding;
                bottomPadding = AndroidDeviceHelper.FourBottomPhonePadding;
            }

            // Android Tablet:
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                gridWidth = AndroidDeviceHelper.FivehundretWidthTablet;
                cultureWidth = AndroidDeviceHelper.TwoHundretFourtyWidthTablet;
                iconSize = AndroidDeviceHelper.TenIconSizeTablet;

                valueSize = AndroidDeviceHelper.HundretWidthTablet;
                cellHeight = AndroidDeviceHelper.ThirtyRowHeightTablet;
                fontSize = AndroidDeviceHelper.TabletFontLabelMedium;

                leftPaddingIcons = AndroidDeviceHelper.FifteenLeftTabletPadding;
                leftPadding = AndroidDeviceHelper.FiveLeftTabletPadding;
                leftPaddingLabels = AndroidDeviceHelper.ThirtysixLeftTabletPadding;
                bottomPadding = AndroidDeviceHelper.FourBottomTabletPadding;
            }

            var separatorBackground = ThemeManager.Instance.ThemeGroupHeaderColors;

            var nameLabel = new Label
            {
                Text = "Name:",
                HorizontalOptions = LayoutOptions.Start,
                FontSize = fontSize,
                YAlign = TextAlignment.Center
            };
            var nameValueLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = fontSize,
                YAlign = TextAlignment.Center
            };
            // The binding path resolves against the item that OnBindingContextChanged copies onto
            // View.
            nameValueLabel.SetBinding(Label.TextProperty, "Name");

            var schlagNrLabel = new Label
            {
                Text = "Schlag-Nr.:",
                HorizontalOptions = LayoutOptions.Start,
                FontSize = fontSize,
                YAlign = TextAlignment.Center
            };
            _schlagNrLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = fontSize,
                YAlign = TextAlignment.Center
            };

            var cultureLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                YAlign = TextAlignment.Center,
                FontSize = fontSize,
                Text = "Kultur:"
            };

            // A fixed WidthRequest with tail truncation keeps a long culture name on one line,
            // ending in an ellipsis, instead of widening the row.
            var cultureValueLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,

                YAlign = TextAlignment.Center,
                FontSize = fontSize,
                WidthRequest = cultureWidth,
                LineBreakMode = LineBreakMode.TailTruncation,

            };
            cultureValueLabel.SetBinding(Label.TextProperty, "Kultur");

            // The checked icon's file name takes the current theme's icon suffix, so it follows
            // the active theme, while the unchecked icon always uses one fixed file.
            _checkImage = new Image
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = iconSize,
                HeightRequest = iconSize,
                Source = ImageSource.FromFile("moon" + ThemeManager.Instance.ThemeIcons)
            };
            _uncheckedImage = new Image
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = iconSize,
                HeightRequest = iconSize,
                Source = ImageSource.FromFile("uncheck")
            };

            var imageStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = leftPaddingIcons,
                Children = {
                    _checkImage,
                    _uncheckedImage
                }
            };

            // Tabellenkopf
            StackLayout headline = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = leftPadding,
                WidthRequest = gridWidth,
                BackgroundColor = separatorBackground,
                Children = {
                    nameLabel,
                    nameValueLabel
                }
            };

            // The icon pair and the name block share the group-header background, so the whole top
            // row reads as a separator between cells.
            StackLayout headImage = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = separatorBackground,
                Children = {
                    imageStackLayout,
                    headline
                }
            };

            // Stacks the header row above two indented label rows, and these three rows are why
            // Height below is the row height times three.
            StackLayout columns = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = {
                    // Tabellenspalte ganz links
                    headImage,

                    // Spalte mit Schlag-Nr.:
                    new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Padding = leftPaddingLabels,
                        Children = {
                          schlagNrLabel,
                          _schlagNrLabel
                        }
                    },

                    // Spalte mit Kultur:
                    new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Padding = leftPaddingLabels,
                        Children = {
                          cultureLabel,
                          cultureValueLabel
                        }
                    }
                }
            };

            View = new StackLayout
            {
                Padding = bottomPadding,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    columns
                }
            };

            // ViewCell total height
            int totalRows = 3;
            // Height is set explicitly from the per-row height; for example, a row height of 30
            // gives a cell height of 90.
            Height = cellHeight * totalRows;
        }

        protected override void UpdateView()
        {
            // The direct cast throws if BindingContext holds anything other than a ResourceSchlag,
            // while a null context leaves every label and icon as it was.
            var item = (ResourceSchlag)BindingContext;

            if (item != null)
            {
                // Ident and Rang are joined with no space, so Ident 12 and Rang 3 give "12(3)".
                _schlagNrLabel.Text = string.Format("{0}({1})", item.Ident, item.Rang);

                if (_statusLabel != null && !string.IsNullOrEmpty(item.Status))
                {
                    // Codes A, U and K map to their German words, and any other non-empty code
                    // shows "unbekannt"; a null or empty code leaves the earlier text in place.
                    switch (item.Status)
                    {
                        case "A":
                            _statusLabel.Text = "anerkannt";
                            break;
                        case "U":
                            _statusLabel.Text = "in Umstellung";
                            break;
                        case "K":
                            _statusLabel.Text = "konventionell";
                            break;
                        default:
                            _statusLabel.Text = "unbekannt";
                            break;
                    }
                }

                // Setting both flags on every update keeps exactly one icon visible, even when the
                // cell is reused for another item.
                _checkImage.IsVisible = item.Selected;
                _uncheckedImage.IsVisible = !item.Selected;

            }
        }

        /// <summary>
        /// Redraws the hand-written parts on any reported change, because the event arguments are
        /// ignored.
        /// </summary>
        protected void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateView();
        }

        protected override void OnBindingContextChanged()
        {
            // The root layout gets the new context before the base class runs its own handling, so
            // the Name and Kultur bindings resolve against the same item that UpdateView reads.
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
        }
    }
}
