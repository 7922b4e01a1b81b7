/*
 * Renders one booking row in a list as a Xamarin.Forms cell. On the left it shows an icon with the
 * date and activity text, and on the right the booking number and a translated status, with a
 * destructive delete context action. Init builds the layout once, sizing it by device idiom, and
 * binds the labels to properties of the row item. When the binding context changes, the cell
 * stores the item's booking ID, and UpdateView rewrites the activity and status text and picks the
 * icon from the localized activity name. A delete is reported by a MessagingCenter message that
 * has the cell itself as sender.
 */
using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.PageModels;
using System;
using Xamarin.Forms;

namespace ELSA.Views
{
    public class BuchungCell : ViewCell
    {
        private BuchungListPageModel PageModel { get; set; }
        /// <summary>
        /// Copied from the bound ActionBuchung in OnBindingContextChanged, so a delete-message
        /// subscriber can read which booking the sending cell shows.
        /// </summary>
        public int BuchungId { get; set; }
        /// <summary>
        /// Message name sent through MessagingCenter when the delete context action is clicked;
        /// subscribers must use the same key.
        /// </summary>
        public static string DeleteMessageKey = "DeleteMessage";
        protected Label _dateLabel;
        protected Label _taetigkeitLabel;
        protected Label _statusLabel;
        protected Image _cellIcon;
        protected Label _buchungsNrLabel;
        protected Label _buchungsNrTitle;

        public BuchungCell() : base()
        {
            Init("Taetigkeit");
        }

        /// <summary>
        /// propertyKey names the item property that the activity label binds to; the parameterless
        /// constructor uses "Taetigkeit".
        /// </summary>
        public BuchungCell(string propertyKey) : base()
        {
            Init(propertyKey);
        }

        private void Init(string propertyKey)
        {
            // All sizes start at zero and stay zero when the idiom is neither Phone nor Tablet, so
            // the icon, label widths, spacing and cell height then come out as zero.
            double iconSize = 0;
            double fontLabelMedium = 0;
            double fontLabelSmall = 0;
            double labelWidth = 0;
            double statusWidth = 0;
            double stackWidth = 0;
            double nrStackSpacing = 0;
            double viewCellLeaveSpace = 0;
            double statusStackWidth = 0;
            Thickness viewCellThickness = 0;
            double viewCellHeight = 0;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                iconSize = AndroidDeviceHelper.TwentyIconSizePhone;
                fontLabelMedium = AndroidDeviceHelper.PhoneFontLabelSmall;
                fontLabelSmall = AndroidDeviceHelper.PhoneFontLabelMicro;
                labelWidth = AndroidDeviceHelper.SixtyWidthPhone;
                stackWidth = AndroidDeviceHelper.ThreehundretFourtyWidthPhone;
                viewCellLeaveSpace = AndroidDeviceHelper.FourteenSpacingPhone;
                // The status stack's width reuses the label width rather than a separate constant.
                statusWidth = labelWidth;
                nrStackSpacing = AndroidDeviceHelper.FourSpacingPhone;
                statusStackWidth = AndroidDeviceHelper.SeventyWidthPhone;
                viewCellThickness = AndroidDeviceHelper.FourteenLeftTenRightPhonePadding;
                viewCellHeight = AndroidDeviceHelper.FiftyFourHeightPhone;
            }
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                iconSize = AndroidDeviceHelper.TwentyIconSizeTablet;
                fontLabelMedium = AndroidDeviceHelper.TabletFontLabelMedium;
                fontLabelSmall = AndroidDeviceHelper.TabletFontLabelSmall;
                labelWidth = AndroidDeviceHelper.SixtyWidthTablet;
                stackWidth = AndroidDeviceHelper.ThreehundretFourtyWidthTablet;
                viewCellLeaveSpace = AndroidDeviceHelper.FourteenSpacingTablet;
                statusWidth = labelWidth;
                nrStackSpacing = AndroidDeviceHelper.FourSpacingTablet;
                statusStackWidth = AndroidDeviceHelper.SeventyWidthTablet;
                viewCellThickness = AndroidDeviceHelper.FourteenLeftTenRightTabletPadding;
                viewCellHeight = AndroidDeviceHelper.FiftyFourHeightTablet;
            }


