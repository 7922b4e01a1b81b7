/*
 * Maps each row of the SQLite table maschine to an object with an auto-incremented key and a name.
 * It adds a one-letter sort key derived from Name and a selection flag for list display. Setting
 * the flag to a different value raises PropertyChanged via OnPropertyChanged, and ToggleSelection
 * flips the current value.
 */
using System;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using System.ComponentModel;

namespace ELSA.Entities
{
    [Table("maschine")]
    public class ResourceMaschine : IEntity, ISelectableEntity, INotifyPropertyChanged
    {
        #region Private Members

        bool _isSelected;

        #endregion

        #region Public Properties

        [PrimaryKey, AutoIncrement, Column("rw")]
        public int ID { get; set; }

        [Column("name")]
        public string Name { get; set; }

        public string NameSort
        {
            get
            {
                // Null, empty or whitespace names give "?"; otherwise the first character
                // upper-cased, so "pflug" gives "P".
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
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public void ToggleSelection()
        {
            // Goes through the Selected setter rather than the field, so the change notification
            // is raised.
            Selected = !_isSelected;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps the null check and the call on the same delegate even if
            // subscribers change in between.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
