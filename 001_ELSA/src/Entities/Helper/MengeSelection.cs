/*
 * Holds the Menge, Einheit and PerHa strings for a form, as ErnteMengeSelection does, but with a
 * different Einheit option list and "dt" as the default Einheit in every mode. InitOptions reads
 * the App's Mode separately from the constructors.
 */
using System.Collections;
using Xamarin.Forms;

namespace ELSA.Entities.Helper
{
    public class MengeSelection
    {
		/// <summary>
		/// Agrar and Oeko offer dt, Stk, Unit and kg, Wein offers dt and Stk, and any other mode
		/// leaves the table empty. Each key maps to itself.
		/// </summary>
		public Hashtable EinheitOptions;

        public MengeSelection(string menge, string einheit, string perHa)
        {
            App.AppMode mode = (Xamarin.Forms.Application.Current as App).Mode;

			InitOptions();
			// A null perHa becomes "J" for Agrar and Oeko and "N" for Wein, and stays null in
			// other modes. The parameterless constructor instead gives "J" to every mode other
			// than Wein.
			if (mode == App.AppMode.Agrar || mode == App.AppMode.Oeko)
            {
				PerHa = perHa ?? "J";
            }
            else if (mode == App.AppMode.Wein)
            {
                PerHa = perHa ?? "N";
            }

            // Null arguments fall back to "dt" and "0" regardless of mode.
            Einheit = einheit ?? "dt";
			Menge = menge ?? "0";

        }

		public MengeSelection()
        {
			InitOptions();
			App.AppMode mode = (Xamarin.Forms.Application.Current as App).Mode;

            PerHa = mode == App.AppMode.Wein ? "N" : "J";
            
            Menge = "0";
            Einheit = "dt";
        }

        private void InitOptions()
        {
            App.AppMode mode = (Xamarin.Forms.Application.Current as App).Mode;

			EinheitOptions = new Hashtable();

            if (mode == App.AppMode.Agrar || mode == App.AppMode.Oeko)
            {
				EinheitOptions.Add("dt", "dt");
				EinheitOptions.Add("Stk", "Stk");
				EinheitOptions.Add("Unit", "Unit");
				EinheitOptions.Add("kg", "kg");
			}
            if (mode == App.AppMode.Wein)
            {
				EinheitOptions.Add("dt", "dt");
				EinheitOptions.Add("Stk", "Stk");
			}
        }

        public string Einheit { get; set; }
        public string Menge { get; set; }
        public string PerHa { get; set; }
    }
}
