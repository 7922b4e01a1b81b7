/*
 * Drives the booking forms end to end through AppHost. Each test fills a tenant, launches the app
 * and opens a tile, then taps list rows, time pickers and toolbar items, and finally reads back
 * the rows the app stored. Open, Tap and Time find their targets through host.Top or host.Model
 * and end with host.Settle before the next lookup. Dialogs are answered by MessagingCenter
 * handlers that share the reply field with Tap, so an answer must be set by the tap that opens its
 * dialog. Saved and Booking read the results from the app's database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELSA.Entities;
using ELSA.Entities.Properties;
using ELSA.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace ELSA.Tests
{
	/// <summary>
	/// Sowing, irrigation, fertilising, crop protection and machine bookings and their drafts, from
	/// the tile to the saved rows, with taps on the pages' own lists and toolbars.
	/// </summary>
	public class BookingTestsA : IDisposable
	{
		readonly AppHost host = new AppHost();
		/// <summary>
		/// Every alert as "Title: Message", in the order shown; the theory test compares its last
		/// entry.
		/// </summary>
		readonly List<string> alerts = new List<string>();
		// The text a prompt or an action sheet is answered with; alerts are always confirmed.
		string reply;

		/// <summary>
		/// Alerts are also recorded in alerts. A prompt or action sheet opened by a tap given no
		/// answer gets null, because Tap resets reply on every call.
		/// </summary>
		public BookingTestsA()
		{
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => { alerts.Add(a.Title + ": " + a.Message); a.SetResult(true); });
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => a.SetResult(reply));
			MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, a) => a.SetResult(reply));
		}

		/// <summary>
		/// MessagingCenter is static, so the three subscriptions are removed before the host is
		/// disposed; otherwise this instance would go on answering the dialogs of later tests.
		/// </summary>
		public void Dispose()
		{
			MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
			MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
			MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
			host.Dispose();
		}

		/// <summary>
		/// Fills the tenant named demo with the data set for the given mode letter before the app
		/// is launched; these tests use A and W.
		/// </summary>
		void Launch(string art)
		{
			host.Tenant("demo", db => TenantData.Fill(db, art));
			host.Launch();
		}

		/// <summary>
		/// Calls one main-menu tile action, such as m =&gt; m.AddAussaat(), then settles before the
		/// test looks at the page on top.
		/// </summary>
		void Open(Action<MainMenuPageModel> tile)
		{
			tile(host.Model<MainMenuPageModel>());
			host.Settle();
		}

		/// <summary>
		/// Takes two steps: it opens the Feldbearbeitung tile, then calls the given action on that
		/// page's model, settling after each.
		/// </summary>
		void OpenFeldbearbeitung(Action<FeldbearbeitungPageModel> tile)
		{
			Open(m => m.OpenFeldbearbeitung());
			tile(host.Model<FeldbearbeitungPageModel>());
			host.Settle();
		}

		/// <summary>
		/// Flattens a list's ItemsSource to its rows. Property and IEntity items are yielded, and
		/// any other item is taken as a group and walked recursively, so a grouped list yields its
		/// rows in group order. An item that is neither a row nor enumerable makes the cast throw.
		/// </summary>
		static IEnumerable<object> Rows(IEnumerable source)
		{
			foreach (var row in source)
				if (row is Property || row is IEntity)
					yield return row;
				else
					foreach (var inner in Rows((IEnumerable)row))
						yield return inner;
		}

		/// <summary>Taps the first row of the list on top that shows <paramref name="text"/>, answering a prompt or action sheet with <paramref name="answer"/>.</summary>
		void Tap(string text, string answer = null)
		{
			reply = answer;
			// Uses the first ListView on the top page that has items bound; First throws when none
			// has.
			var list = AppHost.All<ListView>(host.Top).First(l => l.ItemsSource != null);
			// A Property matches on its Name or its shown Value, so a placeholder like "Schläge
			// auswählen ..." or a value like "Bert" can be tapped. Any other row must be an
			// ISelectableEntity and matches on Name. First takes the earliest match, which the
			// delete steps below rely on.
			list.SelectedItem = Rows(list.ItemsSource).First(r => r is Property p ? p.Name == text || p.Value == text : ((ISelectableEntity)r).Name == text);
			host.Settle();
		}

		void Time(string row, string time)
		{
			Tap(row);
			// Single throws unless the tapped row put exactly one TimePicker on the top page;
			// TimeSpan.Parse reads "08:00" as eight hours.
			AppHost.All<TimePicker>(host.Top).Single().Time = TimeSpan.Parse(time);
			host.Settle();
		}

		/// <summary>
		/// Reads every stored row of T from the running app's database, drafts included.
		/// </summary>
		List<T> Saved<T>() where T : class => host.App.Database.GetItems<T>().ToList();

		/// <summary>
		/// Single also asserts that exactly one booking has this Tätigkeit and status. In these
		/// tests NEU is the finished state and TMP the draft.
		/// </summary>
		ActionBuchung Booking(string taetigkeit, string status = "NEU") => Saved<ActionBuchung>().Single(b => b.Taetigkeit == taetigkeit && b.Status == status);

		/// <summary>
		/// Gives the value of the first property with that name across all groups of the
		/// FormPageModel on top; First throws if the form has no such row.
		/// </summary>
		string Shown(string name) => host.Model<FormPageModel>().PropertyGroups.SelectMany(g => g).First(p => p.Name == name).Value;

		[Fact]
		public void AussaatOnANewCropStoresTheFieldUnderANewRang()
		{
			Launch("A");
			Open(m => m.AddAussaat());
			// A draft on a new crop, with a switch on, resumed and discarded.
			Tap("Schläge auswählen ...");
			Tap("Am Bach");
			host.Back();
			Tap("Neue Kultur anlegen ...");
			host.Switch("Mehrschnittiges Feldfutter").BoolValue = true;
			host.Back();
			Open(m => m.AddAussaat());
			// Reopening the tile resumed the draft, so the field shows as 101(2): field 101 under
			// the new rank for the new crop.
			Assert.Equal("101(2)", Shown("Schläge"));
			host.Toolbar("Verwerfen");
			// Discarding drops the draft's new-rank field row, which leaves only the original row
			// of 101.
			Assert.Single(Saved<ResourceSchlag>(), s => s.Ident == "101");

			// After Verwerfen the Schläge row shows its placeholder again, so the same form is
			// filled anew, this time with a crop.
			Tap("Schläge auswählen ...");
			Tap("Am Bach");
			host.Back();
			Tap("Neue Kultur anlegen ...");
			Tap("Kultur");
			Tap("Raps");
			Tap("Sorte");
			Tap("Lorenzo");
			// The answers for Verfahren, Körner/m², Menge and Einheit reach their dialogs through
			// reply.
			Tap("Verfahren", "Drillsaat");
			Tap("Körner/m²", "350");
			Tap("Zukaufsaatgut");
			Tap("Menge", "120");
			Tap("Einheit", "kg");
			host.Toolbar("Speichern");
			Tap("Mitarbeiter auswählen ...");
			Tap("Anna");
			host.Toolbar("Fertig");

			var buchung = Booking("Aussaat");
			Assert.Equal(("101(2)", "Anna"), (buchung.Schlag, buchung.Name));
			var aussaat = Saved<ActionAussaat>().Single();
			// Feldfutter is N, so the switch turned on in the discarded draft did not carry over.
			// PROHA is J although it was never set here.
			Assert.Equal((buchung.ID, "Raps", "Drillsaat", "350", "120", "kg", "J", "N"), (aussaat.ID, aussaat.Kultur, aussaat.Verfahren, aussaat.Koerner, aussaat.Zukauf, aussaat.Einheit, aussaat.PROHA, aussaat.Feldfutter));
			// The new crop is stored as a second ResourceSchlag row for Ident 101, with Rang 2,
			// beside the unchanged Rang 1 row; the tuples sort by Rang first.
			Assert.Equal(new[] { (1, "Weizen", "Asano"), (2, "Raps", "Lorenzo") }, Saved<ResourceSchlag>().Where(s => s.Ident == "101").Select(s => (s.Rang, s.Kultur, s.Sorte)).OrderBy(r => r));
		}

		[Fact]
		public void PflanzungStoresRootstockKindAndPlants()
		{
			// In the W tenant the same AddAussaat tile books a planting on field 103. Its Kultur
			// and Sorte are both expected as Riesling without being picked.
			Launch("W");
			Open(m => m.AddAussaat());
			Tap("Schläge auswählen ...");
			Tap("Sonnenhang");
			host.Back();
			Tap("Unterlage");
			Tap("SO4");
			Tap("Art der Pflanzung", "Neuanlage");
			Tap("Pflanzgut");
			Tap("Menge", "500");
			Tap("Einheit", "Stk");
			host.Toolbar("Speichern");
			host.Toolbar("Fertig");

			var aussaat = Saved<ActionAussaat>().Single();
			Assert.Equal((Booking("Aussaat").ID, "103(1)", "Riesling", "Riesling", "SO4", "N", "500", "Stk"),
				(aussaat.ID, aussaat.Schlag, aussaat.Kultur, aussaat.Sorte, aussaat.Unterlage, aussaat.Verfahren, aussaat.Zukauf, aussaat.Einheit));
		}

		[Fact]
		public void BewaesserungStoresWaterKindAndPartOfTheField()
		{
			Launch("W");
			OpenFeldbearbeitung(m => m.AddBeregnung());
			Tap("Schläge auswählen ...");
			Tap("Sonnenhang");
			host.Back();
			// Teilfläche 50 is stored as Flaeche, and the field's own size, 0,8, as Groesse.
			Tap("Teilfläche", "50");
			// A time picker left without a choice writes nothing; a begin after the end raises the end.
			Tap("Ende");
			Assert.Null(Shown("Ende"));
			Time("Beginn", "08:00");
			Time("Ende", "10:30");
			Time("Beginn", "11:00");
			Assert.Equal("11:00", Shown("Ende"));
			// Both times are set again so the booking runs from 08:00 to 10:30, which the
			// assertion expects as a Dauer of 2,5 hours.
			Time("Beginn", "08:00");
			Time("Ende", "10:30");
			// Zero is kept as a shown value rather than treated as empty; it is then replaced by
			// 12.
			Tap("Wassermenge (mm)", "0");
			Assert.Equal("0", Shown("Wassermenge (mm)"));
			Tap("Wassermenge (mm)", "12");
			Tap("Bewässerungsart", "Tropfbewässerung");
			host.Toolbar("Fertig");

			var buchung = Booking("Beregnung");
			// Numbers are stored as text with a decimal comma, as in 2,5.
			Assert.Equal(("103(1)", "0,8", "50", "08:00", "2,5"), (buchung.Schlag, buchung.Groesse, buchung.Flaeche, buchung.Beginn, buchung.Dauer));
			var beregnung = Saved<ActionBeregnung>().Single();
			Assert.Equal((buchung.ID, "12", "Tropfbewässerung"), (beregnung.ID, beregnung.Menge, beregnung.Beregnungsart));
		}

		[Fact]
		public void DuengenStoresOneRowPerFertiliserLeft()
		{
			Launch("A");
			OpenFeldbearbeitung(m => m.AddDuengenAction());
			Tap("Schläge auswählen ...");
			Tap("Am Bach");
			// Two fields are picked. The booking joins them as 101(1);102(1) and adds their sizes:
			// 2,5 + 1,2 = 3,7.
			Tap("Hohe Wiese");
			host.Back();
			Tap("BBCH", "31");
			// The same fertiliser is added twice, with amounts 3 and 5.
			foreach (var menge in new[] { "3", "5" })
			{
				Tap("Dünger hinzufügen ...");
				Tap("Dünger");
				Tap("Kalkammonsalpeter");
				Tap("Menge", menge);
				host.Toolbar("Speichern");
			}
			// Tap matches the first row named Dünger, the entry with amount 3, so Löschen leaves
			// only the entry with 5 to be saved.
			Tap("Dünger");
			host.Toolbar("Löschen");
			host.Toolbar("Fertig");

			var buchung = Booking("Düngen");
			Assert.Equal(("101(1);102(1)", "3,7", "31"), (buchung.Schlag, buchung.Groesse, buchung.BBCH));
			var duengen = Saved<ActionDuengen>().Single();
			// Einheit dt was never entered in this form. The fertiliser row repeats the booking's
			// field list.
			Assert.Equal((buchung.ID, "Kalkammonsalpeter", "dt", "5", "101(1);102(1)"), (duengen.BuchungId, duengen.Name, duengen.Einheit, duengen.Menge, duengen.Schlag));
		}

		[Fact]
		public void PsmStoresTheProductWithItsPests()
		{
			Launch("A");
			OpenFeldbearbeitung(m => m.AddPSMAction());
			Tap("Schläge auswählen ...");
			Tap("Am Bach");
			host.Back();
			Tap("PSM hinzufügen ...");
			Tap("PSM");
			Tap("Fungizid X");
			Tap("Menge", "1,2");
			// Schaderreger opens a pest list; Back returns to the product form after Mehltau is
			// chosen.
			Tap("Schaderreger");
			Tap("Mehltau");
			host.Back();
			Tap("H₂O / ha", "300");
			host.Toolbar("Speichern");
			host.Toolbar("Fertig");

			var psm = Saved<ActionPSM>().Single();
			Assert.Equal((Booking("PSM ausbringen").ID, "Fungizid X", "l", "1,2", "J", "Mehltau", "300"),
				(psm.ID, psm.Name, psm.Einheit, psm.Menge, psm.PROHA, psm.Schaderreger, psm.AMenge));
		}

		[Fact]
		public void MaschinenStoresWorkersAndMachinesAsDetails()
		{
			Launch("A");
			Open(m => m.AddMaschinenAction());
			Tap("Schläge auswählen ...");
			Tap("Am Bach");
			host.Back();
			Tap("Durchführende(n) hinzufügen ...");
			// This first worker entry runs from 08:00 to 11:00, which is stored as Dauer 3.
			Time("Beginn", "08:00");
			Time("Ende", "11:00");
			Tap("Mitarbeiter");
			Tap("Anna");
			host.Toolbar("Speichern");
			Tap("Verfahren auswählen ...");
			// Choosing the Walzen procedure fills the Maschine row with Egge without a tap on that
			// row.
			Tap("Walzen");
			Assert.Equal("Egge", Shown("Maschine"));
			Tap("Maschine hinzufügen ...");
			// The machine entry runs from 08:00 to 10:00, which is stored as Dauer 2, with Bert as
			// its operator.
			Time("Beginn", "08:00");
			Time("Ende", "10:00");
			Tap("Maschine");
			Tap("Schlepper");
			Tap("Mitarbeiter");
			Tap("Bert");
			host.Toolbar("Speichern");
			// Adds two more workers without times; Bert is removed again below.
			foreach (var name in new[] { "Bert", "Anna" })
			{
				Tap("Durchführende(n) hinzufügen ...");
				Tap("Mitarbeiter");
				Tap(name);
				host.Toolbar("Speichern");
			}
			// Removing the worker after the machine entry names the worker before it.
			Tap("Bert");
			host.Toolbar("Löschen");
			host.Toolbar("Fertig");

			var buchung = Booking("Maschinen");
			Assert.Equal("Anna", buchung.Name);
			var maschinen = Saved<ActionMaschinen>().Single();
			Assert.Equal((buchung.ID, "Walzen", "Egge", "Schlepper", "101(1)"), (maschinen.BuchungId, maschinen.Verfahren, maschinen.Maschine, maschinen.Name, maschinen.Schlag));
			var details = Saved<ActionMaschinenDetail>();
			// Details are stored in entry order: the first worker with no machine, then the
			// machine entry. The third is the later Anna, checked below by count and name.
			Assert.Equal(new[] { (buchung.ID, maschinen.ID, (string)null, "Anna", "08:00", "3"), (buchung.ID, maschinen.ID, "Schlepper", "Bert", "08:00", "2") },
				details.Take(2).Select(d => (d.BuchungId, d.MaschineId, d.Maschine, d.Mitarbeiter, d.Beginn, d.Dauer)));
			Assert.Equal((3, "Anna"), (details.Count, details.Last().Mitarbeiter));
		}

		[Theory]
		[InlineData("Aussaat", null, "Kein Schlag gewählt")]
		[InlineData("Aussaat", "Neue Kultur anlegen ...", "Wert \"Kultur\" fehlt.")]
		[InlineData("Düngen", "", "Kein Dünger gewählt!")]
		[InlineData("PSM ausbringen", "", "Kein PSM gewählt!")]
		public void FertigWithoutARequiredValueShowsTheFormsMessageAndSavesNothing(string taetigkeit, string afterFields, string message)
		{
			Launch("A");
			if (taetigkeit == "Aussaat")
				Open(m => m.AddAussaat());
			else
				OpenFeldbearbeitung(m => { if (taetigkeit == "Düngen") m.AddDuengenAction(); else m.AddPSMAction(); });
			// A null value skips the fields, which gives the missing-field message. An empty
			// string picks a field only. Any other text also taps that row, here the new-crop form
			// with Kultur left empty.
			if (afterFields != null)
			{
				Tap("Schläge auswählen ...");
				Tap("Am Bach");
				host.Back();
				if (afterFields != "")
					Tap(afterFields);
			}
			host.Toolbar("Fertig");

			// The handler records alerts as "Title: Message", so the form's message follows the
			// Buchung unvollständig title.
			Assert.Equal("Buchung unvollständig: " + message, alerts.Last());
			// Bookings of every status are checked, so not even a draft was kept.
			Assert.Empty(Saved<ActionBuchung>());
		}

		[Fact]
		public void LeavingAnUnfinishedFormKeepsADraftThatTheTileResumes()
		{
			Launch("A");
			OpenFeldbearbeitung(m => m.AddDuengenAction());
			Tap("Schläge auswählen ...");
			Tap("Am Bach");
			host.Back();
			Tap("Dünger hinzufügen ...");
			Tap("Dünger");
			Tap("Kalkammonsalpeter");
			host.Toolbar("Speichern");
			Time("Beginn", "08:00");
			Time("Ende", "09:30");
			// Back with values entered keeps the form as a draft booking with status TMP.
			host.Back();

			var draft = Booking("Düngen", "TMP");
			Assert.Equal(draft.ID, Saved<ActionDuengen>().Single().BuchungId);

			// Calling the same action again resumes the draft with its field, fertiliser and end
			// time.
			host.Model<FeldbearbeitungPageModel>().AddDuengenAction();
			host.Settle();
			Assert.Equal(("101(1)", "Kalkammonsalpeter", "09:30"), (Shown("Schläge"), Shown("Dünger"), Shown("Ende")));
			// Moving Beginn to 09:00 leaves half an hour before the 09:30 end, which is expected
			// as Dauer 0,5.
			Time("Beginn", "09:00");
			host.Toolbar("Fertig");

			// Finishing turns the draft into the NEU booking with the same ID instead of adding a
			// second booking, and the fertiliser row keeps its link.
			Assert.Equal((draft.ID, "0,5"), (Booking("Düngen").ID, Booking("Düngen").Dauer));
			Assert.Equal(draft.ID, Saved<ActionDuengen>().Single().BuchungId);
		}

		[Fact]
		public void DiscardingADraftDeletesItsRowsAndAnUntouchedFormIsNotKept()
		{
			Launch("A");
			Open(m => m.AddMaschinenAction());
			Tap("Schläge auswählen ...");
			Tap("Am Bach");
			host.Back();
			Tap("Maschine hinzufügen ...");
			Tap("Maschine");
			Tap("Egge");
			host.Toolbar("Speichern");
			// Back after one machine entry keeps a draft, and its detail row is already stored.
			host.Back();
			Assert.Single(Saved<ActionMaschinenDetail>());

			// Reopening resumes that draft. Verwerfen clears it but leaves the form open, with the
			// Schläge row back at its placeholder.
			Open(m => m.AddMaschinenAction());
			host.Toolbar("Verwerfen");

			Assert.Equal("Schläge auswählen ...", host.Model<FormPageModel>().PropertyGroups.Single(g => g.Title == "Schläge").Single().Value);
			// Leaving the untouched form stores nothing, so no booking, machine or detail row
			// remains.
			host.Back();
			Assert.Empty(Saved<ActionBuchung>());
			Assert.Empty(Saved<ActionMaschinen>());
			Assert.Empty(Saved<ActionMaschinenDetail>());
		}
	}
}
