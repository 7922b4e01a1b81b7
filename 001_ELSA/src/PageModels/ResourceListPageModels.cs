/*
 * Declares one picker page model per resource table. Each one only fixes the entity type and
 * whether ListPageModel<T> groups the list, and exposes the protected _itemsSelected command under
 * a table-specific name for the opener to set. NotifySelectedItemsChanged runs that command with
 * the selected entities. The crop and variety lists also narrow their rows with a filter that is
 * read during ReloadData, so it must be set before the list loads.
 */
using System.Collections.Generic;
using Xamarin.Forms;

using ELSA.Entities;
using ELSA.Services;

namespace ELSA.PageModels
{
    // The pickers for the resource tables. Lists whose page groups them are grouped by first
    // letter; the others are flat.

    public class MitarbeiterListPageModel : ListPageModel<ResourceMitarbeiter>
    {
        /// <summary>
        /// A flat list keeps the database order; names are not sorted.
        /// </summary>
        public MitarbeiterListPageModel(IDatabaseService dataService) : base(dataService, false) { }

        /// <summary>
        /// The getter and setter reach the shared base field, so a list holds one callback,
        /// whichever name set it last.
        /// </summary>
        public Command<List<IEntity>> MitarbeitersSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }
    }

    public class MaschineListPageModel : ListPageModel<ResourceMaschine>
    {
        /// <summary>
        /// Grouped lists are sorted by upper-cased first letter and then by name, with one section
        /// per letter.
        /// </summary>
        public MaschineListPageModel(IDatabaseService dataService) : base(dataService, true) { }

        public Command<List<IEntity>> MaschinenSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }
    }

    public class VerfahrenListPageModel : ListPageModel<ResourceVerfahren>
    {
        public VerfahrenListPageModel(IDatabaseService dataService) : base(dataService, true) { }

        public Command<List<IEntity>> VerfahrensSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }
    }

    public class DuengerListPageModel : ListPageModel<ResourceDuenger>
    {
        public DuengerListPageModel(IDatabaseService dataService) : base(dataService, true) { }

        public Command<List<IEntity>> DuengerSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }
    }

    public class PSMListPageModel : ListPageModel<ResourcePSM>
    {
        public PSMListPageModel(IDatabaseService dataService) : base(dataService, true) { }

        public Command<List<IEntity>> PSMsSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }
    }

    public class SchaedlingListPageModel : ListPageModel<ResourceSchaderreger>
    {
        public SchaedlingListPageModel(IDatabaseService dataService) : base(dataService, true) { }

        public Command<List<IEntity>> SchaedlingeSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }
    }

    public class UnterlagenListPageModel : ListPageModel<ResourceUnterlage>
    {
        public UnterlagenListPageModel(IDatabaseService dataService) : base(dataService, true) { }

        public Command<List<IEntity>> UnterlagenSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }
    }

    public class QualitaetListPageModel : ListPageModel<ResourceQualitaet>
    {
        /// <summary>
        /// Qualities, regulations, usage forms and animals are flat lists like the employees.
        /// </summary>
        public QualitaetListPageModel(IDatabaseService dataService) : base(dataService, false) { }

        public Command<List<IEntity>> QualitaetenSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }
    }

    public class RegulierungListPageModel : ListPageModel<ResourceRegulierung>
    {
        public RegulierungListPageModel(IDatabaseService dataService) : base(dataService, false) { }

        public Command<List<IEntity>> RegulierungenSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }
    }

    public class NutzformListPageModel : ListPageModel<ResourceNutzform>
    {
        public NutzformListPageModel(IDatabaseService dataService) : base(dataService, false) { }

        public Command<List<IEntity>> NutzformenSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }
    }

    public class TiereListPageModel : ListPageModel<ResourceTiere>
    {
        public TiereListPageModel(IDatabaseService dataService) : base(dataService, false) { }

        public Command<List<IEntity>> TiereSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }
    }

    /// <summary>
    /// Crops of the Art given in ArtFilter (the Art of the chosen field); all crops without one.
    /// </summary>
    public class KulturListPageModel : ListPageModel<ResourceKultur>
    {
        public KulturListPageModel(IDatabaseService dataService) : base(dataService, true) { }

        public Command<List<IEntity>> KulturenSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }

        /// <summary>
        /// Compared exactly with item.Art. A null or empty filter shows every crop.
        /// </summary>
        public string ArtFilter { get; set; }

        protected override bool Show(ResourceKultur item)
        {
            return string.IsNullOrEmpty(ArtFilter) || item.Art == ArtFilter;
        }
    }

    /// <summary>
    /// Varieties of the crop named in KulturFilter; all varieties without one.
    /// </summary>
    public class SortenListPageModel : ListPageModel<ResourceSorte>
    {
        /// <summary>
        /// Varieties are listed flat, unlike crops.
        /// </summary>
        public SortenListPageModel(IDatabaseService dataService) : base(dataService, false) { }

        public Command<List<IEntity>> SortenSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }

        public string KulturFilter { get; set; }

        protected override bool Show(ResourceSorte item)
        {
            // Exact, case-sensitive match on the crop name; changes apply on the next ReloadData.
            return string.IsNullOrEmpty(KulturFilter) || item.Kultur == KulturFilter;
        }
    }
}
