/*
 * Sets up the generic ListPage for ResourceRangart entities shown with RangArtCell rows, and gives
 * it a title.
 */
using Xamarin.Forms;

using ELSA.Entities;
using ELSA.PageModels;
using ELSA.Views;

namespace ELSA.Pages
{
	public class RangArtListPage : ListPage<ResourceRangart, RangArtCell> 
	{
		public RangArtListPage () : base()
		{
			Title = "Rangart";
		}
	}
}
