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
            if (_modes == null)
            {
                _modes = new List<Theme>();
            }
            _modes.Clear();
            
                var item = new Theme();
                var item2 = new Theme();
                item.Name = "ELSA";
                item2.Name = "Monochrome";
                _modes.Add(item);
                _modes.Add(item2);
            
        }


    }
}
