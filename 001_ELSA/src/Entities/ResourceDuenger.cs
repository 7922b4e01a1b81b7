/*
 * Maps each row of the SQLite table duenger to an object with an auto-incremented key, a name and
 * an einheit column. It also adds two unmapped members for list display: a one-letter sort key
 * derived from Name and a selection flag. Setting the flag to a new value raises PropertyChanged
 * through OnPropertyChanged, and ToggleSelection flips the current flag.
 */
using System;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using System.ComponentModel;

namespace ELSA.Entities
{
    [Table("duenger")]
    public class ResourceDuenger : IEntity, ISelectableEntity, INotifyPropertyChanged
    {
        #region Private Members

        bool _isSelected;

        #endregion

        #region Public Properties

        /// <summary>
        /// SQLite assigns the key on insert because of AutoIncrement, so a new object keeps ID 0
        /// until it is stored.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("rw")]
        public int ID { get; set; }

        [Column("name")]
        public string Name { get; set; }

        [Column("einheit")]
        public string Einheit { get; set; }

        [Ignore]
        public string NameSort
        {
            get 
            {
                // Null, empty or whitespace names group under "?"; otherwise the first character
                // is upper-cased, so "harnstoff" yields "H".
                if ((string.IsNullOrWhiteSpace(Name)) || (Name.Length == 0))
                {
                    return "?";
                }
                return Name[0].ToString().ToUpper();
            }
        }

        #endregion

        #region INotification Stuff

        public virtual event PropertyChangedEventHandler PropertyChanged;

        [Ignore]
        public bool Selected 
        {
            get{ return _isSelected; }
            set
            {
                // Only a real change raises a notification, so assigning the current value again
                // stays silent.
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
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
