/*
 * Builds a list cell that shows one ResourceSchlag record: a header row with a check icon and the
 * bound name, then key/value rows for Schlag number, size, culture and variety, and a status row
 * only in organic mode. Init picks phone or tablet sizes, builds the nested StackLayouts once and
 * fixes the cell height from the number of rows. Labels with bindings read from the View's
 * BindingContext, which OnBindingContextChanged copies from the cell. UpdateView fills the values
 * that need formatting, which are the number with its rank, the status text and which icon shows,
 * straight from that same context.
 */
using Xamarin.Forms;
using ELSA.Entities;
using ELSA.Entities.Helper;

namespace ELSA.Views
{
    public class SchlagGridCell : SelectionCell
    {
        /// <summary>
        /// Both images sit side by side in checkBoxLayout. UpdateView makes exactly one of them
        /// visible, based on the record's Selected flag.
        /// </summary>
        private Image _checkImage;
        private Image _uncheckedImage;
        /// <summary>
        /// Filled in code rather than by a binding, because its text joins two properties, Ident
        /// and Rang.
        /// </summary>
        private Label _schlagNrLabel;
        private Label _statusLabel;

        public SchlagGridCell()
        {
            Init();
        }

        private void Init()
        {


            // Application.Current must be an App. Otherwise the cast gives null and reading Mode
            // throws.
            var mode = (Xamarin.Forms.Application.Current as App).Mode;
            // All sizes start at zero. On an idiom that is neither Phone nor Tablet they stay
            // zero, so widths, paddings, font size and the cell height all end up 0.
            double gridWidth = 0;
            double cultureWidth = 0;
            double CheckBoxSize = 0;
            double LabelWidth = 0;
            int RowHeight = 0;
            double fontlabel = 0;
            Thickness leftPaddingIcons = 0;
            Thickness leftPadding = 0;
            Thickness leftPaddingLabels = 0;
            Thickness bottomPadding = 0;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                gridWidth = AndroidDeviceHelper.FivehundretWidthPhone;
                // On phones only the culture column width differs between iOS and other platforms.
                // Every other phone value is shared.
                if (Device.OS == TargetPlatform.iOS)
                {
                    cultureWidth = AndroidDeviceHelper.TwoHundretTwentyWidthPhone;
                }
                else
                {
                    cultureWidth = AndroidDeviceHelper.TwoHundretFourtyWidthPhone;
                }
                CheckBoxSize = AndroidDeviceHelper.TenIconSizePhone;
                LabelWidth = AndroidDeviceHelper.HundretWidthPhone;
                RowHeight = AndroidDeviceHelper.ThirtyRowHeightPhone;
                fontlabel = AndroidDeviceHelper.PhoneFontLabelSmall;
                leftPaddingIcons = AndroidDeviceHelper.FifteenLeftPhonePadding;
                leftPadding = AndroidDeviceHelper.FiveLeftPhonePadding;
                leftPaddingLabels = AndroidDeviceHelper.ThirtysixLeftPhonePadding;
                bottomPadding = AndroidDeviceHelper.FourBottomPhonePadding;
            }
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                gridWidth = AndroidDeviceHelper.FivehundretWidthTablet;
                cultureWidth = AndroidDeviceHelper.TwoHundretFourtyWidthTablet;
                CheckBoxSize = AndroidDeviceHelper.TenIconSizeTablet;
                LabelWidth = AndroidDeviceHelper.HundretWidthTablet;
                RowHeight = AndroidDeviceHelper.ThirtyRowHeightTablet;
                fontlabel = AndroidDeviceHelper.TabletFontLabelMedium;
                leftPaddingIcons = AndroidDeviceHelper.FifteenLeftTabletPadding;
                leftPadding = AndroidDeviceHelper.FiveLeftTabletPadding;
                leftPaddingLabels = AndroidDeviceHelper.ThirtysixLeftTabletPadding;
                bottomPadding = AndroidDeviceHelper.FourBottomTabletPadding;
            }


