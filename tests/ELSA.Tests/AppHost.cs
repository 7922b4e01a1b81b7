using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using Android.Content;
using Android.Runtime;
using ELSA.Data;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELSA.Tests
{
	/// <summary>
	/// A phone's app storage in a temporary folder, with the bundled database as a tenant's file.
	/// </summary>
	public class Storage : IDisposable
	{
		public string Dir { get; } = Path.Combine(Path.GetTempPath(), "elsa-" + Guid.NewGuid().ToString("N"));

		public Storage()
		{
			Directory.CreateDirectory(Dir);
			Environment.SetEnvironmentVariable("HOME", Dir);
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Dir);
			CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
		}

		/// <summary>Copies the bundled schema to &lt;id&gt;.sqlite and fills it through <paramref name="fill"/>.</summary>
		public string Tenant(string id, Action<SQLite.SQLiteConnection> fill = null)
		{
			var path = Path.Combine(Dir, id + ".sqlite");
			File.Copy(Path.Combine(AppContext.BaseDirectory, "Assets", "elsa.sqlite"), path, true);
			if (fill != null)
				using (var db = new SQLite.SQLiteConnection(path))
					fill(db);
			return path;
		}

		public void Dispose()
		{
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}
	}

	/// <summary>
	/// Launches the app as Android does: the [Application] class, then the launcher activity.
	/// </summary>
	public class AppHost : Storage
	{
		public App App { get; private set; }

		public void Launch()
		{
			Settings.Instance.Mandant = new Mandant(Mandant.MandantType.Demo, Settings.MandantName, Settings.MandantId);
			var application = new ELSAApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
			application.OnCreate();
			application.StartActivity(new Intent(application, typeof(SplashScreen)));
			App = (App)FormsApplicationActivity.LoadedApplication;
			Settle();
		}

		public Page Top => App.NavigationPage.CurrentPage;

		public T Model<T>() where T : class => Top.BindingContext as T;

		/// <summary>The row of the form on top that is named <paramref name="name"/>.</summary>
		public ELSA.Entities.Properties.Property Switch(string name) => Model<ELSA.PageModels.FormPageModel>().PropertyGroups.SelectMany(g => g).Single(p => p.Name == name);

		/// <summary>Every page that has been on top, in order.</summary>
		public List<Page> Shown { get; } = new List<Page>();

		/// <summary>
		/// Runs the UI thread until idle; a page that left the top disappears and the new top
		/// appears, as the renderer does.
		/// </summary>
		public void Settle()
		{
			MainLoop.RunUntilIdle();
			while (Shown.LastOrDefault() != Top)
			{
				Shown.LastOrDefault()?.SendDisappearing();
				Shown.Add(Top);
				Top.IsPlatformEnabled = true;
				Top.SendAppearing();
				MainLoop.RunUntilIdle();
			}
		}

		/// <summary>The element and every element below it that is a T.</summary>
		public static IEnumerable<T> All<T>(Element element) where T : Element =>
			(element is T found ? new[] { found } : new T[0]).Concat(element.LogicalChildren.SelectMany(All<T>));

		public void Back()
		{
			App.NavigationPage.SendBackButtonPressed();
			Settle();
		}

		public void Toolbar(string text)
		{
			((IMenuItemController)Top.ToolbarItems.First(t => t.Text == text)).Activate();
			Settle();
		}
	}
}
