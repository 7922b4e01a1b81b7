/*
 * Configures the generic DetailListPage with ActionDuengen entities, NameCell rows and
 * DuengenActionPage, and sets only the title.
 */
using Xamarin.Forms;
using ELSA.Entities;
using ELSA.PageModels;
using ELSA.Views;

namespace ELSA.Pages
{
	public class DuengenListPage : DetailListPage<ActionDuengen, NameCell, DuengenActionPage>
	{
		public DuengenListPage() : base()
		{
			Title = "Buchung Duengen";
		}
	}
}
