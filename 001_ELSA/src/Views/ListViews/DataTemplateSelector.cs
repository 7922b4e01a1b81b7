/*
 * Base template selector whose SelectTemplate returns null unless a subclass overrides it.
 */
using Xamarin.Forms;

namespace ELSA.Views.ListViews
{
	public class DataTemplateSelector
	{
		public virtual DataTemplate SelectTemplate (object item, BindableObject container)
		{
			return null;
		}
	}
}
