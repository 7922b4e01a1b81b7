/*
 * Maps one pest onto a row of the schaderreger table, with its name and unit. It adds an in-memory
 * selection flag that list pages toggle and observe through PropertyChanged.
 */
using SQLite.Net.Attributes;
using System.ComponentModel;

namespace ELSA.Entities
{
    /// <summary>
    /// Pest row in the "schaderreger" table. Selected is list state only.
    /// </summary>
    [Table("schaderreger")]
    public class ResourceSchaderreger : IEntity, ISelectableEntity, INotifyPropertyChanged
    {
        #region Private Members

        bool _isSelected;

        #endregion

        #region Public Properties

        /// <summary>
        /// The key sits in column rw and is generated by SQLite on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("rw")]
        public int ID { get; set; }

        [Column("name")]
        public string Name { get; set; }

        [Column("einheit")]
        public string Einheit { get; set; }

        #endregion

        #region INotification Stuff

        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Ignore means the flag is never stored, so each read of the table yields unselected rows.
        /// </summary>
        [Ignore]
        public bool Selected
        {
            get { return _isSelected; }
            set
            {
                // Repeating the current value is ignored, so no event fires.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public void ToggleSelection()
        {
            Selected = !_isSelected;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied first so a subscriber removed after the check cannot be
            // called as null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
