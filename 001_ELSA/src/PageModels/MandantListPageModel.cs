using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ELSA.Data;

namespace ELSA.PageModels
{
    /// <summary>
    /// Tenant picker: lists the tenants found on the device and switches to the chosen one.
    /// </summary>
    public class MandantListPageModel : BasePageModel
    {
        public MandantListPageModel() : base()
        {
            MandantSelected = new Command<Mandant>((mandant) => Settings.Instance.SelectMandant(mandant));
        }

        public List<Mandant> Mandanten { get; set; }

        public Command<Mandant> MandantSelected { get; set; }

        public async Task Reload()
        {
            Mandanten = await new MandantService().GetMandants();
        }
    }
}
