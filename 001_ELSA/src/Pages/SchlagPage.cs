/*
 * Shows one ResourceSchlag for editing: the page title and six Entry fields bind by property name
 * to the BindingContext. A Speak button reads the Name aloud through the ITextToSpeech
 * implementation that DependencyService resolves. The fields stay enabled, and Entry.Text binds
 * two-way by default, so edits are written back to the bound object.
 */
using System;

using Xamarin.Forms;

using ELSA.PageModels;
using ELSA.Entities;

namespace ELSA.Pages
{
	public class SchlagPage : ContentPage
	{
		public SchlagPage ()
		{
			NavigationPage.SetBackButtonTitle (this, "Zurück");
			// Binding the title to "Name" makes the navigation bar follow the bound item,
			// including name edits.
			this.SetBinding(Page.TitleProperty,  "Name");
			NavigationPage.SetHasNavigationBar (this, true);

			Label label_name = new Label { Text = "Name" };
			Entry name_text = new Entry ();

			name_text.SetBinding (Entry.TextProperty, "Name");

			Label label_Ident = new Label { Text = "SchlagNr."};
			Entry ident_text = new Entry ();
			ident_text.SetBinding (Entry.TextProperty, "Ident");

			Label label_rang = new Label { Text = "Rang"};
			Entry rang_text = new Entry ();
			rang_text.SetBinding (Entry.TextProperty, "Rang");

			Label label_groesse = new Label { Text = "Größe" };
			Entry groesse_text = new Entry ();
			groesse_text.SetBinding (Entry.TextProperty, "Groesse");

			Label label_kultur = new Label { Text = "Kultur" };
			Entry kultur_text = new Entry ();
			kultur_text.SetBinding(Entry.TextProperty, "Kultur");

			Label label_sorte = new Label { Text = "Sorte" };
			Entry sorte_text = new Entry ();
			sorte_text.SetBinding (Entry.TextProperty, "Sorte");

			Button sprach = new Button {Text = "Speak"};
			// The BindingContext is cast at click time, so it must be a ResourceSchlag by then. If
			// DependencyService has no registered ITextToSpeech, Get returns null and the Speak
			// call throws.
			sprach.Clicked += (sender, e) => 
			{ResourceSchlag sl = (ResourceSchlag)this.BindingContext;
				DependencyService.Get<ITextToSpeech> ().Speak (sl.Name);
			};



			StackLayout stackLayout = new StackLayout 
			{ 
				VerticalOptions = LayoutOptions.StartAndExpand,
				Padding = new Thickness (20, 20, 20, 20)
			};

			stackLayout.Children.Add (label_name);
			stackLayout.Children.Add (name_text);
			stackLayout.Children.Add (label_Ident);
			stackLayout.Children.Add (ident_text);
			stackLayout.Children.Add (label_rang);
			stackLayout.Children.Add (rang_text);
			stackLayout.Children.Add (label_groesse);
			stackLayout.Children.Add (groesse_text);
			stackLayout.Children.Add (label_kultur);
			stackLayout.Children.Add (kultur_text);
			stackLayout.Children.Add (label_sorte);
			stackLayout.Children.Add (sorte_text);
			stackLayout.Children.Add (sprach);
			Content = stackLayout;
		}

		/// <summary>
		/// Has the Clicked handler signature and does the same cast and speech call as the button's
		/// inline handler, with the same requirements on BindingContext and the registered service.
		/// </summary>
		void SpeakName(object sender, EventArgs e)
		{
			ResourceSchlag sl = (ResourceSchlag)this.BindingContext;

			DependencyService.Get <ITextToSpeech>().Speak (sl.Name);
		}
	}
}
