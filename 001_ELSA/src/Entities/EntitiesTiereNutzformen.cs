/*
 * Maps rows of the SQLite tables "tiere" and "nutzungsform" to two entity classes that share the
 * same selection logic. ID, Name and, for animals, Kategorie are stored columns. NameSort and
 * Selected are marked Ignore, so they are computed or held in memory only and never written to the
 * database. Changing the selection flips an in-memory flag and notifies subscribers through
 * PropertyChanged.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using SQLite.Net;
using SQLite.Net.Attributes;

namespace ELSA.Entities {
    [Table("tiere")]
    public class ResourceTiere : IEntity, ISelectableEntity, INotifyPropertyChanged
    {

        public ResourceTiere() {
        }

		/// <summary>
		/// Auto-incremented primary key, stored in the column "rw".
		/// </summary>
		[PrimaryKey, AutoIncrement, Column("rw")]
        public int ID { get; set; }

		[Column("ta")]
		public string Name { get; set; }

		[Column("kat")]
		public string Kategorie    { get; set; }

        /// <summary>
        /// Returns the uppercased first character of Name, so "rind" gives "R". A null, empty or
        /// whitespace-only Name gives "?".
        /// </summary>
        [Ignore]
        public string NameSort
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Name) || Name.Length == 0) { return "?"; }
                return this.Name[0].ToString().ToUpper();
            }
        }

        #region INotifyPropertyChanged implementation

        public virtual event PropertyChangedEventHandler PropertyChanged;

        private bool _isSelected = false;

        [Ignore]
        public bool Selected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Assigning the current value raises nothing. A real change raises PropertyChanged
                // under the property name "Name".
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Goes through the Selected setter, so each toggle raises the change notification.
        /// </summary>
        public void ToggleSelection()
        {
            Selected = !_isSelected;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the call does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }


	/// <summary>
	/// Same pattern as ResourceTiere for the table "nutzungsform", but without a category column.
	/// </summary>
	[Table("nutzungsform")]
    public class ResourceNutzform : IEntity, ISelectableEntity, INotifyPropertyChanged
    {
		
		public ResourceNutzform()
		{
		}

		[PrimaryKey, AutoIncrement, Column("rw")]
        public int ID { get; set; }

		[Column("name")]
        public string Name { get; set; }

		/// <summary>
		/// Follows the same rule as ResourceTiere.NameSort: the uppercased first letter, or "?"
		/// when Name is blank.
		/// </summary>
		[Ignore]
        public string NameSort
        {
            get
            {
                if ( string.IsNullOrWhiteSpace( Name ) || Name.Length == 0 ) { return "?"; }
                return this.Name[0].ToString().ToUpper();
            }
        }

        #region INotifyPropertyChanged implementation

        public virtual event PropertyChangedEventHandler PropertyChanged;

        private bool _isSelected = false;

        [Ignore]
        public bool Selected
        {
            get
            {
                return _isSelected;
            }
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
            Selected = !_isSelected;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
 
    }

}
