/*
 * Exercises the grassland, harvest, fertigation and yield regulation forms through AppHost and
 * checks the results with raw SQL on the tenant database. Launch fills a tenant, keeps its path
 * and returns the main menu model, whose tile method the test calls. Tap selects rows on the top
 * FormPage, and Date and Pick work on the date picker and list pages those taps open; each ends
 * with host.Settle. Answers for prompts and option sheets are queued by Tap and taken in order by
 * the MessagingCenter handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ELSA.Entities;
using ELSA.PageModels;
using ELSA.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ELSA.Tests
{
	/// <summary>
	/// Grassland use and improvement, harvest, fertigation and yield regulation, each from its tile
	/// through the form's rows, the pickers and "Fertig" to the saved rows.
	/// </summary>
	public class BookingTestsB : IDisposable
	{
		readonly AppHost host = new AppHost();
		/// <summary>
		/// Answers are taken first in, first out, one for each prompt or option sheet; a dialog
		/// with nothing queued makes Dequeue throw InvalidOperationException.
		/// </summary>
		readonly Queue<string> answers = new Queue<string>();
		/// <summary>
		/// Alerts as "Title|Message", the format the last test compares against.
		/// </summary>
		readonly List<string> alerts = new List<string>();
		/// <summary>
		/// The value host.Tenant returns, which Rows opens as the SQLite database path.
		/// </summary>
		string tenant;

		public BookingTestsB()
		{
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) =>
			{
				alerts.Add(a.Title + "|" + a.Message);
				a.SetResult(true);
			});
			MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, a) => a.SetResult(answers.Dequeue()));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => a.SetResult(answers.Dequeue()));
		}

		/// <summary>
		/// The MessagingCenter subscriptions outlive the test object, so they are removed before
		/// the host is disposed.
		/// </summary>
		public void Dispose()
		{
			MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
			MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
			MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
			host.Dispose();
		}

		/// <summary>
		/// Launches on a fresh tenant of the given mode letter and returns the main menu model, so
		/// a test can chain its tile method.
		/// </summary>
		MainMenuPageModel Launch(string art)
		{
			tenant = host.Tenant("demo", db => TenantData.Fill(db, art));
			host.Launch();
			host.Settle();
			return host.Model<MainMenuPageModel>();
		}

		/// <summary>Taps the form's row of that name or text; a prompt or option sheet it opens gets the answer.</summary>
		void Tap(string row, string answer = null, int index = 0)
		{
			// The cast throws unless a FormPage is on top.
			var form = (FormPage)host.Top;
			// Rows match on Name or shown Value across all groups. The index picks a later match,
			// such as the second Bemerkung row, and ElementAt throws when there are too few
			// matches.
			var property = form.PageModel.PropertyGroups.SelectMany(g => g).Where(p => p.Name == row || p.Value == row).ElementAt(index);
			// The answer is queued before the selection, because the handler that answers the
			// dialog dequeues it.
			if (answer != null)
				answers.Enqueue(answer);
			// Calls the page's own item-selected handler with the property, with no ListView
			// involved.
			form.OnItemSelected(form, new SelectedItemChangedEventArgs(property, 0));
			host.Settle();
		}

		void Date(string row, string date)
		{
			Tap(row);
			// The tapped row's page must be a ContentPage whose content is a StackLayout; the
			// first DatePicker in it is used.
			var picker = ((StackLayout)((ContentPage)host.Top).Content).Children.OfType<DatePicker>().First();
			// Dates are given day first, such as 21.12.2026, and parsed without regard to the
			// current culture.
			picker.Date = DateTime.ParseExact(date, "dd.MM.yyyy", CultureInfo.InvariantCulture);
			host.Settle();
		}

		/// <summary>Taps the list's rows of those names, as the list page does.</summary>
		void Pick(params string[] names)
		{
			var list = host.Model<ListPageModel>();
			// Keeps top-level entities and flattens any other item as a group of entities. The
			// query is deferred, so each name below is looked up in the list's current items.
			var items = list.Items.Cast<object>().SelectMany(o => o is IEntity ? new[] { o } : ((IEnumerable)o).Cast<object>());
			foreach (var name in names)
			{
				// Each name selects the first entry with that name and announces the change at
				// once, so Pick("Anna", "Bert") builds a two-name selection.
				list.ItemSelected(items.Cast<ISelectableEntity>().First(i => i.Name == name));
				list.NotifySelectedItemsChanged();
			}
			host.Settle();
		}

		/// <summary>"Fertig", and the confirm is answered with Ok.</summary>
		void Finish() => host.Toolbar("Fertig");

		/// <summary>
		/// Joins the columns with '|' in SQL, and ifnull turns NULL into an empty string; it
		/// returns one string per row. For ernte with schlag,menge the query is select
		/// ifnull(schlag, '') || '|' || ifnull(menge, '') from ernte. Columns are split on commas
		/// without trimming, so the list must contain no spaces.
		/// </summary>
		string[] Rows(string table, string columns)
		{
			using (var db = new SQLite.SQLiteConnection(tenant))
				return db.QueryScalars<string>("select " + string.Join(" || '|' || ", columns.Split(',').Select(c => "ifnull(" + c + ", '')")) + " from " + table).ToArray();
		}

		/// <summary>
		/// The buchung columns every test reads; a test appends its own, such as ,datum.
		/// </summary>
		const string BuchungColumns = "status,taetigkeit,schlag,groesse,name,tflaeche";

		[Fact]
		public void GruenlandnutzungSavesTheUseTheValuesAndTheAnimals()
		{
			Launch("A").OpenGruenland();
			host.Settle();
			host.Model<GruenlandPageModel>().AddGruenlandNutzungAction();
			host.Settle();
			// Datum Ende is set first and Datum a day later. The saved end date is 21.12.2026, so
			// a Datum past the end moves the end along.
			Date("Datum Ende", "20.12.2026");
			Date("Datum", "21.12.2026");
			Tap("Schläge auswählen ...");
			Pick("Hohe Wiese");
			host.Back();
			Tap("Nutzungsform");
			Pick("Silage");
			// Typed with a point, it is stored as 6,5.
			Tap("MJ NEL o. ME/kg", "6.5");
			Tap("Menge TM", "40");
			Tap("Rohproteingehalt", "18");
			Tap("Mitarbeiter auswählen ...");
			Pick("Bert");
			Tap("Tier hinzufügen ...");
			Tap("Anzahl", "12");
			Tap("Tierart");
			Pick("Schaf");
			host.Toolbar("Speichern");
			// The second animal gets no Anzahl, so tier_menge2 is saved empty.
			Tap("Tier hinzufügen ...");
			Tap("Tierart");
			Pick("Milchkuh");
			host.Toolbar("Speichern");
			Finish();

			// After Fertig the grassland page is on top again.
			Assert.IsType<GruenlandPage>(host.Top);
			Assert.Equal(new[] { "NEU|Grünlandnutzung|102(1)|1,2|Bert|100|21.12.2026" }, Rows("buchung", BuchungColumns + ",datum"));
			Assert.Equal(new[] { "102(1)|Silage|6,5|40|J|21.12.2026|18|Schaf|12|Milchkuh||" },
				Rows("GN", "schlag,nutzform,energie,menge,proha,gnende,rp,tier_name1,tier_menge1,tier_name2,tier_menge2,tier_name3"));
		}

		[Fact]
		public void AnAnimalIsChangedInPlaceAndARemovedOneLeavesNoGap()
		{
			Launch("A").OpenGruenland();
			host.Settle();
			host.Model<GruenlandPageModel>().AddGruenlandNutzungAction();
			host.Settle();
			Tap("Schläge auswählen ...");
			Pick("Hohe Wiese");
			host.Back();
			foreach (var (tier, anzahl) in new[] { ("Schaf", "3"), ("Milchkuh", "4"), ("Schaf", "5") })
			{
				Tap("Tier hinzufügen ...");
				Tap("Anzahl", anzahl);
				Tap("Tierart");
				Pick(tier);
				host.Toolbar("Speichern");
			}
			// Editing Milchkuh changes its slot in place. Tap then matches the first Schaf, the
			// one with 3, so Löschen removes it; the later animals move up and the third slot
			// stays empty.
			Tap("Milchkuh");
			Tap("Anzahl", "7");
			host.Toolbar("Speichern");
			Tap("Schaf");
			host.Toolbar("Löschen");
			Finish();

			Assert.Equal(new[] { "Milchkuh|7|Schaf|5||" }, Rows("GN", "tier_name1,tier_menge1,tier_name2,tier_menge2,tier_name3,tier_menge3"));
		}

		[Fact]
		public void GruenlandverbesserungSavesTheImprovementAndTheCare()
		{
			Launch("A").OpenGruenland();
			host.Settle();
			host.Model<GruenlandPageModel>().AddGruenlandVerbesserungAction();
			host.Settle();
			Tap("Schläge auswählen ...");
			Pick("Hohe Wiese");
			host.Back();
			Tap("Teilfläche", "50");
			Tap("Mitarbeiter auswählen ...");
			Pick("Anna");
			Tap("Verbesserung", "Nachsaat");
			Tap("Menge [kg/ha]", "25");
			Tap("Bemerkung", "nass");
			// Index 1 addresses the second Bemerkung row; the two values land in taet_bem and
			// taet_bem2.
			Tap("Bemerkung", "gewalzt", 1);
			Tap("Verfahren auswählen ...");
			Pick("Walzen");
			Finish();

			Assert.Equal(new[] { "NEU|GL Verbesserung|102(1)|1,2|Anna|50|nass|gewalzt" }, Rows("buchung", BuchungColumns + ",taet_bem,taet_bem2"));
			Assert.Equal(new[] { "102(1)|Nachsaat|Walzen|25" }, Rows("gv", "schlag,verbesserung,verfahren,menge"));
		}

		[Fact]
		public void ErnteSavesTheAmountOfTheField()
		{
			Launch("A").AddErnteAction();
			host.Settle();
			Tap("Schläge auswählen ...");
			Pick("Am Bach");
			host.Back();
			// The first tap opens the amount form from the booking; the second sets Menge on that
			// form.
			Tap("Menge");
			Tap("Menge", "75");
			// With Per ha switched off, proha is stored as N; the unit dt was not entered.
			host.Switch("Per ha").BoolValue = false;
			host.Toolbar("Speichern");
			Tap("Mitarbeiter auswählen ...");
			Pick("Bert");
			Finish();

			Assert.Equal(new[] { "NEU|Ernte|101(1)|2,5|Bert|100" }, Rows("buchung", BuchungColumns));
			Assert.Equal(new[] { "101(1)|75|dt|N" }, Rows("ernte", "schlag,menge,einheit,proha"));
		}

		[Fact]
		public void LeseSavesTheUnitTheProductAndTheQuality()
		{
			Launch("W").AddErnteAction();
			host.Settle();
			// In the W tenant the harvest tile opens a form titled Lese.
			Assert.Equal("Lese", host.Top.Title);
			host.Switch("Abgabe an WG/EZG").BoolValue = true;
			// Verwerfen resets the switch that was turned on before any field was chosen.
			host.Toolbar("Verwerfen");
			Assert.False(host.Switch("Abgabe an WG/EZG").BoolValue);
			Tap("Schläge auswählen ...");
			Pick("Sonnenhang");
			host.Back();
			Tap("Menge");
			Tap("Menge", "3200");
			Tap("Einheit", "l");
			host.Toolbar("Speichern");
			Tap("Produkt", "Most");
			Tap("Mostgewicht", "85");
			Tap("Säure", "7,5");
			Tap("Qualitätsstufe");
			Pick("Qualitätswein");
			host.Switch("Abgabe an WG/EZG").BoolValue = true;
			Tap("Mitarbeiter auswählen ...");
			// Two workers are selected, and they are stored joined as Anna;Bert.
			Pick("Anna", "Bert");
			host.Back();
			Finish();

			Assert.Equal(new[] { "NEU|Ernte|103(1)|0,8|Anna;Bert|100" }, Rows("buchung", BuchungColumns));
			Assert.Equal(new[] { "103(1)|3200|l|N|O|85|7,5|QW|J" }, Rows("ernte", "schlag,menge,einheit,proha,produkt,mostgewicht,saeure,qualitaet,abgabe"));
		}

		[Fact]
		public void FertigationSavesEachFertiliser()
		{
			Launch("W").AddFertigationAction();
			host.Settle();
			Tap("Schläge auswählen ...");
			Pick("Sonnenhang");
			host.Back();
			Tap("Dünger hinzufügen ...");
			Tap("Dünger");
			Pick("Kalkammonsalpeter");
			Tap("Menge", "30");
			Tap("Wassermenge", "500");
			Tap("Bemerkung", "tropf");
			host.Toolbar("Speichern");
			Tap("Mitarbeiter auswählen ...");
			Pick("Anna");
			host.Back();
			Finish();

			Assert.Equal(new[] { "NEU|Fertigation|103(1)|0,8|Anna|100" }, Rows("buchung", BuchungColumns));
			Assert.Equal(new[] { "103(1)|Kalkammonsalpeter|dt|30|N|500|tropf" }, Rows("fertigation", "schlag,name,einheit,menge,proha,wmenge,bem"));
		}

		[Fact]
		public void ErtragsregulierungSavesTheMeasureAndTheYields()
		{
			Launch("W").AddErtragsRegulierungAction();
			host.Settle();
			Tap("Schläge auswählen ...");
			Pick("Sonnenhang");
			host.Back();
			Tap("Mitarbeiter auswählen ...");
			Pick("Bert");
			host.Back();
			Tap("Verfahren auswählen ...");
			Pick("Ausdünnen");
			Tap("Ertrag vor [l/ha]", "9000");
			// Typed with a point, it is stored as 7000,5.
			Tap("Ertrag nach [l/ha]", "7000.5");
			Tap("Augen / m²", "8");
			Tap("Bemerkung", "halb");
			Finish();

			Assert.Equal(new[] { "NEU|Ertragsregulierung|103(1)|0,8|Bert|100|halb" }, Rows("buchung", BuchungColumns + ",bu_bem"));
			Assert.Equal(new[] { "103(1)|Ausdünnen|9000|7000,5|8" }, Rows("ertragsreg", "schlag,name,evor,enach,augen"));
		}

		[Fact]
		public void AnUnfinishedFormSaysWhatIsMissingAndSavesNothing()
		{
			Launch("W").AddFertigationAction();
			host.Settle();
			// Fertig with nothing entered, and again with only a field chosen, each raise one
			// alert, in that order.
			Finish();
			Tap("Schläge auswählen ...");
			Pick("Sonnenhang");
			host.Back();
			Finish();

			Assert.Equal(new[] { "Buchung unvollständig|Kein Schlag gewählt", "Buchung unvollständig|Kein Dünger gewählt!" }, alerts);
			// The form stays open and no booking row exists, draft or not.
			Assert.IsType<FertigationActionPage>(host.Top);
			Assert.Empty(Rows("buchung", "status"));
		}
	}
}
