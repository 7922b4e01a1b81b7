/*
 * Builds a list cell labelled "Name" whose row height depends on the device idiom.
 */
using Xamarin.Forms;
using ELSA.Entities.Helper;

namespace ELSA.Views
{
	public class NameCell : ItemCell
	{
		public NameCell() : base("Name")
		{

			// Idioms other than phone and tablet keep a height of 0.
			var height = 0;
			if (Device.Idiom == TargetIdiom.Phone)
			{
				height = AndroidDeviceHelper.FourtyRowHeightPhone;
			}
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				height = AndroidDeviceHelper.FourtyRowHeightTablet;
			}

			this.Height = height;
		}
	}
}
