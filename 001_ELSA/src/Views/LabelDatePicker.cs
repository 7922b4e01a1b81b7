/*
 * Defines a DatePicker subclass whose constructor builds a horizontal stack layout. The layout is
 * padded 20 units on the left and holds one vertically centered label.
 */
using Xamarin.Forms;

namespace ELSA.Views
{
    public class LabelDatePicker : DatePicker
    {
        public LabelDatePicker()
        {
            Label PickerLabel = new Label()
            {
                YAlign = TextAlignment.Center,
                Text = "Hallo",
            };
            StackLayout TablePickerCell = new StackLayout
            {
                Padding = new Thickness(20, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    PickerLabel,
                },
            };
        }
    }
}
