/*
 * Tests ELSADatabaseService directly on the database of a launched app with no tenant data filled.
 * It covers saving, deleting a booking with the action rows of its Tätigkeit, the rank of a new
 * field, change tracking and loading an action with its booking. Booking saves a minimal
 * ActionBuchung so its ID can key action rows, and Count reads a table straight from the
 * connection.
 */
using System;
using System.Linq;
using ELSA.Data;
using ELSA.Entities;
using Xunit;

namespace ELSA.Tests
{
	public class DatabaseTests : IDisposable
	{
		// The action entities read the app's mode when they are made, so the app runs.
		readonly AppHost host = new AppHost();
		readonly ELSADatabaseService db;

		public DatabaseTests()
		{
			host.Launch();
			db = host.App.Database;
		}

		public void Dispose()
		{
			host.Dispose();
		}

		ActionBuchung Booking(string taetigkeit, string status = "NEU")
		{
			// Datum is fixed so every booking has a date; the status defaults to NEU, the state
			// HasChanges counts.
			var buchung = new ActionBuchung { Taetigkeit = taetigkeit, Status = status, Datum = "02.03.2026" };
			db.SaveItem(buchung);
			return buchung;
		}

		int Count<T>() where T : class => db.GetConnection().Table<T>().Count();

		[Fact]
		public void SaveItemInsertsANewItemAndUpdatesAStoredOne()
		{
			var schlag = new ResourceSchlag { Ident = "12", Rang = 1, Name = "Am Bach" };
			db.SaveItem(schlag);
			// The insert assigns the ID, so a second SaveItem of the same object updates that row
			// instead of adding one.
			Assert.NotEqual(0, schlag.ID);

			schlag.Name = "Am Teich";
			db.SaveItem(schlag);

			Assert.Equal("Am Teich", db.GetItems<ResourceSchlag>().Single().Name);
		}

		[Fact]
		public void DeleteBuchungRemovesTheActionRowKeyedByTheBooking()
		{
			var other = Booking("Beregnung");
			db.SaveItem(new ActionBeregnung { BuchungId = other.ID, Menge = "10" });
			// This booking is named Bewässerung and the first one Beregnung. Each owns an
			// ActionBeregnung row, and only the deleted booking's row, the one with Menge 20, is
			// removed.
			var buchung = Booking("Bewässerung");
			db.SaveItem(new ActionBeregnung { BuchungId = buchung.ID, Menge = "20" });

			db.DeleteBuchung(buchung);

			Assert.Equal(other.ID, db.GetItems<ActionBuchung>().Single().ID);
			Assert.Equal("10", db.GetItems<ActionBeregnung>().Single().Menge);
		}

		[Fact]
		public void DeleteBuchungRemovesEveryFertiliserRowOfTheBooking()
		{
			var buchung = Booking("Düngen");
			db.SaveItem(new ActionDuengen { Buchung = buchung, BuchungId = buchung.ID, Name = "Kalk" });
			db.SaveItem(new ActionDuengen { Buchung = buchung, BuchungId = buchung.ID, Name = "Gülle" });

			db.DeleteBuchung(buchung);

			Assert.Equal(0, Count<ActionDuengen>());
			Assert.Equal(0, Count<ActionBuchung>());
		}

		[Fact]
		public void DeleteBuchungRemovesOnlyTheFirstImprovementRow()
		{
			var buchung = Booking("GL Verbesserung");
			db.SaveItem(new ActionGLV { BuchungId = buchung.ID, Verbesserung = "Walzen" });
			db.SaveItem(new ActionGLV { BuchungId = buchung.ID, Verbesserung = "Striegeln" });

			// Both rows share the booking. Walzen, saved first, is removed and Striegeln remains.
			db.DeleteBuchung(buchung);

			Assert.Equal("Striegeln", db.GetItems<ActionGLV>().Single().Verbesserung);
			Assert.Equal(0, Count<ActionBuchung>());
		}

		[Fact]
		public void DeleteBuchungRemovesTheMachinesWithTheirDetails()
		{
			var other = Booking("Maschinen");
			var kept = new ActionMaschinen { BuchungId = other.ID, Maschine = "Pflug" };
			db.SaveItem(kept);
			db.SaveItem(new ActionMaschinenDetail { BuchungId = other.ID, MaschineId = kept.ID, Mitarbeiter = "Anna" });
			var buchung = Booking("Maschinen");
			var maschine = new ActionMaschinen { BuchungId = buchung.ID, Maschine = "Egge" };
			db.SaveItem(maschine);
			db.SaveItem(new ActionMaschinenDetail { BuchungId = buchung.ID, MaschineId = maschine.ID, Mitarbeiter = "Bert" });
			db.SaveItem(new ActionMaschinenDetail { BuchungId = buchung.ID, MaschineId = maschine.ID, Mitarbeiter = "Carl" });

			// Both of this booking's detail rows are removed with its machine; the other booking's
			// machine and its Anna detail stay.
			db.DeleteBuchung(buchung);

			Assert.Equal("Pflug", db.GetItems<ActionMaschinen>().Single().Maschine);
			Assert.Equal("Anna", db.GetItems<ActionMaschinenDetail>().Single().Mitarbeiter);
			Assert.Equal(other.ID, db.GetItems<ActionBuchung>().Single().ID);
		}

		[Fact]
		public void DeleteBuchungOfAnUnknownTaetigkeitRemovesNothing()
		{
			var buchung = Booking("Mähen");

			// For a Tätigkeit such as Mähen the call leaves even the booking row in place.
			db.DeleteBuchung(buchung);

			Assert.Equal(1, Count<ActionBuchung>());
		}

		[Fact]
		public void NewRangIsOneMoreThanTheHighestOfTheSameIdent()
		{
			var schlag = new ResourceSchlag { Ident = "7", Rang = 1 };
			// With no row for Ident 7 stored yet, the new rank is 1.
			Assert.Equal(1, db.GetNewRangForSchlag(schlag));

			db.SaveItem(schlag);
			db.SaveItem(new ResourceSchlag { Ident = "7", Rang = 3 });
			db.SaveItem(new ResourceSchlag { Ident = "8", Rang = 9 });

			// Ranks 1 and 3 are stored for Ident 7, so the answer is 3 + 1 = 4; Rang 9 of Ident 8
			// is ignored.
			Assert.Equal(4, db.GetNewRangForSchlag(schlag));
		}

		[Fact]
		public void NewBookingsAreChangesUntilTransmitted()
		{
			Booking("Beregnung", "TMP");
			// A TMP draft does not count as a change.
			Assert.False(db.HasChanges());

			Booking("Beregnung");
			Assert.True(db.HasChanges());

			// NEU rows become UPL, and the TMP draft keeps its status.
			db.SetChangesToTransmitted();

			Assert.False(db.HasChanges());
			Assert.Equal(new[] { "TMP", "UPL" }, db.GetItems<ActionBuchung>().Select(b => b.Status).OrderBy(s => s));
		}

		[Fact]
		public void GetItemLoadsTheActionWithItsBooking()
		{
			var buchung = Booking("Düngen");
			var duengen = new ActionDuengen { Buchung = buchung, BuchungId = buchung.ID, Name = "Kalk" };
			db.SaveItem(duengen);

			// The loaded action comes back with its Buchung set, not only its BuchungId.
			var loaded = db.GetItem<ActionDuengen>(duengen.ID);

			Assert.Equal("Kalk", loaded.Name);
			Assert.Equal("Düngen", loaded.Buchung.Taetigkeit);
		}
	}
}
