using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using ELSA.Entities;
using ELSA.Entities.Helper;
using ELSA.Services;

namespace ELSA.PageModels
{
    /// <summary>
    /// Base of the list page models. The selection is kept by ID, so it is set before the first
    /// load and survives every ReloadData; it is reported through the opener's command.
    /// </summary>
    public abstract class ListPageModel : BasePageModel
    {
        protected IDatabaseService _dataService;
        protected List<ISelectableEntity> _items = new List<ISelectableEntity>();
        protected Command<List<IEntity>> _itemsSelected;
        List<int> _selectedIds = new List<int>();

        /// <summary>
        /// Without a database service the app's database is used.
        /// </summary>
        public ListPageModel(IDatabaseService dataService) : base()
        {
            _dataService = dataService ?? ((App)Application.Current).Database;
        }

        public bool AllowsMultiSelection { get; set; }

        public IEnumerable Items { get; protected set; }

        public abstract void ReloadData();

        public virtual bool ShouldSelectItem(IEntity item)
        {
            return true;
        }

        /// <summary>
        /// Single selection: the tapped item becomes the only one. Multiple: it is toggled.
        /// </summary>
        public virtual void ItemSelected(IEntity item)
        {
            if (!AllowsMultiSelection)
            {
                _selectedIds.Clear();
                _selectedIds.Add(item.ID);
            }
            else if (!_selectedIds.Remove(item.ID))
            {
                _selectedIds.Add(item.ID);
            }
            MarkSelected();
        }

        public virtual void NotifySelectedItemsChanged()
        {
            if (_itemsSelected != null)
            {
                _itemsSelected.Execute(_items.Where(i => i.Selected).Cast<IEntity>().ToList());
            }
        }

        public void SetSelectedItems(List<IEntity> items)
        {
            _selectedIds = items.Select(i => i.ID).ToList();
            MarkSelected();
        }

        protected void MarkSelected()
        {
            foreach (var item in _items)
            {
                item.Selected = _selectedIds.Contains(item.ID);
            }
        }
    }

    /// <summary>
    /// List of all T rows that Show lets through; grouped lists are sorted by name and grouped
    /// under GroupKey, by default the upper-cased first letter ("?" for a blank name).
    /// </summary>
    public abstract class ListPageModel<T> : ListPageModel where T : class, ISelectableEntity
    {
        bool _grouped;

        public ListPageModel(IDatabaseService dataService, bool grouped) : base(dataService)
        {
            _grouped = grouped;
        }

        protected virtual bool Show(T item)
        {
            return true;
        }

        protected virtual string GroupKey(T item)
        {
            return string.IsNullOrWhiteSpace(item.Name) ? "?" : item.Name.Substring(0, 1).ToUpper();
        }

        public override void ReloadData()
        {
            var items = _dataService.GetItems<T>().Where(Show).ToList();
            if (_grouped)
            {
                items = items.OrderBy(GroupKey).ThenBy(i => i.Name).ToList();
                Items = items.GroupBy(GroupKey).Select(g => new Grouping<string, T>(g.Key, g)).ToList();
            }
            else
            {
                Items = items;
            }
            _items = new List<ISelectableEntity>(items);
            MarkSelected();
        }

        public T GetFirstSelected()
        {
            return (T)_items.FirstOrDefault(i => i.Selected);
        }
    }
}
