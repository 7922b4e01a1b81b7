/*
 * Defines a list row with a 44-unit photo beside name and title labels. It also defines a selector
 * that gives each Property a switch cell when its Type is Condition and a details cell otherwise.
 */
using Xamarin.Forms;
using ELSA.Views.ListViews;
using ELSA.Entities.Properties;

namespace ELSA.Views.Templates
{
	public class ListItemTemplate : ViewCell
	{
		public ListItemTemplate ()
		{
			var image = new Image{ HeightRequest =  44, WidthRequest = 44} ;
			image.SetBinding (Image.SourceProperty, "Photo");

			var labelName = new Label { YAlign = TextAlignment.Center, FontAttributes = FontAttributes.None, FontSize = Device.GetNamedSize (NamedSize.Large, typeof(Label)) }; 
			labelName.SetBinding (Label.TextProperty, "Name");

			var labelTitle = new Label { YAlign = TextAlignment.Center, FontAttributes = FontAttributes.None, FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)) }; 
			labelTitle.SetBinding (Label.TextProperty, "Title");

			// Name and title sit side by side in a horizontal stack, inset 5 units from the image.
			var stackLayoutName = new StackLayout { Padding = new Thickness (5, 0, 0, 0), VerticalOptions = LayoutOptions.StartAndExpand, Orientation = StackOrientation.Horizontal, Children = { labelName, labelTitle } };
			View = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { image, stackLayoutName } };
            
		}
	}

	public class FormsItemSelector : ELSA.Views.ListViews.DataTemplateSelector
	{
	    public DataTemplate CheckBoxItem { get; set; }
		
		public DataTemplate DataCellItem { get; set; }

		/// <summary>
		/// Casts item directly to Property, so any other item type throws. A new DataTemplate is
		/// created on every call. For Condition rows, the switch text is bound to Name and the on
		/// state to BoolValue.
		/// </summary>
		public override DataTemplate SelectTemplate(object item, BindableObject container)
		{
			DataTemplate template;

			var itemType = ((Property) item).Type;

			if (itemType == PropertyType.Condition)
			{
				template = new DataTemplate(typeof(SwitchItemTemplateCell));
				template.SetBinding(SwitchCell.TextProperty, "Name");
				template.SetBinding(SwitchCell.OnProperty, "BoolValue");
			}
			else
			{
				template = new DataTemplate(typeof(DetailsItemTemplateCell));
			}

			return template;
		}
	}
}
