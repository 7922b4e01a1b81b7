/*
 * Writes one tenant's master data into an open SQLite connection that already has the app's
 * schema. It is used both for the tenant files the tests launch with and for the files placed in
 * the Suite's folder. Every table gets fixed rows; only betriebe takes the caller's art and name.
 */
namespace ELSA.Tests
{
	/// <summary>
	/// A tenant's master data: fields of each kind, crops, varieties, staff, machines, methods,
	/// fertilisers, products, pests, animals, uses, qualities and regulation measures.
	/// </summary>
	public static class TenantData
	{
		/// <param name="art">betriebe.art: A, O or W (Agrar, Oeko, Wein).</param>
		public static void Fill(SQLite.SQLiteConnection db, string art, string name = "Musterhof")
		{
			// Runs the statement once for each row array, binding its values to the ? placeholders
			// in order.
			void Rows(string sql, params object[][] rows)
			{
				foreach (var row in rows)
					db.Execute(sql, row);
			}
			// One company row with mandid fixed at "1001" and typ "B", whichever file is being
			// filled.
			Rows("insert into betriebe (mandid, art, name, typ) values (?, ?, ?, ?)", new object[] { "1001", art, name, "B" });
			// Three fields at rang 1, one per kind, so a field list groups them as Ackerland,
			// Grünland and Weinland; OverviewTests adds field 101 at rang 2.
			Rows("insert into schlag (ident, rang, name, groesse, kultur, sorte, art, status) values (?, ?, ?, ?, ?, ?, ?, ?)",
				new object[] { "101", 1, "Am Bach", "2,5", "Weizen", "Asano", "Ackerland", "A" },
				new object[] { "102", 1, "Hohe Wiese", "1,2", "Grünland", "", "Grünland", "U" },
				new object[] { "103", 1, "Sonnenhang", "0,8", "Riesling", "Riesling", "Weinland", "K" });
			// Crops with their short codes and kind; only Weizen has erueck "J".
			Rows("insert into kultur (kultur, kuerzel, art, erueck) values (?, ?, ?, ?)",
				new object[] { "Weizen", "WW", "Ackerland", "J" }, new object[] { "Raps", "RA", "Ackerland", "N" }, new object[] { "Riesling", "RI", "Weinland", "N" });
			// Each variety names its crop; Asano, the variety of field 101, belongs to Weizen.
			Rows("insert into sorte (name, kultur) values (?, ?)", new object[] { "Asano", "Weizen" }, new object[] { "Lorenzo", "Raps" }, new object[] { "Riesling", "Riesling" });
			Rows("insert into unterlage (name) values (?)", new object[] { "SO4" });
			Rows("insert into mitarbeiter (name) values (?)", new object[] { "Anna" }, new object[] { "Bert" });
			Rows("insert into maschine (name) values (?)", new object[] { "Schlepper" }, new object[] { "Egge" });
			Rows("insert into verfahren (name, maschinen) values (?, ?)", new object[] { "Pflügen", "Schlepper" }, new object[] { "Walzen", "Egge" });
			Rows("insert into duenger (name, einheit) values (?, ?)", new object[] { "Kalkammonsalpeter", "dt" });
			Rows("insert into psm (name, einheit) values (?, ?)", new object[] { "Fungizid X", "l" });
			Rows("insert into schaderreger (name, einheit) values (?, ?)", new object[] { "Mehltau", "" });
			// Animals are stored by ta with their category in kat.
			Rows("insert into tiere (ta, kat) values (?, ?)", new object[] { "Milchkuh", "Rind" }, new object[] { "Schaf", "Schaf" });
			Rows("insert into nutzungsform (name) values (?)", new object[] { "Weide" }, new object[] { "Silage" });
			Rows("insert into qualitaet (name, kuerzel) values (?, ?)", new object[] { "Qualitätswein", "QW" });
			Rows("insert into regulierung (name) values (?)", new object[] { "Ausdünnen" });
		}
	}
}
