/*
 * A Label subclass with an empty constructor that adds no behaviour.
 */
using Xamarin.Forms;
using ELSA.Entities.Helper;

namespace ELSA.Views.Templates
{
	public class CustomLabel : Label
	{
		public CustomLabel ()
		{
		}
	}
}
