/*
 * Runs the shared fertilising page model for ActionFertigation records and sets its mode to
 * Fertigation once base initialisation has finished.
 */
using ELSA.Entities;
using ELSA.Entities.Properties;
using ELSA.Services;
using ELSA.Utils;
using Xamarin.Forms;

namespace ELSA.PageModels
{
  public class FertigationActionPageModel : DuengenActionBasePageModel<ActionFertigation>
  {
    public FertigationActionPageModel(IDatabaseService dataService) : base(dataService)
    {
    }

    public override void Init(object data)
    {
      base.Init(data);
      base.Mode = DuengenMode.Fertigation;
    }
  }
}
