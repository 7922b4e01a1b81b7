/*
 * Maps each row of the SQLite table kultur to an object with an auto-incremented key and text
 * columns for the name, kuerzel, art, erueck and two reserve fields. Name is read from the column
 * kultur, not name. Two unmapped members serve list display: a one-letter sort key taken from
 * Name, and a selection flag whose setter raises PropertyChanged through OnPropertyChanged only
 * when the value changes.
 */
using System;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using System.ComponentModel;

namespace ELSA.Entities
{
    [Table("kultur")]
    public class ResourceKultur : IEntity, ISelectableEntity, INotifyPropertyChanged
    {
        #region Private Members

        bool _isSelected;

        #endregion

        #region Public Properties

        [PrimaryKey, AutoIncrement, Column("rw")]
        public int ID { get; set; }

        /// <summary>
        /// The property is called Name, but the column it maps to is kultur, so queries written
        /// against the table must use that column name.
        /// </summary>
        [Column("kultur")]
        public string Name { get; set; }

        [Column("kuerzel")]
        public string Kuerzel { get; set; }

        [Column("art")]
        public string Art { get; set; }

        [Column("erueck")]
        public string erueck { get; set; }

        [Column("reserve1")]
        public string Reserve1 { get; set; }

        [Column("reserve2")]
        public string Reserve2 { get; set; }

        [Ignore]
        public string NameSort
        {
            get
            {
                // Null, empty or whitespace names sort under "?"; otherwise the upper-cased first
                // character is used, so "weizen" yields "W".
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
                // Assigning the value it already has raises nothing.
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
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
