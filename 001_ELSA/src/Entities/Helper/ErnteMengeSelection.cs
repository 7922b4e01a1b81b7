/*
 * Holds the Menge, Einheit and PerHa strings for a form, with defaults and Einheit choices that
 * depend on the running App's Mode. Both constructors fill EinheitOptions first, then assign the
 * three values, using the arguments when given and mode-based defaults otherwise.
 */
using System.Collections;
using Xamarin.Forms;

namespace ELSA.Entities.Helper
{
    public class ErnteMengeSelection
    {

		/// <summary>
		/// Each key maps to itself. Only Wein mode fills the table, with "l" and "kg", and every
		/// other mode gets an empty table.
		/// </summary>
		public Hashtable EinheitOptions;


		public ErnteMengeSelection(string menge, string einheit, string perHa)
        {

            InitOptions();
            // Einheit falls back to "dt" in every mode, including Wein, where "dt" is not among
            // the options.
            Einheit = einheit ?? "dt";
            Menge = menge ?? "0";

            App.AppMode mode = (Xamarin.Forms.Application.Current as App).Mode;
            // PerHa defaults to "J" for Agrar and Oeko and to "N" for Wein. In any other mode, a
            // null perHa leaves PerHa null.
            if (mode == App.AppMode.Agrar || mode == App.AppMode.Oeko)
            {
                PerHa = perHa ?? "J";
            }
            else if (mode == App.AppMode.Wein)
            {
                PerHa = perHa ?? "N";
            }

        }

		/// <summary>
		/// Einheit is "dt" as in the other constructor, except in Wein mode, where it stays null
		/// until the user picks one.
		/// </summary>
		public ErnteMengeSelection()
        {

            InitOptions();
			Menge = "0";

			App.AppMode mode = (Xamarin.Forms.Application.Current as App).Mode;

            // Any mode other than Wein, including unlisted ones, gets "J" here.
            PerHa = mode == App.AppMode.Wein ? "N" : "J";
            if (mode != App.AppMode.Wein) Einheit = "dt";
        }

        private void InitOptions()
        {
			App.AppMode mode = (Xamarin.Forms.Application.Current as App).Mode;

			EinheitOptions = new Hashtable();


			if (mode == App.AppMode.Wein)
            {
                EinheitOptions.Add("l", "l");
                EinheitOptions.Add("kg", "kg");
            }
        }

        public string Einheit { get; set; }
        public string Menge { get; set; }
		public string PerHa { get; set; }
    }
}
