/*
 * Holds the form state for a plant-protection entry, either blank or prefilled from an ActionPSM.
 * Init sets mode-dependent defaults before any values are copied.
 */
using System;
using Xamarin.Forms;

namespace ELSA.Entities.Helper
{
	public class PSMSelection
	{	
		public PSMSelection()
		{
			Init ();
		}

		public PSMSelection ( ActionPSM existingAction )
		{
			Init ();

			Menge = existingAction.Menge;
			Bemerkung = existingAction.Bemerkung;
			// PSM and Schaedling become new objects that carry only the name, unit and pest name
			// taken from the action.
			PSM = new ResourcePSM ();
			PSM.Name = existingAction.Name;
			PSM.Einheit = existingAction.Einheit;
			Schaedling = new ResourceSchaderreger ();
			Schaedling.Name = existingAction.Schaderreger;
			// H2O is filled from the action's AMenge.
			H2O = existingAction.AMenge;
			PerHa = existingAction.PROHA;
		}

		void Init ( )
		{
			var mode = ((App)Application.Current).Mode;

			// In Wein mode PerHa defaults to "N", otherwise to "J". Menge starts at "0" while the
			// text fields start empty.
			PerHa = mode == App.AppMode.Wein ? "N" : "J";
			Menge = "0";
			Bemerkung = "";
			PSM = null;
			Schaedling = null;
			H2O = "";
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

		public String H2O {
			get;
			set;
		}

		public ResourcePSM PSM {
			get;
			set;
		}

		public ResourceSchaderreger Schaedling {
			get;
			set;
		}
	}
}
