/*
 * Page model for the imprint screen; it only supplies the fixed title "Impressum", and Init and
 * Reload do nothing.
 */
using ELSA.Entities;
using Xamarin.Forms;

namespace ELSA.PageModels
{
    public class ImprintPageModel : BasePageModel
    {
        public ImprintPageModel() : base()
        {
        }

		public void Init()
        {
        }

        public void Reload()
        {
        }

        public string Title
        {
            get
            {
                return "Impressum";
            }
        }
    }
}
