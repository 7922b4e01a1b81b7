/*
 * Picks the app's main accent color from the running App's Mode, reading the mode on each access
 * so that a mode change shows on the next read.
 */
using Xamarin.Forms;

namespace ELSA.Entities.Helper
{
    public class ColorManager
    {
		public static ColorManager Instance { get; set; }

		Color greenColor = Color.FromRgb(101, 170, 44);
		Color brownColor = Color.FromRgb(84, 46, 35);
		Color elsaColor = Color.FromHex("#8E5B47");

        public ColorManager()
        {
			// Only the first instance constructed is published through Instance, and later
			// instances never replace it.
			if (Instance == null)
            {
                Instance = this;
            }
        }
		
		public Color MainColor
        {
            get
            {
				App.AppMode mode = (Xamarin.Forms.Application.Current as App).Mode;
				switch (mode)
                {
                    case App.AppMode.Agrar:
						return elsaColor;
                    case App.AppMode.Oeko:
						return brownColor;
                    case App.AppMode.Wein:
						return greenColor;
                    // Agrar and any unlisted mode share this color.
                    default:
						return elsaColor;
                }
            }
        }
    }
}
