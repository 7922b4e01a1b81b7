/*
 * Supplies theme-dependent colors and an icon string for the UI, along with two small types.
 * ThemeManager registers the first constructed instance in the static Instance property. Each
 * property getter then reads the running App's Theme at the moment of the call and picks the ELSA
 * or the Monochrome value, so a theme switch takes effect on the next read without rebuilding the
 * manager. Any theme value other than Monochrome resolves to the ELSA values. Grouping pairs a key
 * with an observable list of items, and Theme carries only a name.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace ELSA.Entities.Helper
{
    public class ThemeManager
    {

        /// <summary>
        /// Set only by the first constructor call; later instances never replace it.
        /// </summary>
        public static ThemeManager Instance { get; set; }

        /// <summary>
        /// ELSA theme values. The nav bar color also serves as the ELSA Schlag group header
        /// background.
        /// </summary>
        Color _elsaNavBarColor = Xamarin.Forms.Color.FromHex("#8E5B47");
        Color _elsaNavBarTextColor = Xamarin.Forms.Color.White;
        Color _elsaBackgroundColor = Xamarin.Forms.Color.FromHex("#F7F0E7");
        Color _elsaLabelFontColor = Xamarin.Forms.Color.FromHex("#8E5B47");
        Color _elsaGroupHeaderColor = Xamarin.Forms.Color.FromHex("#E8C9A9");
        Color _elsaDividerColor = Xamarin.Forms.Color.FromHex("#E8C9A9");
        Color _elsaSchlagGroupHeaderFontColor = Xamarin.Forms.Color.FromHex("#F7F0E7");
        string _elsaIconPath = "_brown.png";


        /// <summary>
        /// Monochrome theme values. Only the nav bar color has an Android-specific variant.
        /// </summary>
        Color _monoNavBarColor = Color.White;
        Color _monoNavBarTextColor = Color.Black;
        Color _monoBackgroundColor = Color.White;
        Color _monoLabelFontColor = Color.Black;
        Color _monoGroupHeaderColor = Color.FromRgb(232,232,232);
        Color _monoDividerColor = Color.FromRgb(232,232,232);
        Color _monoSchlagGroupHeaderFontColor = Color.Black;
        Color _monoSchlagGroupHeaderBGColor = Color.FromRgb(207,207,207);
        Color _monoAndroidNavBarColor = Xamarin.Forms.Color.FromHex("#BBBBBB");

        string _monoIconPath = "_black.png";
        

        public ThemeManager()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public Color ThemeBGColor
        {
            get
            {
                // The theme is read on every access, so there is no cached value to refresh when
                // the theme changes.
                App.ThemeMode theme = (Xamarin.Forms.Application.Current as App).Theme;

                switch (theme)
                {
                    case App.ThemeMode.ELSA:
                        return _elsaBackgroundColor;
                    case App.ThemeMode.Monochrome:
                        return _monoBackgroundColor;
                    // Unlisted theme values fall back to ELSA, as in every getter below.
                    default:
                        return _elsaBackgroundColor;
                }
            }

        }

        public Color ThemeNavBarColor
        {
            get
            {
                App.ThemeMode theme = (Xamarin.Forms.Application.Current as App).Theme;

                switch (theme)
                {
                    case App.ThemeMode.ELSA:
                        return _elsaNavBarColor;
                    case App.ThemeMode.Monochrome:
                        // Only the Monochrome nav bar color varies by platform: Android gets
                        // _monoAndroidNavBarColor, and every other platform gets white.
                        if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
                        {
                            return _monoAndroidNavBarColor;
                        }
                        else
                        {
                            return _monoNavBarColor;
                        }
                    default:
                        return _elsaNavBarColor;
                }
            }
        }

        public Color ThemeNavBarTextColor
        {
            get
            {
                App.ThemeMode theme = (Xamarin.Forms.Application.Current as App).Theme;

                switch (theme)
                {
                    case App.ThemeMode.ELSA:
                        return _elsaNavBarTextColor;
                    case App.ThemeMode.Monochrome:
                        return _monoNavBarTextColor;
                    default:
                        return _elsaNavBarTextColor;
                }
            }
        }

        /// <summary>
        /// In ELSA, the label text shares its value with the ELSA nav bar color.
        /// </summary>
        public Color ThemeLabelTextColor
        {
            get
            {
                App.ThemeMode theme = (Xamarin.Forms.Application.Current as App).Theme;

                switch (theme)
                {
                    case App.ThemeMode.ELSA:
                        return _elsaLabelFontColor;
                    case App.ThemeMode.Monochrome:
                        return _monoLabelFontColor;
                    default:
                        return _elsaLabelFontColor;
                }
            }
        }

        /// <summary>
        /// Returns the stored icon string unchanged, for example "_black.png" for Monochrome.
        /// </summary>
        public string ThemeIcons
        {
            get
            {
                App.ThemeMode theme = (Xamarin.Forms.Application.Current as App).Theme;

                switch (theme)
                {
                    case App.ThemeMode.ELSA:
                        return _elsaIconPath;
                    case App.ThemeMode.Monochrome:
                        return _monoIconPath;
                    default:
                        return _elsaIconPath;
                }
            }
        }

        public Color ThemeGroupHeaderColors
        {
            get
            {
                App.ThemeMode theme = (Xamarin.Forms.Application.Current as App).Theme;

                switch (theme)
                {
                    case App.ThemeMode.ELSA:
                        return _elsaGroupHeaderColor;
                    case App.ThemeMode.Monochrome:
                        return _monoGroupHeaderColor;
                    default:
                        return _elsaGroupHeaderColor;
                }
            }
        }

        /// <summary>
        /// In ELSA, the header font color has the same value as the ELSA background color.
        /// </summary>
        public Color ThemeSchlagGroupHeaderFontColors
        {
            get
            {
                App.ThemeMode theme = (Xamarin.Forms.Application.Current as App).Theme;

                switch (theme)
                {
                    case App.ThemeMode.ELSA:
                        return _elsaSchlagGroupHeaderFontColor;
                    case App.ThemeMode.Monochrome:
                        return _monoSchlagGroupHeaderFontColor;
                    default:
                        return _elsaSchlagGroupHeaderFontColor;
                }
            }
        }

        /// <summary>
        /// ELSA has no separate header background field and reuses the nav bar color, so changing
        /// _elsaNavBarColor changes both.
        /// </summary>
        public Color ThemeSchlagGroupHeaderBGColors
        {
            get
            {
                App.ThemeMode theme = (Xamarin.Forms.Application.Current as App).Theme;

                switch (theme)
                {
                    case App.ThemeMode.ELSA:
                        return _elsaNavBarColor;
                    case App.ThemeMode.Monochrome:
                        return _monoSchlagGroupHeaderBGColor;
                    default:
                        return _elsaNavBarColor;
                }
            }
        }

        /// <summary>
        /// Divider and group header colors hold equal values in both themes but come from separate
        /// fields, so changing one leaves the other unchanged.
        /// </summary>
        public Color DividerColor
        {
            get
            {
                App.ThemeMode theme = (Xamarin.Forms.Application.Current as App).Theme;

                switch (theme)
                {
                    case App.ThemeMode.ELSA:
                        return _elsaDividerColor;
                    case App.ThemeMode.Monochrome:
                        return _monoDividerColor;
                    default:
                        return _elsaDividerColor;
                }
            }
        }
    }
	
	/// <summary>
	/// An ObservableCollection tagged with a fixed Key. The constructor copies items in enumeration
	/// order through the underlying Items list, which raises no change notifications, and a null
	/// items argument throws.
	/// </summary>
	public class Grouping<K, T> : System.Collections.ObjectModel.ObservableCollection<T>
	{

		/// <summary>
		/// Only the constructor can set Key.
		/// </summary>
		public K Key { get; private set; }
		public Grouping(K key, IEnumerable<T> items)
		{
			Key = key;
			foreach (var item in items)
				Items.Add(item);
		}
	}

	/// <summary>
	/// Carries only a Name, and the empty constructor sets nothing.
	/// </summary>
	public class Theme
	{
		public Theme()
		{

		}

		public string Name { get; set; }
	}
}
