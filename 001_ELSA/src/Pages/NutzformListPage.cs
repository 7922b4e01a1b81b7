/*
 * List page for usage forms, one NutzformCell per row.
 */
using Xamarin.Forms;

using ELSA.Views;

namespace ELSA.Pages
{
	public class NutzformListPage : ModeledListPage<NutzformCell>
	{
		public NutzformListPage() : base()
		{
			Title = "Nutzungsform";
		}
	}
}