            MenuItem menuItem = new MenuItem()
            {
                Text = "Löschen",
                IsDestructive = true,
            };
            // Binding "." makes the command parameter the cell's whole binding context item.
            menuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            menuItem.Clicked += async (sender, e) =>
            {
                // Only the cell is sent, not the item; receivers find the booking through the
                // sender's BuchungId.
                MessagingCenter.Send<BuchungCell>(this, DeleteMessageKey);
            };
            this.ContextActions.Add(menuItem);
            this._cellIcon = new Image
            {
                HeightRequest = iconSize,
                WidthRequest = iconSize,
            };
            this._taetigkeitLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = fontLabelMedium,
                YAlign = TextAlignment.Center,
            };
            this._dateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                YAlign = TextAlignment.Center,
                FontSize = fontLabelSmall,
                TextColor = ThemeManager.Instance.ThemeLabelTextColor
            };
            this._statusLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                YAlign = TextAlignment.Center,
                XAlign = TextAlignment.End,
                WidthRequest = labelWidth,
                FontSize = fontLabelSmall,
                TextColor = Color.Gray
            };


            this._buchungsNrTitle = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                YAlign = TextAlignment.Center,
                FontSize = fontLabelSmall,
                TextColor = Color.Gray,
                Text = "Nr.",
            };
            this._buchungsNrLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                YAlign = TextAlignment.Center,
                FontSize = fontLabelSmall,
                TextColor = Color.Gray,
            };
            // These bindings resolve against the row item; UpdateView later overwrites the
            // activity and status text with converted values.
            this._dateLabel.SetBinding(Label.TextProperty, "Datum");
            this._statusLabel.SetBinding(Label.TextProperty, "Status");
            this._taetigkeitLabel.SetBinding(Label.TextProperty, propertyKey);
            this._buchungsNrLabel.SetBinding(Label.TextProperty, "BuchungID");
            // The date sits above the activity text, and this column sits to the right of the
            // icon.
            var dateAndNameStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = {
                    _dateLabel,
                    _taetigkeitLabel
                }
            };
            var iconAndDateStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Spacing = viewCellLeaveSpace,
                WidthRequest = stackWidth,
                Children = {
                    _cellIcon,
                    dateAndNameStackLayout
                }
            };
            // "Nr." and the booking number share one line, placed above the status label in
            // statusAndNrStackLayout.
            var buchungsNrStackLayout = new StackLayout
            {

                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                WidthRequest = statusWidth,
                Children = {
                    _buchungsNrTitle,
                    _buchungsNrLabel
                }
            };
            var statusAndNrStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                WidthRequest = statusStackWidth,
                Children = {
                    buchungsNrStackLayout,
                    _statusLabel
            }
            };


            // The root row is horizontal: the icon/date block on the left, the number/status block
            // on the right.
            var viewCell = new StackLayout
            {
                Padding = viewCellThickness,
                Spacing = nrStackSpacing,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    iconAndDateStackLayout,
                    statusAndNrStackLayout,
                }
            };
            View = viewCell;
            // Fixes the row height to the idiom's value; zero when neither idiom branch ran.
            Height = viewCellHeight;
        }

        protected void Save()
        {

        }

        protected override void OnBindingContextChanged()
        {
            // The binding context is passed to the root layout before the base call, so the label
            // bindings resolve against the same item the cell shows.
            this.View.BindingContext = this.BindingContext;
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                // Only an ActionBuchung item supplies the booking ID and the values UpdateView
                // needs.
                var buchung = BindingContext as ActionBuchung;
                BuchungId = buchung.BuchungID;
                UpdateView();

            }
        }

        private void UpdateView()
        {
            // The code inside runs only when the context is an ActionBuchung; for any other
            // context the labels and icon keep their current values.
            ActionBuchung editBuchung = this.BindingContext as ActionBuchung;

            if (editBuchung != null)
            {

                var currentApp = Application.Current as App;


                // The raw Taetigkeit code is turned into display text through the app's
                // StringManager for the current Mode. This text drives both the label and the icon
                // choice, whatever propertyKey the cell was built with.
                string activity = currentApp.StringManager.Value(editBuchung.Taetigkeit, currentApp.Mode);

                this._taetigkeitLabel.Text = activity;
                // Replaces the bound raw status code with its readable form from GetStatus.
                this._statusLabel.Text = GetStatus(editBuchung);

                #region Icons
                //We cannot use umlauts and special characters in iOS and Android, 
                //that's why this is being checked

                activity = activity.Replace("ü", "ue");

                // Only "ü" is replaced above, so activities with "ä", such as these two and
                // "Bewässerung", are still compared in their original spelling.
                if (activity == "PSM ausbringen" || activity == "Präparat ausbringen")
                {
                    // The icon name is a fixed base name followed by the current theme's
                    // ThemeIcons suffix. Several activities share an icon: "Lese" and "Ernte" both
                    // use "heu", and three activities use "maschinen".
                    this._cellIcon.Source = "psm" + ThemeManager.Instance.ThemeIcons;
                }
                else if (activity == "Gruenlandnutzung")
                {
                    this._cellIcon.Source = "glnutzung" + ThemeManager.Instance.ThemeIcons;
                }
                else if (activity == "Gruenlandverbesserung")
                {
                    this._cellIcon.Source = "glverbesserung" + ThemeManager.Instance.ThemeIcons;
                }
                else if (activity == "Lese")
                {
                    this._cellIcon.Source = "heu" + ThemeManager.Instance.ThemeIcons;
                }
                else if (activity == "Fertigation")
                {
                    this._cellIcon.Source = "duengen" + ThemeManager.Instance.ThemeIcons;
                }
                else if (activity == "Pflanzung" || activity == "Pflanzen")
                {
                    this._cellIcon.Source = "aussaat" + ThemeManager.Instance.ThemeIcons;
                }
                else if (activity == "Ertragsregulierung")
                {
                    this._cellIcon.Source = "ertragsreg" + ThemeManager.Instance.ThemeIcons;
                }
                else if (activity == "Ernte")
                {
                    this._cellIcon.Source = "heu" + ThemeManager.Instance.ThemeIcons;
                }
                else if (activity == "Bewässerung")
                {
                    this._cellIcon.Source = "beregnung" + ThemeManager.Instance.ThemeIcons;
                }
                else if (activity == "Arbeiten" || activity == "Maschinen" || activity == "Pflege")
                {
                    this._cellIcon.Source = "maschinen" + ThemeManager.Instance.ThemeIcons;
                }
                else
                {
                    // Any other activity is used as the icon name after lowercasing. For example,
                    // "Düngen" becomes "Duengen" after the replacement and then "duengen",
                    // followed by the theme suffix.
                    this._cellIcon.Source = activity.ToLower() + ThemeManager.Instance.ThemeIcons;
                }
                #endregion
            }
        }

        /// <summary>
        /// Maps the stored status code to display text. "TMP" gives "unvollst.", "NEU" gives
        /// "offen", "ALT" and "UEB" both give "bestätigt", and "UPL" gives "wartet". Any other
        /// code, such as "XYZ", is shown as it is.
        /// </summary>
        private string GetStatus(ActionBuchung buchung)
        {
            switch (buchung.Status)
            {
                case "TMP":
                    return "unvollst.";
                case "NEU":
                    return "offen";
                case "ALT":
                case "UEB":
                    return "bestätigt";
                case "UPL":
                    return "wartet";
                default:
                    return buchung.Status;
            }

        }


    }
}
