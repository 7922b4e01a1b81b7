using System.Collections.Generic;
using Xamarin.Forms;

using ELSA.Entities;
using ELSA.Services;

namespace ELSA.PageModels
{
    /// <summary>
    /// Fields grouped by their Art ("Ackerland", "Grünland", "Weinland"). A TypeFilter shows only
    /// that kind, or every other kind with InverseTypeFilter; the status filter hides the
    /// conventional ("K") fields.
    /// </summary>
    public class SchlagListPageModel : ListPageModel<ResourceSchlag>
    {
        public enum SchlagType { Acker, Gruenland, Wein }

        static readonly string[] Arten = { "Ackerland", "Grünland", "Weinland" };

        public SchlagListPageModel(IDatabaseService dataService) : base(dataService, true) { }

        public SchlagType? TypeFilter { get; set; }

        public bool InverseTypeFilter { get; set; }

        public bool EnableFilter { get; set; }

        public bool EnableStatusFilter { get; set; }

        public Command<List<IEntity>> SchlaegeSelected { get { return _itemsSelected; } set { _itemsSelected = value; } }

        /// <summary>
        /// Gets the first selected field, after SchlaegeSelected.
        /// </summary>
        public Command<IEntity> SchlagSelected { get; set; }

        protected override bool Show(ResourceSchlag item)
        {
            return (TypeFilter == null || (item.Art == Arten[(int)TypeFilter]) != InverseTypeFilter)
                && !(EnableStatusFilter && item.Status == "K");
        }

        protected override string GroupKey(ResourceSchlag item)
        {
            return item.Art;
        }

        public override void NotifySelectedItemsChanged()
        {
            base.NotifySelectedItemsChanged();
            if (SchlagSelected != null)
            {
                SchlagSelected.Execute(GetFirstSelected());
            }
        }
    }
}
