/*
 * Sets up the Xamarin.Forms app: it names the blob cache, opens the database service for the
 * current Mandant, creates the managers and builds the root navigation page. Mode and MandantName
 * read stored ResourceBetrieb rows. SetMode and UpdateThemeColor push theme colors onto the shared
 * static NavigationPage.
 */
using Xamarin.Forms;
using ELSA.Data;
using ELSA.Entities;
using ELSA.PageModels;
using ELSA.Entities.Helper;
using ELSA.Services;
using ELSA.Views;
using ELSA.Pages;
using TinyIoC;
using Xamarin.Forms.Platform.Android;
using System.Collections.ObjectModel;
using Akavache;

namespace ELSA
{
	public class App : Application
	{
		public static string DateFormat = "dd.MM.yyyy";

		public StringManager StringManager {get; set;}

		public ColorManager ColorManager { get; set; }

		public ThemeManager ThemeManager { get; set; }

		public static NavigationPage NavigationPage { get; set; }

		public App()
		{
			BlobCache.ApplicationName = "ELSA test";
			// Must come before GetMainPage, which hands the static _databaseService to
			// MainMenuPageModel; run later, the page model would get null.
			_databaseService = new ELSADatabaseService(Settings.Instance.Mandant);
			StringManager = new StringManager();
			ColorManager = new ColorManager();
			ThemeManager = new ThemeManager();
			MainPage = App.GetMainPage();
		}

		private string _colorMode;

		public enum ThemeMode
		{
			Unknown,
			ELSA,
			Monochrome,
		}

		public enum AppMode
		{
			Unknown,
			Agrar,
			Oeko,
			Wein
		}

		public enum EnableMode
		{
			Unknown,
			Enabled,
			Disabled
		}

		/// <summary>
		/// Static, so all App instances and the static GetMainPage share one service, and each new
		/// App replaces it.
		/// </summary>
		static ELSADatabaseService _databaseService;

		public ELSADatabaseService Database
		{
			get 
			{
				return _databaseService;			
			}
		}

		public static Page GetMainPage()
		{
			TinyIoCContainer.Current.Register<IDatabaseService, ELSADatabaseService>();

			IRootNavigation page = (IRootNavigation)BasePageModel.ResolvePageModel<MainMenuPageModel>(null, new MainMenuPageModel(_databaseService));
			NavigationPage = new NavigationPage((Page)page);

			// Registering the page instance makes later resolves of IRootNavigation return this
			// same root page.
			TinyIoCContainer.Current.Register<IRootNavigation>(page);

			NavigationPage.BarBackgroundColor = ThemeManager.Instance.ThemeNavBarColor;
			NavigationPage.BarTextColor = ThemeManager.Instance.ThemeNavBarTextColor;

			return NavigationPage;
		}

		public void UpdateThemeColor() 
		{
			NavigationPage.BarBackgroundColor = ThemeManager.Instance.ThemeNavBarColor;
			NavigationPage.BarTextColor = ThemeManager.Instance.ThemeNavBarTextColor;
		}

		public AppMode Mode
		{
			get
			{
				// Returns the mode of the first row whose Art is A, O or W; other Art values are
				// skipped, and no match gives Unknown.
				var res = new ObservableCollection<ResourceBetrieb>(_databaseService.GetItems<ResourceBetrieb>());

				foreach(var item in res)
				{
					switch(item.Art)
					{
						case "A":
							return AppMode.Agrar;
						case "O":
							return AppMode.Oeko;
						case "W":
							return AppMode.Wein;
						
					}
				}

				return AppMode.Unknown;
			}
		}

		public string MandantName
		{
			get 
			{
				// Name of the first stored row, or an empty string when there is none.
				var res = new ObservableCollection<ResourceBetrieb>(_databaseService.GetItems<ResourceBetrieb>());

				foreach(var item in res)
				{
					return item.Name;
				}

				return "";
			}
		}

		public ThemeMode Theme
		{
			get{
				if (Data.Settings.ColorModeEnabled)
					return ThemeMode.ELSA;
				
				return ThemeMode.Monochrome;			
			}
		}

		public EnableMode Enable
		{
			get{
				if (_isEnabled)
					return EnableMode.Enabled;

				return EnableMode.Disabled;			
			}
		}

		public void SetMode(string mode)
		{
			_colorMode = mode;
			// Any mode but "m", null included, turns color mode on: "m" makes Theme report
			// Monochrome, anything else ELSA.
			Data.Settings.ColorModeEnabled = (mode!="m")? true:false;
			System.Console.WriteLine("Setted: " + _colorMode);

			UpdateThemeColor();
		}

		public bool _isEnabled = true;
		public void SetEnableInfo(bool isEnabled)
		{
			_isEnabled = isEnabled;
			System.Console.WriteLine("Enabled: " + _isEnabled.ToString());
		}

		public bool ServerVersionAccepted(string version)
		{
			// A plain prefix test: "1.0.3" and "1.05" pass, "1.1" fails.
			return version.StartsWith("1.0");
		}
	}
}
