/*
 * Translates label keys into wording specific to the Agrar, Oeko or Wein mode. Init fills a
 * Hashtable of Entry objects once. Register adds or updates one mode's text for a key. Value looks
 * up a key for a mode and falls back to the key itself.
 */
using System;
using System.Collections;

namespace ELSA.Entities.Helper
{

	public class StringManager
	{
		private Hashtable _map;

		public StringManager ()
		{
			Init ();
		}

		void Init()
		{
			// The null guard keeps repeated calls from rebuilding or duplicating the map.
			if (_map == null) {
				_map = new Hashtable ();

				Register ("Aussaat", "Pflanzung", App.AppMode.Wein);
				Register ("Beregnung", "Bewässerung", App.AppMode.Wein);
				Register ("PSM ausbringen", "PSM ausbringen", App.AppMode.Agrar);
				Register ("PSM ausbringen", "Präparat ausbringen", App.AppMode.Oeko);
				Register ("Maschinen", "Pflege", App.AppMode.Oeko);
				Register ("Maschinen", "Arbeiten", App.AppMode.Wein);
				Register ("Ernte", "Lese", App.AppMode.Wein);
				Register ("Ertragsregulierung", "Ertragsregulierung", App.AppMode.Wein);
				Register ("Grünlandnutzung", "Grünlandnutzung", App.AppMode.Agrar);
				Register ("Grünlandnutzung", "Grünlandnutzung", App.AppMode.Oeko);
				Register ("GL Verbesserung", "Grünlandverbesserung", App.AppMode.Agrar);
				Register ("GL Verbesserung", "Grünlandverbesserung", App.AppMode.Oeko);
				Register ("Saatgut", "Pflanzgut", App.AppMode.Wein);
				Register ("Saatgut auswählen", "Pflanzgut auswählen", App.AppMode.Wein);
			}
		}

		public void Register ( String key, String value, App.AppMode mode )
		{
			Entry en = null;

			// An existing key reuses its Entry, so texts already set for other modes are kept.
			// Registering the same key and mode again overwrites the earlier text.
			if (_map.ContainsKey (key)) {
				en = _map [key] as Entry;
			} else {
				en = new Entry ();
				en.Key = key;
				_map.Add (key, en);
			}

			switch (mode) {
				case App.AppMode.Agrar:
					en.AgrarValue = value;
					break;
				case App.AppMode.Oeko:
					en.OekoValue = value;
					break;
				case App.AppMode.Wein:
					en.WeinValue = value;
					break;
			}
		}

		/// <summary>
		/// Value("Ernte", Wein) gives "Lese". Value("Ernte", Agrar) gives "Ernte", because no Agrar
		/// text is registered for it. An unknown key is returned unchanged.
		/// </summary>
		public String Value ( String key, App.AppMode mode )
		{
			Entry e = null;

			if (_map.ContainsKey (key)) {
				e = _map [key] as Entry;

				// A mode outside these three cases falls through to returning the key.
				switch (mode) {
				case App.AppMode.Agrar:
					return e.AgrarValue == null ? key : e.AgrarValue;
				case App.AppMode.Oeko:
					return e.OekoValue == null ? key : e.OekoValue ;
				case App.AppMode.Wein:
					return e.WeinValue == null ? key : e.WeinValue;
				}
			}

			return key;
		}

		/// <summary>
		/// Holds one key's text for each mode. A mode that was never registered stays null.
		/// </summary>
		protected class Entry {

			public String Key {
				get;
				set;
			}

			public String AgrarValue {
				get;
				set;
			}

			public String OekoValue {
				get;
				set;
			}

			public String WeinValue {
				get;
				set;
			}
		}
	}
}
