namespace ELSA.Views
{
	using System.ComponentModel;
	using ELSA.Entities;
	using ELSA.Entities.Helper;
	using Xamarin.Forms;
	
	/// <summary>
	/// Shows the bound item's name, prefixed with "+ " while it is selected, and refreshes whenever
	/// the item raises a property change.
	/// </summary>
	public class SelectionCell : ItemCell
	{
		// The item whose changes the cell follows, so a cell bound to another item lets it go.
		INotifyPropertyChanged _item;

		public SelectionCell() : base("Name")
		{
		}

		protected override void OnBindingContextChanged()
		{
			if (_item != null)
				_item.PropertyChanged -= HandlePropertyChanged;
			_item = BindingContext as INotifyPropertyChanged;
			// A context that does not implement INotifyPropertyChanged, or is null, is skipped
			// here.
			try
			{
				_item.PropertyChanged += HandlePropertyChanged;
			}
			catch
			{
			}

			UpdateView();
		}

		void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateView();
		}

		protected virtual void UpdateView()
		{
			// A binding context that is not an ISelectableEntity, or null, leaves the row as it is.
			var item = BindingContext as ISelectableEntity;
			if (item == null)
				return;
			if (item.Selected)
				_label.Text = "+ " + item.Name;
			else
				_label.Text = item.Name;
		}
	}
}
