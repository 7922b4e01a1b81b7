/*
 * Page model for the overview screen that navigates to list pages. One action opens an unfiltered
 * BuchungListPageModel. The other opens a single-select SchlagListPageModel, and picking an entry
 * there pushes a BuchungListPageModel filtered to that entry.
 */
using ELSA.Entities;
using Xamarin.Forms;

namespace ELSA.PageModels
{
    public class OverviewPageModel : BasePageModel
    {
        public OverviewPageModel() : base()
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
                return "Übersicht";
            }
        }

        public void BuchungListSelected()
        {
            this.PushPageModel<BuchungListPageModel>(new BuchungListPageModel(null));
        }

        public void SchlagListSelected()
        {
            var schlagListPageModel = new SchlagListPageModel(null);
            schlagListPageModel.AllowsMultiSelection = false;
            // The list calls this command on selection, so this page model, not the list, decides
            // what opens next.
            schlagListPageModel.SchlagSelected = new Command<IEntity>((schlag) => this.ShowSchlagDetails(schlag));
            this.PushPageModel<SchlagListPageModel>(schlagListPageModel);
        }

		void ShowSchlagDetails(IEntity schlag)
        {
           	var buchungListPageModel = new BuchungListPageModel(null);
            // The as cast yields null for any entity that is not a ResourceSchlag, which leaves
            // FilterForSchlag null.
            buchungListPageModel.FilterForSchlag = schlag as ResourceSchlag;           
           	this.PushPageModel<BuchungListPageModel>(buchungListPageModel);
        }
    }
}
