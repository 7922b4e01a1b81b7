/*
 * Page model for the Grünland screen with a fixed title. Each of its two actions pushes a fresh
 * GLVActionPageModel or GLNActionPageModel onto navigation, and Init and Reload do nothing.
 */
using ELSA.Entities;
using Xamarin.Forms;

namespace ELSA.PageModels
{
    public class GruenlandPageModel : BasePageModel
    {
        public GruenlandPageModel() : base()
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
                return "Grünland";
            }
        }

		public void AddGruenlandVerbesserungAction()
		{
			this.PushPageModel<GLVActionPageModel>();
		}

		public void AddGruenlandNutzungAction()
		{
			this.PushPageModel<GLNActionPageModel>();
		}       
    }
}
