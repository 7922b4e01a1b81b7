/*
 * Maps each row of the SQLite table mitarbeiter to an object with an auto-incremented key, a name
 * and a reserve column. It carries an unmapped selection flag for list display. The flag's setter
 * raises PropertyChanged through OnPropertyChanged only when the value actually changes, and
 * ToggleSelection inverts it.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using System.ComponentModel;

namespace ELSA.Entities
{
    [Table("mitarbeiter")]
    public class ResourceMitarbeiter : IEntity, ISelectableEntity, INotifyPropertyChanged
    {
        #region Private Members

        bool _isSelected;

        #endregion


        #region INotification Stuff

        public virtual event PropertyChangedEventHandler PropertyChanged;

        [Ignore]
        public bool Selected
        {
            get { return _isSelected; }
            set
            {
                // Equal values are ignored, so no notification is raised when nothing changed.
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

        #endregion

        /// <summary>
        /// A public parameterless constructor lets the SQLite mapping create instances when it
        /// reads rows.
        /// </summary>
        public ResourceMitarbeiter()
        {
        }

        #region Public Properties

        /// <summary>
        /// AutoIncrement leaves the key to SQLite, which fills it in on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("rw")]
        public int ID { get; set; }

        [Column("name")]
        public string Name { get; set; }

        [Column("reserve")]
        public string Reserve { get; set; }

        #endregion

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Reading the event into a local before testing it avoids calling a delegate that
            // became null after the check.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
