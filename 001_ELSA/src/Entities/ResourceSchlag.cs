using SQLite.Net.Attributes;
using System.ComponentModel;

namespace ELSA.Entities
{
    /// <summary>
    /// Field row in the "schlag" table. One field (Ident) can have several rows, one per crop
    /// (Rang). Art is the field kind as the list groups it: "Ackerland", "Grünland" or "Weinland".
    /// Status is the organic state "A", "U" or "K". Selected is kept in memory only.
    /// </summary>
    [Table("schlag")]
    public class ResourceSchlag : IEntity, ISelectableEntity, INotifyPropertyChanged
    {
        #region Private Members

        bool _isSelected;

        #endregion

        #region Public Properties

        [PrimaryKey, AutoIncrement, Column("rw")]
        public int ID { get; set; }

        [Column("ident")]
        public string Ident { get; set; }

        [Column("rang")]
        public int Rang { get; set; }

        [Column("name")]
        public string Name { get; set; }

        [Column("groesse")]
        public string Groesse { get; set; }

        [Column("kultur")]
        public string Kultur { get; set; }

        [Column("sorte")]
        public string Sorte { get; set; }

        [Column("art")]
        public string Art { get; set; }

        [Column("status")]
        public string Status { get; set; }

        #endregion

        /// <summary>
        /// A copy with ID 0, so saving it inserts a new row for the same field.
        /// </summary>
        public ResourceSchlag Clone()
        {
            return new ResourceSchlag { Ident = Ident, Rang = Rang, Name = Name, Groesse = Groesse,
                Kultur = Kultur, Sorte = Sorte, Art = Art, Status = Status };
        }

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
