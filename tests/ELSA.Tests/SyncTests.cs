/*
 * Runs the app's settings, sync, tenant switch and colour mode end to end. SuiteProcess starts
 * Suite.dll as a child process on a loopback port with its own data folder. SyncTests drives the
 * pages from the main menu, answering every alert with true and every prompt from a queue. A sync
 * test first launches the demo tenant to learn the device id, places tenant files under that id in
 * the Suite folder and points the sync page at the port. It then waits until the outcome alert,
 * the end of loading and a reloaded list are all seen. Results are checked on the pages, in the
 * Settings values and in the SQLite files on both sides.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Threading;
using Acr.UserDialogs;
using Akavache;
using Android.Content;
using ELSA.Data;
using ELSA.Entities.Helper;
using ELSA.Entities.Properties;
using ELSA.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ELSA.Tests
{
	/// <summary>
	/// The Suite stand-in as a child process on a free loopback port, serving its own folder.
	/// </summary>
	sealed class SuiteProcess : IDisposable
	{
		/// <summary>
		/// A fresh folder name per instance, so repeated or parallel runs do not share Suite data;
		/// Dispose deletes it.
		/// </summary>
		public string Dir { get; } = Path.Combine(Path.GetTempPath(), "suite-" + Guid.NewGuid().ToString("N"));
		public int Port { get; } = FreePort();
		readonly Process process;

		public SuiteProcess(string version = "1.0")
		{
			Directory.CreateDirectory(Dir);
			// Suite.dll comes beside the tests through their reference to stubs/Suite.
			var dll = Path.Combine(AppContext.BaseDirectory, "Suite.dll");
			// Uses the host given by DOTNET_HOST_PATH if set, else dotnet from the PATH. Output is
			// redirected so the start line can be read.
			var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
			// ArgumentList passes each value as one argument, so a temp path with spaces needs no
			// quoting.
			foreach (var arg in new[] { dll, "--port", Port.ToString(), "--data", Dir, "--version", version })
				start.ArgumentList.Add(arg);
			var listening = new ManualResetEventSlim();
			process = Process.Start(start);
			// The handler is attached after Start but still sees the first line, since
			// asynchronous reading only begins at BeginOutputReadLine.
			process.OutputDataReceived += (s, e) => { if (e.Data?.StartsWith("Suite") == true) listening.Set(); };
			process.BeginOutputReadLine();
			// Any output line starting with "Suite" counts as ready. Without one within 20
			// seconds, the constructor fails the test.
			Assert.True(listening.Wait(TimeSpan.FromSeconds(20)), "the Suite did not start");
		}

		public static int FreePort()
		{
			// Port 0 lets the OS pick a free loopback port. The listener is stopped at once, so
			// the port is released for the Suite, or left unused when no Suite runs.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>Copies the bundled schema to &lt;device&gt;/&lt;id&gt;_E.sqlite with a tenant's master data.</summary>
		public void Tenant(string device, string id, string art, string name)
		{
			// Files sit in a folder named after the device id, e.g. <Dir>/<device>/1001_E.sqlite.
			// File.Copy without overwrite throws if that tenant was already placed.
			var path = Path.Combine(Dir, device, id + "_E.sqlite");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// The schema comes from the bundled Assets/elsa.sqlite, so files differ only in the
			// master data written next.
			File.Copy(Path.Combine(AppContext.BaseDirectory, "Assets", "elsa.sqlite"), path);
			using (var db = new SQLite.SQLiteConnection(path))
				TenantData.Fill(db, art, name);
		}

		public void Dispose()
		{
			// Kill(true) ends the process and any it started. The wait for exit comes before the
			// folder is deleted, so the process has let go of its files.
			process.Kill(true);
			process.WaitForExit();
			Directory.Delete(Dir, true);
		}
	}

	/// <summary>
	/// Settings, the sync with the Suite stand-in, the tenant switch and the colour mode, each from
	/// the main menu through the app's pages.
	/// </summary>
	public class SyncTests : IDisposable
	{
		readonly AppHost host = new AppHost();
		/// <summary>
		/// Prompt answers in order; a null entry is passed to the prompt as it is.
		/// </summary>
		readonly Queue<string> answers = new Queue<string>();
		/// <summary>
		/// Message of every alert shown; Sync waits for it to become non-empty.
		/// </summary>
		readonly List<string> alerts = new List<string>();
		/// <summary>
		/// Null unless the test starts a Suite; OpenSync then uses a port nothing listens on.
		/// </summary>
		SuiteProcess suite;
		/// <summary>
		/// Read in Launch; tenant files and uploads on the Suite side live under a folder of this
		/// name.
		/// </summary>
		string device;

		public SyncTests()
		{
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) =>
			{
				alerts.Add(a.Message);
				a.SetResult(true);
			});
			// Each prompt takes the next queued answer; a prompt raised with the queue empty
			// throws inside the handler.
			MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, a) => a.SetResult(answers.Dequeue()));
		}

		public void Dispose()
		{
			MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
			MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
			suite?.Dispose();
			host.Dispose();
		}

		/// <summary>The demo tenant, with a new booking if asked; the app started and its device id read.</summary>
		void Launch(bool booking = false)
		{
			// The demo tenant gets art "A" master data. With booking set, it also gets one NEU
			// Beregnung booking on field 101, which Status later reads back as "NEU".
			host.Tenant("demo", db =>
			{
				TenantData.Fill(db, "A");
				if (booking)
					db.Execute("insert into buchung (datum, status, taetigkeit, schlag) values (?, ?, ?, ?)", "02.03.2026", "NEU", "Beregnung", "101");
			});
			host.Launch();
			host.Settle();
			device = DependencyService.Get<IDeviceService>().GetIdentifier();
		}

		static T Find<T>(Element element) where T : Element => AppHost.All<T>(element).FirstOrDefault();

		/// <summary>The texts and icon files a view shows.</summary>
		static string Texts(Element element) => string.Join("|", AppHost.All<Label>(element).Select(l => l.Text)
			.Concat(AppHost.All<Image>(element).Select(i => ((FileImageSource)i.Source).File).Where(f => !string.IsNullOrEmpty(f))));

		ListView List => Find<ListView>(((ContentPage)host.Top).Content);

		/// <summary>Selects the list's item, as a tap on its row does; a prompt it opens gets the answer.</summary>
		void Select(object item, string answer = null)
		{
			if (answer != null)
				answers.Enqueue(answer);
			List.SelectedItem = item;
			host.Settle();
		}

		/// <summary>
		/// ItemsSource is expected to be a sequence of PropertyGroup, each a sequence of Property,
		/// flattened here in display order.
		/// </summary>
		IEnumerable<Property> Properties => ((IEnumerable<PropertyGroup>)List.ItemsSource).SelectMany(g => g);

		/// <summary>
		/// Matches either name or value, so the button row with an empty name is tapped by its
		/// value "Jetzt synchronisieren ...".
		/// </summary>
		void Tap(string row, string answer = null) => Select(Properties.First(p => p.Name == row || p.Value == row), answer);

		/// <summary>
		/// Each row as "Name|Value", e.g. "Suite Port|80" on a fresh install.
		/// </summary>
		string[] Rows => Properties.Select(p => p.Name + "|" + p.Value).ToArray();

		void OpenSettings()
		{
			((IMenuItemController)host.Top.ToolbarItems.Single()).Activate();
			host.Settle();
		}

		/// <summary>Settings → Synchronisation, pointed at the Suite stand-in (or a port nothing listens on).</summary>
		void OpenSync()
		{
			OpenSettings();
			Tap("Synchronisation");
			Tap("Suite IP", "127.0.0.1");
			// Without a Suite, a freshly freed port is used, which gives the last theory row its
			// unreachable outcome.
			Tap("Suite Port", (suite?.Port ?? SuiteProcess.FreePort()).ToString());
		}

		/// <summary>"Jetzt synchronisieren ..." and the UI run until the sync has shown its outcome and reloaded the page.</summary>
		void Sync()
		{
			// The list source is captured so the wait can tell when the page has reloaded.
			var before = List.ItemsSource;
			Tap("Jetzt synchronisieren ...");
			// Waits up to 20 seconds for all three at once: an alert, no loading text, and a new
			// ItemsSource. A false result fails the test.
			Assert.True(MainLoop.RunUntil(() => alerts.Count > 0 && UserDialogs.LoadingText == null && List.ItemsSource != before, TimeSpan.FromSeconds(20)));
		}

		static string Status(string path)
		{
			// Statuses joined with commas in row order; no bookings give "".
			using (var db = new SQLite.SQLiteConnection(path))
				return string.Join(",", db.QueryScalars<string>("select status from buchung"));
		}

		IEnumerable<string> Tiles => Find<Grid>(((ContentPage)host.Top).Content).Children.Select(Texts);

		string TenantLabel => ((Label)((StackLayout)((ContentPage)host.Top).Content).Children[0]).Text;

		[Fact]
		public void TheSuiteAddressIsEnteredThroughThePromptsAndKept()
		{
			Launch();
			OpenSettings();
			Tap("Synchronisation");
			// A fresh install: never synced, the default address and port 80, then the sync button
			// row.
			Assert.Equal(new[] { "Synchronisiert am|nie", "Geräte-ID|" + device, "Suite IP|10.0.0.248", "Suite Port|80", "|Jetzt synchronisieren ..." }, Rows);

			// The first IP prompt gets a null answer and the second gets the loopback address;
			// only the final values are asserted.
			answers.Enqueue(null);
			Tap("Suite IP");
			Tap("Suite IP", "127.0.0.1");
			Tap("Suite Port", "8123");
			// Tapping the device id row copies the id to the Android clipboard.
			Tap("Geräte-ID");
			Assert.Equal(device, ((ClipboardManager)Android.App.Application.Context.GetSystemService(Context.ClipboardService)).PrimaryClip.GetItemAt(0).Text);
			// Reopened after going back, so the checked values are the ones kept, not only the
			// ones on screen.
			host.Back();
			Tap("Synchronisation");

			Assert.Equal(new[] { "Suite IP|127.0.0.1", "Suite Port|8123" }, Rows.Skip(2).Take(2));
		}

		[Fact]
		public void SyncUploadsNewBookingsDownloadsTheTenantsAndSwitchesToTheFirst()
		{
			suite = new SuiteProcess();
			Launch(booking: true);
			// Two tenants are placed for this device before the sync: 1001 with art W and 1002
			// with art A.
			suite.Tenant(device, "1001", "W", "Weingut Sonne");
			suite.Tenant(device, "1002", "A", "Musterhof");
			OpenSync();

			Sync();

			Assert.Equal(new[] { "Synchronisation erfolgreich abgeschlossen!" }, alerts);
			// The uploaded copy of the demo database keeps its NEU status.
			Assert.Equal("NEU", Status(Path.Combine(suite.Dir, device, "uploads", "demo_I.sqlite")));
			// Locally the booking turns UPL and the active tenant becomes 1002. Both may lag the
			// alert, so this waits up to 5 seconds.
			Assert.True(MainLoop.RunUntil(() => Status(Path.Combine(host.Dir, "demo.sqlite")) == "UPL" && Settings.MandantId == "1002", TimeSpan.FromSeconds(5)));
			// The downloaded 1001 file must equal the Suite's file byte for byte.
			Assert.Equal(File.ReadAllBytes(Path.Combine(suite.Dir, device, "1001_E.sqlite")), File.ReadAllBytes(Path.Combine(host.Dir, "1001.sqlite")));
			Assert.NotEqual("Synchronisiert am|nie", Rows[0]);
			host.Back();
			host.Back();
			Assert.Equal("Musterhof", TenantLabel);
			// Tenant 1002 was placed with art "A", and the app ends in Agrar mode.
			Assert.Equal(App.AppMode.Agrar, host.App.Mode);
		}

		/// <summary>
		/// Columns: Suite version (null starts no Suite), whether the device folder exists on the
		/// Suite, whether the demo has a new booking, and the expected alert.
		/// </summary>
		[Theory]
		[InlineData("1.0", false, true, "Suite nicht erreichbar oder Gerät nicht freigegeben.")]
		[InlineData("1.0", false, false, "Keine neuen Daten vorhanden oder Gerät nicht freigegeben.")]
		[InlineData("1.0.5", true, false, "Synchronisation erfolgreich abgeschlossen!")]
		[InlineData("2.0", true, true, "Ihre ELSA App ist leider nicht mehr aktuell, und kann daher nicht mit der gewählten ELSA-Suite synchronisiert werden. Installieren Sie nach Möglichkeit ein Update aus dem Store.")]
		[InlineData(null, false, true, "ELSA Suite konnte nicht erreicht werden oder antwortet nicht.")]
		public void ASyncWithoutTenantsToDownloadShowsItsOutcomeAndStaysOnTheDemo(string version, bool released, bool booking, string message)
		{
			if (version != null)
				suite = new SuiteProcess(version);
			Launch(booking);
			if (released)
				Directory.CreateDirectory(Path.Combine(suite.Dir, device));
			OpenSync();

			Sync();

			Assert.Equal(new[] { message }, alerts);
			// The booking stays NEU, or there is none; nothing is marked UPL.
			Assert.Equal(booking ? "NEU" : "", Status(Path.Combine(host.Dir, "demo.sqlite")));
			Assert.Equal("Demo", Settings.MandantType);
			// No uploads folder appears on the Suite in any row.
			Assert.False(suite != null && Directory.Exists(Path.Combine(suite.Dir, device, "uploads")));
		}

		[Fact]
		public void TappingTheTenantListsTheStoredTenantsAndSwitchesToTheChosenOne()
		{
			// A second tenant both as a stored file and as a Mandant cached in
			// BlobCache.UserAccount under key "1001".
			host.Tenant("1001", db => TenantData.Fill(db, "W", "Weingut Sonne"));
			BlobCache.UserAccount.InsertObject("1001", new Mandant(Mandant.MandantType.Wein, "Weingut Sonne", "1001")).Wait();
			Launch();
			var label = (Label)((StackLayout)((ContentPage)host.Top).Content).Children[0];

			((TapGestureRecognizer)label.GestureRecognizers.Single()).SendTapped(label);
			host.Settle();

			var cells = ((ITemplatedItemsView<Cell>)List).TemplatedItems.Cast<ViewCell>();
			// The demo entry comes first, then the cached tenant, each with the icon for its kind.
			Assert.Equal(new[] { "Demo / Unbekannter Mandant|maschinen_brown.png", "Weingut Sonne|ertragsreg_brown.png" },
				cells.Select(c => Texts(c.View)));
			// Selecting the last entry, tenant 1001, switches to it.
			Select(((IEnumerable<Mandant>)List.ItemsSource).Last());

			Assert.IsType<ELSA.PageModels.MainMenuPageModel>(host.Top.BindingContext);
			Assert.Equal("Weingut Sonne", TenantLabel);
			// The Wein tenant brings the Ertragsregulierung tile.
			Assert.Contains("Ertragsregulierung|ertragsreg_brown.png", Tiles);
			Assert.Equal(new[] { "1001", "Weingut Sonne", "Wein" }, new[] { Settings.MandantId, Settings.MandantName, Settings.MandantType });
		}

		[Fact]
		public void TheColourModeSwitchesTheBarColoursAndTheIcons()
		{
			Launch();
			Assert.Contains("Übersicht|overview_brown.png", Tiles);
			OpenSettings();
			Tap("Farbmodus");
			Select(((IEnumerable<Theme>)List.ItemsSource).Single(t => t.Name == "Monochrome"));

			// The Monochrome bar has background #BBBBBB and black text.
			Assert.Equal(Color.FromHex("#BBBBBB"), App.NavigationPage.BarBackgroundColor);
			Assert.Equal(Color.Black, App.NavigationPage.BarTextColor);
			host.Back();
			// The main menu's icons change from the _brown to the _black files.
			Assert.Contains("Übersicht|overview_black.png", Tiles);
		}

		[Fact]
		public void TheSettingsShowTheVersionAndTheImprint()
		{
			Launch();
			OpenSettings();
			Assert.Equal("Version|1.0", Rows.Last());

			Tap("Impressum");

			Assert.Equal("Impressum", host.Top.Title);
			var source = (HtmlWebViewSource)Find<WebView>(((ContentPage)host.Top).Content).Source;
			// The imprint page shows the bundled local.html unchanged.
			Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "local.html")), source.Html);
		}
	}
}
