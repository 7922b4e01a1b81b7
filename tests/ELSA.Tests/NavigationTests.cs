/*
 * Checks page navigation and the field list through AppHost. MainMenuTests checks the tenant label
 * and the tiles for each mode, then pushes and pops the overview page model. SchlagListTests fills
 * an O-mode tenant, builds a SchlagListPageModel by hand and, after each change, reads its grouped
 * items or the selection its commands receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.PageModels;
using ELSA.Pages;
using Xamarin.Forms;
using Xunit;

namespace ELSA.Tests
{
	public class MainMenuTests : IDisposable
	{
		readonly AppHost host = new AppHost();

		public void Dispose() => host.Dispose();

		[Theory]
		[InlineData("A", new[] { "Übersicht", "Aussaat", "Feldbearbeitung", "Grünland", "Maschinen", "Ernte" })]
		[InlineData("W", new[] { "Übersicht", "Pflanzung", "Feldbearbeitung", "Arbeiten", "Lese", "Fertigation", "Ertragsregulierung" })]
		public void LaunchShowsTheTenantAndTheTilesOfItsMode(string art, string[] tiles)
		{
			host.Tenant("demo", db => TenantData.Fill(db, art));
			host.Launch();

			// The menu content is a StackLayout: the tenant label first and the tile grid second.
			// Each tile is read as its labels joined with |.
			var content = (StackLayout)((ContentPage)host.Top).Content;
			Assert.Equal("Demo", ((Label)content.Children[0]).Text);
			var grid = (Grid)content.Children[1];
			Assert.Equal(tiles, grid.Children.Select(tile => string.Join("|", AppHost.All<Label>(tile).Select(l => l.Text))));
		}

		[Fact]
		public void APageModelIsShownOnItsPageAndPopped()
		{
			// No tenant is filled here, so only the page flow is checked.
			host.Launch();
			var menu = host.Model<MainMenuPageModel>();

			menu.OpenOverview();

			Assert.IsType<OverviewPage>(host.Top);
			var overview = host.Model<OverviewPageModel>();
			// The page shown is bound to the same model instance that host.Model finds.
			Assert.Same(overview, ((OverviewPage)host.Top).PageModel);

			overview.PopPageModel();

			// Popping returns to the same menu model instance as before.
			Assert.Same(menu, host.Model<MainMenuPageModel>());
		}
	}

	public class SchlagListTests : IDisposable
	{
		readonly AppHost host = new AppHost();
		readonly SchlagListPageModel model;

		public SchlagListTests()
		{
			host.Tenant("demo", db => TenantData.Fill(db, "O"));
			host.Launch();
			// Built outside any navigation, with null passed to the constructor.
			model = new SchlagListPageModel(null);
		}

		public void Dispose() => host.Dispose();

		string[] Shown()
		{
			// Items change only on ReloadData, so each read reloads first and lists each field as
			// group key and name.
			model.ReloadData();
			return model.Items.Cast<Grouping<string, ResourceSchlag>>().SelectMany(g => g.Select(s => g.Key + ":" + s.Name)).ToArray();
		}

		[Fact]
		public void FieldsAreGroupedByKindAndFiltered()
		{
			Assert.Equal(new[] { "Ackerland:Am Bach", "Grünland:Hohe Wiese", "Weinland:Sonnenhang" }, Shown());

			model.TypeFilter = SchlagListPageModel.SchlagType.Gruenland;
			Assert.Equal(new[] { "Grünland:Hohe Wiese" }, Shown());

			// InverseTypeFilter turns the Grünland filter into its complement.
			model.InverseTypeFilter = true;
			Assert.Equal(new[] { "Ackerland:Am Bach", "Weinland:Sonnenhang" }, Shown());

			// The status filter narrows that to Am Bach.
			model.EnableStatusFilter = true;
			Assert.Equal(new[] { "Ackerland:Am Bach" }, Shown());
		}

		[Theory]
		[InlineData(false, new[] { "Am Bach" })]
		[InlineData(true, new[] { "Hohe Wiese", "Sonnenhang" })]
		public void TheSelectionReachesTheOpenersCommand(bool multiple, string[] expected)
		{
			List<IEntity> chosen = null;
			IEntity first = null;
			model.AllowsMultiSelection = multiple;
			model.SchlaegeSelected = new Command<List<IEntity>>(list => chosen = list);
			model.SchlagSelected = new Command<IEntity>(schlag => first = schlag);
			// Sorted by name, the list is [0] Am Bach, [1] Hohe Wiese, [2] Sonnenhang; Hohe Wiese
			// starts selected.
			var schlaege = host.App.Database.GetItems<ResourceSchlag>().OrderBy(s => s.Name).ToList();
			model.SetSelectedItems(new List<IEntity> { schlaege[1] });
			model.ReloadData();

			// Selects Am Bach, Sonnenhang and Am Bach again. With a single selection only Am Bach
			// remains. With several, Am Bach is toggled off again and Sonnenhang joins the preset
			// Hohe Wiese.
			model.ItemSelected(schlaege[0]);
			model.ItemSelected(schlaege[2]);
			model.ItemSelected(schlaege[0]);
			model.NotifySelectedItemsChanged();

			// SchlaegeSelected receives the list, and SchlagSelected its first entry.
			Assert.Equal(expected, chosen.Cast<ResourceSchlag>().Select(s => s.Name));
			Assert.Equal(expected[0], ((ResourceSchlag)first).Name);
		}
	}
}