            var labelkey = new Label
            {

                HorizontalOptions = LayoutOptions.Start,
                FontSize = fontlabel,
                YAlign = TextAlignment.Center

            };

            labelkey.Text = "Name:";

            var labelvalue = new Label { HorizontalOptions = LayoutOptions.End, FontSize = fontlabel, YAlign = TextAlignment.Center };

            // The path "Name" resolves against View.BindingContext, which is only set once
            // OnBindingContextChanged copies the cell's context down.
            labelvalue.SetBinding(Label.TextProperty, "Name");

            var labelSchlagNrkey = new Label { HorizontalOptions = LayoutOptions.Start, FontSize = fontlabel, YAlign = TextAlignment.Center };
            labelSchlagNrkey.Text = "Schlag-Nr.:";

            _schlagNrLabel = new Label { HorizontalOptions = LayoutOptions.End, FontSize = fontlabel, YAlign = TextAlignment.Center };

            var labelGroesseKey = new Label { HorizontalOptions = LayoutOptions.Start, FontSize = fontlabel, YAlign = TextAlignment.Center };
            labelGroesseKey.Text = "Größe:";


            var labelGroesseValue = new Label { HorizontalOptions = LayoutOptions.End, YAlign = TextAlignment.Center, FontSize = fontlabel };
            labelGroesseValue.SetBinding(Label.TextProperty, "Groesse");

            var labelKulturKey = new Label { HorizontalOptions = LayoutOptions.End, YAlign = TextAlignment.Center, FontSize = fontlabel, Text = "Kultur:" };
            // A fixed width plus tail truncation cuts long culture names with an ellipsis instead
            // of letting the row grow wider than the grid.
            var labelKulturValue = new Label { HorizontalOptions = LayoutOptions.End, YAlign = TextAlignment.Center, FontSize = fontlabel, WidthRequest = cultureWidth, LineBreakMode = LineBreakMode.TailTruncation };
            labelKulturValue.SetBinding(Label.TextProperty, "Kultur");
            var labelsortekey = new Label { HorizontalOptions = LayoutOptions.End, YAlign = TextAlignment.Center, FontSize = fontlabel, Text = "Sorte:" };
            var labelsortevalue = new Label { HorizontalOptions = LayoutOptions.End, YAlign = TextAlignment.Center, FontSize = fontlabel };

            labelsortevalue.SetBinding(Label.TextProperty, "Sorte");

            var labelstatuskey = new Label { HorizontalOptions = LayoutOptions.End, YAlign = TextAlignment.Center, FontSize = fontlabel, Text = "Status:" };
            _statusLabel = new Label { HorizontalOptions = LayoutOptions.End, YAlign = TextAlignment.Center, FontSize = fontlabel };
            labelsortevalue.SetBinding(Label.TextProperty, "Sorte");

