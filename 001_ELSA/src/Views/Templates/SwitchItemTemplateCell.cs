/*
 * A SwitchCell subclass that adds nothing; FormsItemSelector binds its text and on state.
 */
using Xamarin.Forms;

namespace ELSA.Views.Templates
{
	public class SwitchItemTemplateCell : SwitchCell
	{
		public SwitchItemTemplateCell ()
		{
		}
	}
}
