/*
 * Builds a list cell that shows five labelled rows for a bound item: name, number, size, culture
 * and variety, with a check image on the right. Four of the value labels are bound by property
 * name: Name, Groesse, Kultur and Sorte. The number label has no binding; UpdateView fills it in
 * code from Ident and Rang, and also sets the check image's visibility from Selected. UpdateView
 * runs after the binding context has been passed to the inner view, and again whenever
 * HandlePropertyChanged is called. The font size and the cell height of 120 are fixed and do not
 * depend on the device idiom.
 */
using System.ComponentModel;
using ELSA.Entities;
using Xamarin.Forms;
using ELSA.Entities.Helper;

namespace ELSA.Views
{
    public class SchlagCell : SelectionCell
    {
        private Xamarin.Forms.Image _checkImage;
        private Label _schlagNrLabel;

        public SchlagCell()
        {
            Init();
        }

        private void Init()
        {
            // A single platform-named Small size is used for every label in this cell.
            var defaultLabelFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            var schlagLabel = new Label()
            {
                Text = "Name:",
                HorizontalOptions = LayoutOptions.Start,
                FontSize = defaultLabelFontSize,
                YAlign = TextAlignment.Center,
            };
            
            var schlagNameLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = defaultLabelFontSize,
                YAlign = TextAlignment.Center,
            };
            schlagNameLabel.SetBinding(Label.TextProperty, "Name");

            var schlagNrLabel = new Label()
            {
                Text = "Schlag-Nr.:",
                HorizontalOptions = LayoutOptions.Start,
                FontSize = defaultLabelFontSize,
                YAlign = TextAlignment.Center,
            };
            
            // Kept as a field because UpdateView writes its Text. It stays empty until a
            // ResourceSchlag is bound.
            _schlagNrLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = defaultLabelFontSize,
                YAlign = TextAlignment.Center,
            };
            
            var groesseLabel = new Label()
            {
                Text = "Größe:",
                HorizontalOptions = LayoutOptions.Start,
                FontSize = defaultLabelFontSize,
                YAlign = TextAlignment.Center,
            };
           var schlagGroesseLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.End,
                YAlign = TextAlignment.Center,
                FontSize = defaultLabelFontSize,
            };
            schlagGroesseLabel.SetBinding(Label.TextProperty, "Groesse");
            
            var kulturLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.End,
                YAlign = TextAlignment.Center,
                FontSize = defaultLabelFontSize,  
                Text = "Kultur:"
            };
           var kulturNameLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.End,
                YAlign = TextAlignment.Center,
                FontSize = defaultLabelFontSize,
            };
            kulturNameLabel.SetBinding(Label.TextProperty, "Kultur");
            
            var sorteLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.End,
                YAlign = TextAlignment.Center,
                FontSize = defaultLabelFontSize,  
                Text = "Sorte:"
            };
           var sorteNameLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.End,
                YAlign = TextAlignment.Center,
                FontSize = defaultLabelFontSize,
            };
            sorteNameLabel.SetBinding(Label.TextProperty, "Sorte");

            
            // Fixed at 15 by 15 regardless of device idiom.
            _checkImage = new Xamarin.Forms.Image
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = 15,
                HeightRequest = 15
            };

            // A fixed file name, so this image does not change with the theme.
            _checkImage.Source = ImageSource.FromFile("moon.png");

            // The field column is on the left and the check mark on the right. The padding gives 10
            // on the left and 4 at the bottom.
            var horizontalStack = new StackLayout
            {
                Padding = new Thickness(10, 0, 0, 4),
                Spacing = 4,
                VerticalOptions = LayoutOptions.FillAndExpand, 
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout
                    {
                        // Rows one and three share a background colour, and row one also requests
                        // a width of 300. The other three rows use the default background.
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            new StackLayout { Orientation = StackOrientation.Horizontal,VerticalOptions = LayoutOptions.FillAndExpand,WidthRequest = 300,BackgroundColor = Color.FromHex("#E8C9A9") ,Children = {       schlagLabel,
                                schlagNameLabel
                            } },
                            new StackLayout{ Orientation = StackOrientation.Horizontal,VerticalOptions = LayoutOptions.FillAndExpand,Children = {    schlagNrLabel,
                                _schlagNrLabel
                            } },
                            new StackLayout { Orientation = StackOrientation.Horizontal,VerticalOptions = LayoutOptions.FillAndExpand,BackgroundColor = Color.FromHex("#E8C9A9") ,Children = {      groesseLabel,
                                schlagGroesseLabel
                            } },
                            new StackLayout { Orientation = StackOrientation.Horizontal,VerticalOptions = LayoutOptions.FillAndExpand,Children = {      kulturLabel,
                                kulturNameLabel
                            }},
                            new StackLayout { Orientation = StackOrientation.Horizontal,VerticalOptions = LayoutOptions.FillAndExpand, Children = {      sorteLabel,
                                sorteNameLabel
                            } }
                        }
                    },
                    _checkImage
                }
            };

            // Only the outer stack is assigned as the cell's view. The field column and the image
            // are children of that stack.
            View = horizontalStack;

            // A fixed height that must leave room for the five stacked rows at the Small font
            // size.
            Height = 120;
        }

        protected override void UpdateView()
        {
            // A null context or any other type skips the block. The number text and the check
            // visibility then keep whatever values they last had.
            var resourceSchlag = BindingContext as ResourceSchlag;
            if (resourceSchlag != null)
            {
                // Ident is followed by Rang in parentheses with no space between them. For
                // example, Ident 12 and Rang 3 give "12(3)".
                _schlagNrLabel.Text = string.Format("{0}({1})", resourceSchlag.Ident, resourceSchlag.Rang);
                // There is no unchecked image here, so an unselected item shows nothing in the
                // right-hand slot.
                _checkImage.IsVisible = resourceSchlag.Selected;
            }
        }

        protected void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reruns the whole update for any property name, because e.PropertyName is not
            // inspected.
            UpdateView();
        }

        protected override void OnBindingContextChanged()
        {
            // As in the other cell, the inner view receives the context before UpdateView runs.
            // This lets the four bound labels and the code-set number label show the same item.
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
            UpdateView();
        }
    }

}
