/*
 * Rows pick their template per item: setting ItemTemplateSelector stores the selector and wraps it
 * as ItemTemplate, and the wrapper hands every item on to it.
 */
using Xamarin.Forms;

namespace ELSA.Views.ListViews
{
	/// <summary>
	/// ListView whose rows take their template from an own DataTemplateSelector, asked per item.
	/// </summary>
	public class ExtendedListView : ListView
	{
		DataTemplateSelector _itemTemplateSelector;

		public DataTemplateSelector ItemTemplateSelector
		{
			get { return _itemTemplateSelector; }
			set
			{
				_itemTemplateSelector = value;
				// A new wrapper is made on each set, so ItemTemplate follows the latest selector.
				ItemTemplate = new TemplateSelector(value);
			}
		}

		class TemplateSelector : Xamarin.Forms.DataTemplateSelector
		{
			readonly DataTemplateSelector _selector;

			public TemplateSelector(DataTemplateSelector selector)
			{
				_selector = selector;
			}

			/// <summary>
			/// Passes item and container through unchanged.
			/// </summary>
			protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
			{
				return _selector.SelectTemplate(item, container);
			}
		}
	}
}
