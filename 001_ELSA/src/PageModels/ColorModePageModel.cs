/*
 * Holds the theme choices for a color-mode screen; the constructor and Init do nothing, so the
 * public list stays null until Reload runs.
 */
using System.Collections.Generic;
using ELSA.Entities.Helper;

namespace ELSA.PageModels
{
    public class ColorModePageModel : BasePageModel
    {
        public List<Theme> _modes { get; set; }


        public ColorModePageModel()
        {
        }

        public void Init()
        {
            
        }

        /// <summary>
        /// Fills the list anew with the two built-in themes on every call.
        /// </summary>
        public void Reload()
        {
            // Creating the list only when null keeps one list instance across calls, so existing
            // references see the refill.
            if (_modes == null)
            {
                _modes = new List<Theme>();
            }
            // Clearing first keeps repeated calls from adding duplicate themes.
            _modes.Clear();
            
                var elsa = new Theme();
                var monochrome = new Theme();
                elsa.Name = "ELSA";
                monochrome.Name = "Monochrome";
                _modes.Add(elsa);
                _modes.Add(monochrome);
            
        }


    }
}