            // The file name is "moon" with the theme's ThemeIcons suffix appended, so the checked
            // icon follows the current theme. The unchecked icon below uses a fixed name.
            _checkImage = new Image()
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = CheckBoxSize,
                HeightRequest = CheckBoxSize,
                Source =
                    ImageSource.FromFile(
                        "moon" + ThemeManager.Instance.ThemeIcons)
            };
            _uncheckedImage = new Image
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = CheckBoxSize,
                HeightRequest = CheckBoxSize,
                Source = ImageSource.FromFile("uncheck")
            };



            // Both icons are added here. Which one the user sees depends only on IsVisible, set in
            // UpdateView.
            var checkBoxLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal, Padding = leftPaddingIcons };
            checkBoxLayout.Children.Add(_checkImage);
            checkBoxLayout.Children.Add(_uncheckedImage);


            var headerLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal, Padding = leftPadding, WidthRequest = gridWidth, BackgroundColor = ThemeManager.Instance.ThemeGroupHeaderColors };
            headerLayout.Children.Add(labelkey);
            headerLayout.Children.Add(labelvalue);


            var leftStackLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            // The first row puts the icon area and the name header next to each other, both on the
            // group header color.
            leftStackLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = ThemeManager.Instance.ThemeGroupHeaderColors, Children = { checkBoxLayout, headerLayout } });

            //schlag nr
            leftStackLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand, Padding = leftPaddingLabels, Children = {
                                     labelSchlagNrkey, _schlagNrLabel} });

            // A one-unit-high BoxView spanning gridWidth serves as the horizontal divider. The
            // same divider is repeated between each pair of label rows.
            leftStackLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { new BoxView() { HeightRequest = 1, WidthRequest = gridWidth, Color = ThemeManager.Instance.DividerColor } } });


            //groesse
            leftStackLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand, Padding = leftPaddingLabels, Children = {
                                      labelGroesseKey, labelGroesseValue} });

            leftStackLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { new BoxView() { HeightRequest = 1, WidthRequest = gridWidth, Color = ThemeManager.Instance.DividerColor } } });


            //kultur
            leftStackLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand, Padding = leftPaddingLabels, Children = {
                                     labelKulturKey, labelKulturValue} ,WidthRequest = LabelWidth});

            leftStackLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { new BoxView() { HeightRequest = 1, WidthRequest = gridWidth, Color = ThemeManager.Instance.DividerColor } } });



            //sorte
            leftStackLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand, Padding = leftPaddingLabels, Children = {
                                      labelsortekey, labelsortevalue} });

            //status

            var rowCount = 5;
            // Only organic mode adds the divider and status row, and rowCount grows to 6 so the
            // fixed cell height makes room for it.
            if (mode == App.AppMode.Oeko)
            {
                leftStackLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { new BoxView() { HeightRequest = 1, WidthRequest = gridWidth, Color = ThemeManager.Instance.DividerColor } } });
                leftStackLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand, Padding = leftPaddingLabels, Children = {
                                     labelstatuskey, _statusLabel} });
                rowCount++;
            }

            // The outer layout only adds the bottom padding around the single vertical column.
            var main = new StackLayout() { Padding = bottomPadding, VerticalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };

            main.Children.Add(leftStackLayout);

            // View is assigned inside the constructor, so it already exists when
            // OnBindingContextChanged writes View.BindingContext.
            View = main;

            // The height is fixed rather than measured. With a RowHeight of 30, the five base rows
            // give 150, and organic mode's sixth row gives 180. Any new row needs rowCount raised
            // to match.
            Height = RowHeight * rowCount;


        }



        protected override void UpdateView()
        {


            // A null context passes the cast and is skipped below. A context of any other type
            // makes the cast throw.
            var schlag = (ResourceSchlag)BindingContext;

            if (schlag != null)
            {
                // The number and rank are shown as "Ident(Rang)", so an Ident of 12 with a Rang of
                // 3 reads "12(3)".
                _schlagNrLabel.Text = string.Format("{0}({1})", schlag.Ident, schlag.Rang);

                // _statusLabel is always filled, even though its row only appears in organic mode.
                // A null or empty status clears it.
                if (_statusLabel != null && !string.IsNullOrEmpty(schlag.Status))
                {
                    // Single-letter codes map to display text: "A" gives "anerkannt", "U" gives
                    // "in Umstellung" and "K" gives "konventionell". Any other non-empty code
                    // gives "unbekannt".
                    switch (schlag.Status)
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
                else if (_statusLabel != null)
                {
                    _statusLabel.Text = "";
                }
                // The two flags are set as opposites so that exactly one icon shows. Toggling
                // Selected swaps them the next time UpdateView runs.
                _checkImage.IsVisible = schlag.Selected;
                _uncheckedImage.IsVisible = !schlag.Selected;

            }

        }

        /// <summary>
        /// Re-runs the whole UpdateView whatever property name e carries, so every formatted value
        /// is rebuilt on any change. It only has an effect once it is attached to some source's
        /// PropertyChanged event.
        /// </summary>
        protected void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateView();
        }

        protected override void OnBindingContextChanged()
        {
            // The context is pushed to the View first, so the bound labels (Name, Groesse, Kultur,
            // Sorte) resolve against the same record before the base handler runs.
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
        }

    }
}
