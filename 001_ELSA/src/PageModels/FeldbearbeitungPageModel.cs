namespace ELSA.PageModels
{
    /// <summary>
    /// Field work screen that opens the irrigation, fertilising and crop protection action screens.
    /// </summary>
    public class FeldbearbeitungPageModel : BasePageModel
    {
        public FeldbearbeitungPageModel() : base()
        {
        }

        public string Title
        {
            get
            {
                return "Feldbearbeitung";
            }
        }

        public void AddBeregnung()
        {
            this.PushPageModel<BeregnungActionPageModel>();
        }

        public void AddDuengenAction()
        {
            this.PushPageModel<DuengenActionPageModel>();
        }

        public void AddPSMAction()
        {
            this.PushPageModel<PSMActionPageModel>();
        }
    }
}
