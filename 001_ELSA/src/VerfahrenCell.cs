/*
 * Builds a list cell that shows a process name with a checked or unchecked icon and, when the
 * bound item lists machines, a grey machine line beneath it. Init builds the whole view tree once,
 * taking fonts, widths, paddings and both row heights from AndroidDeviceHelper according to phone
 * or tablet idiom. When an item is bound, OnBindingContextChanged hands it to the view so the Name
 * and Maschinen bindings resolve, then picks the row height and decides whether to attach the
 * machine line. UpdateView shows exactly one of the two icons according to Selected.
 */
using Xamarin.Forms;
using ELSA.Entities;
using ELSA.Entities.Helper;

namespace ELSA
{
	public class VerfahrenCell : Views.SelectionCell
	{
		Label _machineLabel;
		Label _verfahrenLabel;
		Image _checkImage;
		Image _uncheckedImage;

		/// <summary>
		/// Both heights are set in Init per idiom and used in OnBindingContextChanged: the first
		/// for items without machines, the second for items with them.
		/// </summary>
		int _verfahrenCellHeight;
		int _verfahrenMachineCellHeight;

		/// <summary>
		/// Kept as a field because it is built in Init but added to layout only later, once the
		/// bound item is known to have machines.
		/// </summary>
		StackLayout machineLayout;
		StackLayout layout;
		Label machineTitleLabel;

		public VerfahrenCell ()
		{
			Init();
		}

		void Init()
		{
		double smallFont = 0.0;
		double mediumFont = 0.0;
			double widthMachine = 0.0;
			double widthMachineTotal = 0.0;
			double imageSize = 0.0;
            Thickness checkImagePadding = 0.0;
            Thickness machinePadding = 0.0;
            Thickness stackPadding = 0.0;

			// Only phone and tablet set values; on any other idiom every size, padding and row
			// height stays zero.
			if (Device.Idiom == TargetIdiom.Phone) 
			{
				smallFont = AndroidDeviceHelper.PhoneFontLabelSmall;
				mediumFont = 16.0;

				widthMachine = AndroidDeviceHelper.HundretFiftyWidthPhone;
				widthMachineTotal = AndroidDeviceHelper.ThreehundretWidthPhone;

				imageSize = AndroidDeviceHelper.TenIconSizePhone;
				machinePadding = AndroidDeviceHelper.ThirtyFourLeftPhonePadding;
				checkImagePadding = AndroidDeviceHelper.TwentyLeftPhonePadding;
				stackPadding = AndroidDeviceHelper.TwentyRightPhonePadding;

				_verfahrenCellHeight = AndroidDeviceHelper.ThirtyRowHeightPhone;
				_verfahrenMachineCellHeight = AndroidDeviceHelper.SeventyRowHeightPhone;
			}
			
			if (Device.Idiom == TargetIdiom.Tablet) 
			{
				smallFont = AndroidDeviceHelper.TabletFontLabelMedium;
				mediumFont = 24.0;

				widthMachine = AndroidDeviceHelper.HundretFiftyWidthTablet;
				widthMachineTotal = AndroidDeviceHelper.ThreehundretWidthTablet;

				imageSize = AndroidDeviceHelper.TenIconSizeTablet;
				machinePadding = AndroidDeviceHelper.ThirtyFourLeftTabletPadding;
				checkImagePadding = AndroidDeviceHelper.TwentyLeftTabletPadding;
				stackPadding = AndroidDeviceHelper.TwentyRightTabletPadding;

				_verfahrenCellHeight = AndroidDeviceHelper.ThirtyRowHeightTablet;
				_verfahrenMachineCellHeight = AndroidDeviceHelper.SeventyRowHeightTablet;
			}

			_verfahrenLabel = new Label 
			{
				HorizontalOptions = LayoutOptions.Start,
				FontSize = smallFont,
				YAlign = TextAlignment.Center
			};
			// This replaces the smallFont set in the initializer, so the label ends up with
			// mediumFont; the machine label below is handled the same way.
			_verfahrenLabel.FontSize = mediumFont;

			_verfahrenLabel.SetBinding (Label.TextProperty, new Binding ("Name"));

			_machineLabel = new Label
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				FontSize = smallFont,
				TextColor = Color.FromRgb(176, 176, 176),
				YAlign = TextAlignment.Start,
				WidthRequest = widthMachineTotal
			};
			_machineLabel.FontSize = mediumFont;


			_machineLabel.SetBinding (Label.TextProperty, new Binding ("Maschinen"));
            
			_checkImage = new Image { Aspect = Aspect.AspectFit };
			_checkImage.WidthRequest = imageSize;
			_checkImage.HeightRequest = imageSize;
			// The checked icon's file name is "moon" followed by the current theme's icon suffix,
			// so it follows the theme, while the unchecked icon is fixed.
			_checkImage.Source = ImageSource.FromFile("moon" + ThemeManager.Instance.ThemeIcons);

			_uncheckedImage = new Image { Aspect = Aspect.AspectFit };
			_uncheckedImage.WidthRequest = imageSize;
			_uncheckedImage.HeightRequest = imageSize;
			_uncheckedImage.Source = ImageSource.FromFile("uncheck");

			machineLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = machinePadding,
				Children = 
				{
					_machineLabel
				}
			};
			
			var nameStack = new StackLayout 
			{
				Orientation = StackOrientation.Vertical,
				Children =
				{
					new StackLayout 
					{
						Orientation = StackOrientation.Horizontal,
						VerticalOptions = LayoutOptions.FillAndExpand,
						Children =
						{
							_verfahrenLabel
						}
					}
				}
			};

			// Both icons sit before the name; UpdateView hides one of them, so only one is shown
			// at a time.
			var imageStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = checkImagePadding,
				Children =
				{
					_checkImage,
					_uncheckedImage,
					nameStack
				}
			};

			layout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = stackPadding,
				Children =
				{
					imageStack
				}
			};

			this.View = layout;
		}

		protected override void UpdateView()
		{
			var resourceVerfahren = (ResourceVerfahren)this.BindingContext;
			// The cast requires the binding context to be a ResourceVerfahren; the two
			// visibilities are always opposite, so exactly one icon appears.
			_checkImage.IsVisible = resourceVerfahren.Selected;
			_uncheckedImage.IsVisible = !resourceVerfahren.Selected;
		}

		protected void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
			UpdateView();
        }

		protected override void OnBindingContextChanged()
		{
			// The view gets the context before the base call so its Name and Maschinen bindings
			// resolve against the bound item.
			View.BindingContext = BindingContext;
			base.OnBindingContextChanged();

			// Null, empty or whitespace Maschinen counts as no machines, so the short row is used
			// and the name is centred vertically. Otherwise the taller row is used and the machine
			// line is added below the icon and name row.
			if (string.IsNullOrWhiteSpace(((ResourceVerfahren)this.BindingContext).Maschinen))
			{
				Height = _verfahrenCellHeight;
				_verfahrenLabel.VerticalOptions = LayoutOptions.Center;
			}
			else
			{
				this.Height = _verfahrenMachineCellHeight;
				layout.Children.Add (machineLayout);
			}
		}
	}
}
