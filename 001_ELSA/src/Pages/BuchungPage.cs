/*
 * Builds a read-only detail view of a booking in which every value is a disabled Entry, bound by
 * property name to the page's BindingContext and shown under a caption Label. All pairs are
 * stacked in a padded StackLayout wrapped in a ScrollView. The bindings only show data once the
 * caller sets BindingContext, and OnAppearing expects that context to be an ActionBuchung.
 */
using Xamarin.Forms;
using ELSA.Entities;

namespace ELSA.Pages
{
	public class BuchungPage : ContentPage
	{
		
		public BuchungPage ()
		{

			// The navigation bar is shown explicitly so the page keeps a way back to the page that
			// pushed it.
			NavigationPage.SetHasNavigationBar (this, true);

			Label label_taetigkeit = new Label { Text = "Taetigkeit" };
			Entry taetigkeit_text = new Entry ();
			// Disabling the Entry turns it into a display-only field, so the binding only ever
			// carries values from the context to the screen.
			taetigkeit_text.IsEnabled = false;
			taetigkeit_text.SetBinding(Entry.TextProperty, "Taetigkeit");

			Label label_datum = new Label { Text = "Datum"};
			Entry datum_text = new Entry ();
			datum_text.IsEnabled = false;
			datum_text.SetBinding (Entry.TextProperty, "Datum");

			Label label_schlag = new Label { Text = "Schlag" };
			Entry schlag_text = new Entry ();
			schlag_text.IsEnabled = false;
			schlag_text.SetBinding(Entry.TextProperty, "Schlag");

			Label label_groesse = new Label { Text = "Groesse" };
			Entry groesse_text = new Entry ();
			groesse_text.IsEnabled = false;
			groesse_text.SetBinding (Entry.TextProperty, "Groesse");

			Label label_anteil = new Label { Text = "Flaechenanteil" };
			Entry anteil_text = new Entry ();
			anteil_text.IsEnabled = false;
			// The string format only appends a suffix to the formatted value; for an integer 25
			// the field shows "25 %".
			anteil_text.SetBinding (Entry.TextProperty, "Flaeche", BindingMode.OneWay, stringFormat: "{0:d} %");

			Label label_mitarbeiter = new Label { Text = "Mitarbeiter"};
			Entry mitarbeiter_text = new Entry ();
			mitarbeiter_text.IsEnabled = false;
			mitarbeiter_text.SetBinding (Entry.TextProperty, "Name");

			Label label_status = new Label { Text = "Status"};
			Entry status_text = new Entry ();
			status_text.IsEnabled = false;
			status_text.SetBinding (Entry.TextProperty, "Status");

			Label label_beginn = new Label { Text = "Beginn"};
			Entry beginn_text = new Entry ();
			beginn_text.IsEnabled = false;
			beginn_text.SetBinding (Entry.TextProperty, "Beginn", BindingMode.OneWay, stringFormat: "{0:d} Uhr");

			Label label_dauer= new Label { Text = "Dauer"};
			Entry dauer_text = new Entry ();
			dauer_text.IsEnabled = false;
			dauer_text.SetBinding (Entry.TextProperty, "Dauer", BindingMode.OneWay, stringFormat: "{0:d} Stunden");

			Label label_bemerkung = new Label { Text = "Buchungsbemerkung"};
			Entry bemerkung_text = new Entry ();
			bemerkung_text.IsEnabled = false;
			bemerkung_text.SetBinding (Entry.TextProperty, "Buchungsbemerkung");

			Label label_tbemerkung = new Label { Text = "Taetigkeitsbemerkung"};
			Entry tbemerkung_text = new Entry ();
			tbemerkung_text.IsEnabled = false;
			tbemerkung_text.SetBinding (Entry.TextProperty, "TaetBemerkung");



			// Each caption is added directly before its Entry so it sits above it; status is
			// placed right after the date rather than in declaration order.
			var layout = new StackLayout { 
				VerticalOptions = LayoutOptions.StartAndExpand,
				Padding = new Thickness (20, 20, 20, 20)
			};
			layout.Children.Add (label_taetigkeit);
			layout.Children.Add (taetigkeit_text);
			layout.Children.Add (label_datum);
			layout.Children.Add (datum_text);
			layout.Children.Add (label_status);
			layout.Children.Add (status_text);
			layout.Children.Add (label_schlag);
			layout.Children.Add (schlag_text);
			layout.Children.Add (label_groesse);
			layout.Children.Add (groesse_text);
			layout.Children.Add (label_anteil);
			layout.Children.Add (anteil_text);
			layout.Children.Add (label_mitarbeiter);
			layout.Children.Add (mitarbeiter_text);
			layout.Children.Add (label_beginn);
			layout.Children.Add (beginn_text);
			layout.Children.Add (label_dauer);
			layout.Children.Add (dauer_text);
			layout.Children.Add (label_bemerkung);
			layout.Children.Add (bemerkung_text);
			layout.Children.Add (label_tbemerkung);
			layout.Children.Add (tbemerkung_text);
			// Eleven caption and field pairs make 22 rows, which can be taller than the screen,
			// hence the ScrollView around the layout.
			Content = new ScrollView { Content = layout };

		}


		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			// The cast requires BindingContext to be an ActionBuchung before the page appears; a
			// null context fails on reading BuchungID, and any other type throws
			// InvalidCastException.
			var buchung = (ActionBuchung)this.BindingContext;
			int id = buchung.BuchungID;
		}

	}
}
