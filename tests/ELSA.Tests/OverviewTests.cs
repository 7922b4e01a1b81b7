/*
 * Drives the overview and its booking and field lists through the real pages and page models. Each
 * test starts from a demo tenant filled by Fill and opens the overview from the main menu. It then
 * taps rows, context actions, toolbar items and form rows. Row texts are read back from the list's
 * templated cells, joined with "|", and the tenant's SQLite file is queried directly to check what
 * was stored. Dialogs are answered from a queue through MessagingCenter, so each answer must be
 * enqueued before the action that opens its dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELSA.PageModels;
using ELSA.Pages;
using ELSA.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ELSA.Tests
{
	/// <summary>
	/// The overview: bookings by month, fields with their bookings, deleting, hiding the confirmed
	/// ones and opening a booking, each from the overview's tiles through the list pages.
	/// </summary>
	public class OverviewTests : IDisposable
	{
		readonly AppHost host = new AppHost();
		/// <summary>
		/// Answers in the order dialogs will open: a bool for each alert, a string for each prompt.
		/// An empty queue or a value of the other type throws inside the handler.
		/// </summary>
		readonly Queue<object> answers = new Queue<object>();
		/// <summary>
		/// For each dialog shown, in order: an alert's title plus message, or a prompt's title.
		/// </summary>
		readonly List<string> dialogs = new List<string>();
		readonly string tenant;
		readonly OverviewPageModel overview;

		public OverviewTests()
		{
			// Subscribed before the app is launched, so any alert or prompt raised from then on is
			// recorded and answered.
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) =>
			{
				dialogs.Add(a.Title + a.Message);
				a.SetResult((bool)answers.Dequeue());
			});
			MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, a) =>
			{
				dialogs.Add(a.Title);
				a.SetResult((string)answers.Dequeue());
			});
			tenant = host.Tenant("demo", Fill);
			host.Launch();
			// The overview model is taken only after its page has been opened and settled, and
			// every test reuses it to open the lists.
			host.Model<MainMenuPageModel>().OpenOverview();
			host.Settle();
			overview = host.Model<OverviewPageModel>();
		}

		public void Dispose()
		{
			// MessagingCenter's static methods share one instance across tests. Handlers left
			// subscribed would still record and dequeue for this finished test when a later test
			// raises a dialog.
			MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
			MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
			// The list pages stay subscribed to the cells' delete message (their database is gone).
			foreach (var page in host.Shown.OfType<BuchungListPage>())
				MessagingCenter.Unsubscribe<BuchungCell>(page, BuchungCell.DeleteMessageKey);
			host.Dispose();
		}

		/// <summary>Bookings of four months in every status; field 101 has a second crop (Rang 2).</summary>
		static void Fill(SQLite.SQLiteConnection db)
		{
			// Master data first, then the extra row for field 101 at rang 2, next to the rang 1
			// row that TenantData adds, so that booking 4's "101(2)" has a field.
			TenantData.Fill(db, "A");
			db.Execute("insert into schlag (ident, rang, name, groesse, kultur, art, status) values (?, ?, ?, ?, ?, ?, ?)", "101", 2, "Am Bach", "2,5", "Mais", "Ackerland", "A");
			// Each array is bu, datum, status, taetigkeit, schlag. Booking 2 names two fields
			// separated by ";", and the Mähen booking 6 gets no action row.
			foreach (var b in new[] {
				new object[] { 1, "05.01.2026", "ALT", "Beregnung", "101(1)" },
				new object[] { 2, "12.02.2026", "UPL", "Beregnung", "101(1);102(1)" },
				new object[] { 3, "03.03.2026", "NEU", "Beregnung", "102(1)" },
				new object[] { 4, "20.03.2026", "TMP", "Beregnung", "101(2)" },
				new object[] { 5, "15.12.2025", "UEB", "Düngen", "103(1)" },
				new object[] { 6, "08.03.2026", "NEU", "Mähen", "102(1)" } })
			{
				db.Execute("insert into buchung (bu, datum, status, taetigkeit, schlag, beginn, name, groesse, tflaeche) values (?, ?, ?, ?, ?, '08:00', 'Anna', '1', '100')", b);
				// Only Beregnung bookings get a beregnung row, with menge set to bu × 10 as text
				// (e.g. "20" for booking 2) and the booking's own schlag.
				if ((string)b[3] == "Beregnung")
					db.Execute("insert into beregnung (bu, menge, schlag) values (?, ?, ?)", b[0], (int)b[0] * 10 + "", b[4]);
			}
			db.Execute("insert into duengen (bu, name, einheit, menge, schlag) values (?, ?, ?, ?, ?)", 5, "Kalkammonsalpeter", "dt", "5", "103(1)");
		}

		/// <summary>
		/// Expects the top page to be a ContentPage whose StackLayout holds exactly one ListView;
		/// Single throws otherwise.
		/// </summary>
		ListView List => ((StackLayout)((ContentPage)host.Top).Content).Children.OfType<ListView>().Single();

		/// <summary>The rows of the list on top: group, cell, its texts joined by "|", and where it sits.</summary>
		IEnumerable<(string Group, Cell Cell, string Text, int G, int I)> Rows()
		{
			// Walks the templated groups so each row carries its group index and position, which
			// NotifyRowTapped needs.
			var groups = ((ITemplatedItemsView<Cell>)List).TemplatedItems;
			for (var g = 0; g < groups.Count; g++)
			{
				var group = groups.GetGroup(g);
				for (var i = 0; i < group.Count; i++)
					yield return (Text(group.HeaderContent), group[i], Text(group[i]), g, i);
			}
		}

		/// <summary>
		/// Empty label texts are dropped before joining, which keeps positions fixed: in
		/// "…|Beregnung|Nr.|4|unvollst." the booking number sits at index 3, where the tests'
		/// Split('|')[3] reads it.
		/// </summary>
		static string Text(Cell cell) => string.Join("|", AppHost.All<Label>(((ViewCell)cell).View).Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)));

		string[] Shown() => Rows().Select(r => r.Group + ": " + r.Text).ToArray();

		/// <summary>Taps the row showing that text, as a touch does.</summary>
		void Tap(string text)
		{
			// The first row containing the fragment wins, which is why tests pass "|Nr.|4|" rather
			// than "4", since a bare digit would also match dates. No match throws.
			var row = Rows().First(r => r.Text.Contains(text));
			((IListViewController)List).NotifyRowTapped(row.G, row.I, row.Cell);
			host.Settle();
		}

		/// <summary>Taps the form's row of that name; a prompt it opens gets the answer.</summary>
		void TapForm(string name, string answer = null)
		{
			// A null answer queues nothing, so the tapped row must open no prompt.
			if (answer != null)
				answers.Enqueue(answer);
			var form = (FormPage)host.Top;
			// Finds the property by name across all of the form's groups and hands it to the
			// page's own selection handler with item index 0. An unknown name throws.
			form.OnItemSelected(form, new SelectedItemChangedEventArgs(form.PageModel.PropertyGroups.SelectMany(g => g).First(p => p.Name == name), 0));
			host.Settle();
		}

		void Toolbar(string text, bool answer)
		{
			// Queued before the item is activated, so the answer is waiting when the item's alert
			// asks for it.
			answers.Enqueue(answer);
			host.Toolbar(text);
		}

		string[] Query(string sql)
		{
			using (var db = new SQLite.SQLiteConnection(tenant))
				return db.QueryScalars<string>(sql).ToArray();
		}

		void OpenBuchungen()
		{
			overview.BuchungListSelected();
			host.Settle();
		}

		[Fact]
		public void BookingsAreGroupedByMonthNewestFirst()
		{
			OpenBuchungen();

			Assert.IsType<BuchungListPage>(host.Top);
			// Months run newest first, and so do dates within a month. The codes show as TMP
			// "unvollst.", NEU "offen", UPL "wartet", and both ALT and UEB as "bestätigt".
			Assert.Equal(new[] {
				"März 2026: 20.03.2026|Beregnung|Nr.|4|unvollst.",
				"März 2026: 08.03.2026|Mähen|Nr.|6|offen",
				"März 2026: 03.03.2026|Beregnung|Nr.|3|offen",
				"Februar 2026: 12.02.2026|Beregnung|Nr.|2|wartet",
				"Januar 2026: 05.01.2026|Beregnung|Nr.|1|bestätigt",
				"Dezember 2025: 15.12.2025|Düngen|Nr.|5|bestätigt" }, Shown());
		}

		[Fact]
		public void FieldsAreGroupedByKindAndAFieldOpensOnlyItsBookings()
		{
			overview.SchlagListSelected();
			host.Settle();
			// Fields group by their art column; the two Ackerland rows are field 101 at rang 1 and
			// rang 2.
			Assert.Equal(new[] { "Ackerland", "Ackerland", "Grünland", "Weinland" }, Rows().Select(r => r.Group));
			Assert.Equal("Name:|Am Bach|Schlag-Nr.:|101(1)|Größe:|2,5|Kultur:|Weizen|Sorte:|Asano", Rows().First().Text);

			// After one click on the page's only button, its text reads "Details anzeigen" and
			// rows use SchlagGridCellMinimal, which no longer shows size and variety.
			var details = ((StackLayout)((ContentPage)host.Top).Content).Children.OfType<Button>().Single();
			((IButtonController)details).SendClicked();
			Assert.Equal("Details anzeigen", details.Text);
			Assert.IsType<SchlagGridCellMinimal>(Rows().First().Cell);
			Assert.Equal("Name:|Am Bach|Schlag-Nr.:|101(1)|Kultur:|Weizen", Rows().First().Text);

			Tap("101(1)");

			Assert.IsType<BuchungListPage>(host.Top);
			// Only bookings naming 101(1) remain: 2 ("101(1);102(1)") and 1, newest first. Booking
			// 4 is on 101(2) and is left out.
			Assert.Equal(new[] { "2", "1" }, Rows().Select(r => r.Text.Split('|')[3]));
		}

		[Fact]
		public void DeletingABookingRemovesItWithItsActionRowAndUpdatesTheList()
		{
			OpenBuchungen();

			((IMenuItemController)Rows().First(r => r.Text.Contains("|Nr.|2|")).Cell.ContextActions.Single(m => m.Text == "Löschen")).Activate();
			host.Settle();

			// Booking 2 leaves the list and the buchung table, and its beregnung row goes too,
			// leaving 1, 3 and 4.
			Assert.Equal(new[] { "4", "6", "3", "1", "5" }, Rows().Select(r => r.Text.Split('|')[3]));
			Assert.Equal(new[] { "1", "3", "4", "5", "6" }, Query("select bu from buchung order by bu"));
			Assert.Equal(new[] { "1", "3", "4" }, Query("select bu from beregnung order by bu"));
		}

		[Fact]
		public void TheBroomDeletesTheConfirmedBookingsOnlyAfterTheConfirm()
		{
			OpenBuchungen();

			// Refused first: with false as the answer, all six bookings stay.
			Toolbar("Löschen", false);
			Assert.Equal(6, Rows().Count());

			// Accepted: the confirmed bookings 1 (ALT) and 5 (UEB) are removed.
			Toolbar("Löschen", true);

			Assert.Contains("ausblenden", dialogs.Last());
			Assert.Equal(new[] { "4", "6", "3", "2" }, Rows().Select(r => r.Text.Split('|')[3]));
			// With no confirmed booking left, the page shows no toolbar item.
			Assert.Empty(host.Top.ToolbarItems);
			Assert.Equal(new[] { "2", "3", "4", "6" }, Query("select bu from buchung order by bu"));
			// Their action rows go as well: beregnung loses 1 and duengen loses 5, so the union
			// holds only 2, 3 and 4.
			Assert.Equal(new[] { "2", "3", "4" }, Query("select bu from beregnung union all select bu from duengen order by bu"));
			// Reopening through the overview reads four bookings, so the removal holds for a
			// freshly opened list.
			OpenBuchungen();
			Assert.Equal(4, Rows().Count());
		}

		[Fact]
		public void ADraftOpensOnTheFormOfItsTaetigkeitAndIsSaved()
		{
			OpenBuchungen();
			// Tapping booking 6, which Fill gave no action row, leaves the list on top.
			Tap("Mähen");
			Assert.IsType<BuchungListPage>(host.Top);

			// Booking 4 is the TMP draft on Beregnung.
			Tap("|Nr.|4|");
			Assert.IsType<BeregnungActionPage>(host.Top);
			Assert.Equal(4, host.Model<BeregnungActionPageModel>().Buchung.ID);
			TapForm("Wassermenge (mm)", "25");
			Toolbar("Fertig", true);

			Assert.IsType<BuchungListPage>(host.Top);
			// Saving turns TMP into NEU, so the row now reads "offen", and menge changes from "40"
			// to "25".
			Assert.Equal("März 2026: 20.03.2026|Beregnung|Nr.|4|offen", Shown().First());
			Assert.Equal(new[] { "NEU|25" }, Query("select status || '|' || menge from buchung join beregnung using (bu) where bu = 4"));
		}

		[Fact]
		public void AConfirmedBookingOpensReadOnlyAndOnlyItsMenuRowsOpen()
		{
			OpenBuchungen();
			// Booking 5 is UEB, confirmed, on Düngen.
			Tap("|Nr.|5|");
			Assert.IsType<DuengenActionPage>(host.Top);
			Assert.Empty(host.Top.ToolbarItems);

			// No answer is queued: this row raises no dialog and the page stays.
			TapForm("Teilfläche");
			Assert.Empty(dialogs);
			Assert.IsType<DuengenActionPage>(host.Top);

			// The fertiliser row still opens its selection page.
			TapForm("Dünger");
			Assert.IsType<DuengerSelectionPage>(host.Top);
		}
	}
}
