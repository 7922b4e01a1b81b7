/*
 * Backs the main menu: each public method pushes one page model onto the navigation stack, so the
 * view only has to call it. No method here reads or writes data, and the title is a fixed string.
 */
using ELSA.Services;

namespace ELSA.PageModels
{
    /// <summary>
    /// Main menu: opens the overview, the hubs, the booking screens, the tenant selection and the
    /// settings.
    /// </summary>
    public class MainMenuPageModel : BasePageModel
    {
        IDatabaseService _dataService;

        /// <summary>
        /// The database service is stored as passed; unlike the list page models, this constructor
        /// does not fall back to the app's database when it is null.
        /// </summary>
        public MainMenuPageModel(IDatabaseService dataService) : base()
        {
            _dataService = dataService;
        }

        public string Title
        {
            get
            {
                return "ELSA mobil";
            }
        }

        public void OpenOverview()
        {
            this.PushPageModel<OverviewPageModel>();
        }

        public void OpenFeldbearbeitung()
        {
            this.PushPageModel<FeldbearbeitungPageModel>();
        }

        public void OpenGruenland()
        {
            this.PushPageModel<GruenlandPageModel>();
        }

        public void OpenMandantSelection()
        {
            this.PushPageModel<MandantListPageModel>();
        }

        public void OpenSettings()
        {
            this.PushPageModel<SettingsPageModel>();
        }

        /// <summary>
        /// Sowing, machine, harvest, fertigation and yield regulation bookings open straight from
        /// here; irrigation, fertilising and crop protection are reached through the field work
        /// screen.
        /// </summary>
        public void AddAussaat()
        {
            this.PushPageModel<AussaatActionPageModel>();
        }

        public void AddMaschinenAction()
        {
            this.PushPageModel<MaschinenActionPageModel>();
        }

        public void AddErnteAction()
        {
            this.PushPageModel<ErnteActionPageModel>();
        }

        public void AddFertigationAction()
        {
            this.PushPageModel<FertigationActionPageModel>();
        }

        public void AddErtragsRegulierungAction()
        {
            this.PushPageModel<ErtragsRegPageModel>();
        }
    }
}
