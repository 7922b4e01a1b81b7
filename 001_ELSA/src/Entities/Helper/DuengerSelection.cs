/*
 * Holds the form state for choosing a fertilizer and its amounts, either blank or prefilled from
 * an existing ActionDuengenBase. Both constructors run Init first, so the defaults depend on the
 * app mode. The copying constructor then overwrites those defaults.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace ELSA.Entities.Helper
{
	public class DuengerSelection
	{
		public DuengerSelection()
		{
			Init ();
		}

		public DuengerSelection ( ActionDuengenBase existingAction )
		{
			Init ();

			// A fresh ResourceDuenger that carries only the action's name and unit.
			Duenger = new ResourceDuenger ();
			Bemerkung = existingAction.Bemerkung;

			Duenger.Einheit = existingAction.Einheit;
			Duenger.Name = existingAction.Name;
			Menge = existingAction.Menge;
			Wassermenge = existingAction.WMenge;
			PerHa = existingAction.PROHA;

			// Status is copied only when the action really is an ActionDuengen. Otherwise the
			// failed cast is swallowed and Status stays "".
			try {
				Status = ((ActionDuengen)existingAction).Duengerstatus;
			}  catch ( Exception ) { 

			}
		}

		void Init ( )
		{
			var mode = ((App)Application.Current).Mode;

			// In Wein mode PerHa defaults to "N"; in every other mode it defaults to "J".
			PerHa = mode == App.AppMode.Wein ? "N" : "J";
			Menge = "";
			Bemerkung = "";
			Duenger = null;
			Status = "";
			Wassermenge = "";
			InitOptions ();
		}

		public String PerHa {
			get;
			set;
		}


		public String Menge {
			get;
			set;
		}

		public String Bemerkung {
			get;
			set;
		}

		public String Status {
			get;
			set; 
		}

		public String Wassermenge {
			get;
			set;
		}

		public ResourceDuenger Duenger {
			get;
			set;
		}

		/// <summary>
		/// Maps the status codes "O" and "K" to display labels. Each Init builds a new table.
		/// </summary>
		public Hashtable StatusOptions;

		void InitOptions ( )
		{
			StatusOptions = new Hashtable ();
			StatusOptions.Add ("O", "Ökologisch");
			StatusOptions.Add ("K", "Konventionell");

		}

	}
}
