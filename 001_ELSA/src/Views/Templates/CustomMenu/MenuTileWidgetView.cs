/*
 * Builds a menu tile from a MenuTile: a background image filling the tile, a centred icon and a
 * bold caption near the bottom. All three sit in a RelativeLayout and are placed by constraints
 * evaluated against the layout's current size. Font size, icon width factor and caption offset
 * depend on whether the device is a tablet or a phone. The icon's horizontal position reads its
 * own current width, so a handler runs layout again whenever the icon's size changes.
 */
using System;
using Xamarin.Forms;

namespace ELSA.Views.Templates.CustomMenu
{
	public class MenuTileWidgetView : ContentView
	{
		public MenuTileWidgetView(MenuTile square) : base()
		{
			var layout = new RelativeLayout()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};

			// All three stay zero on other idioms, which gives a zero-sized icon and a caption
			// placed exactly at the bottom edge.
			var fontSize = 0.0;
			var widthFactor = 0.0;
			var labelOffset = 0.0;
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				fontSize = Device.GetNamedSize(NamedSize.Large, typeof(Xamarin.Forms.Label));
				widthFactor = 0.2;
				labelOffset = 50;
			}
			if (Device.Idiom == TargetIdiom.Phone)
			{
				fontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
				widthFactor = 0.3;
				labelOffset = 20;
			}

			var backgroundImage = new Image()
			{
				Source = new FileImageSource()
				{
					File = square.BackgroundImage,
				},
				Aspect = Aspect.AspectFill,
				InputTransparent = false
			};
			// Special size for this image can be set here
			layout.Children.Add(backgroundImage,
								Constraint.Constant(0),
								Constraint.Constant(0),
								Constraint.RelativeToParent((parent) =>
				                {
				                    // Width and height track the parent, so the image covers the
				                    // whole tile; AspectFill crops rather than leaving bars.
				                    return parent.Width;
				                }),
			                    Constraint.RelativeToParent((parent) =>
				                {
				                    return parent.Height;
				                })
			                );
			
			var iconImage = new Image()
			{
				Source = new FileImageSource()
				{
					File = square.IconImage
				},
				InputTransparent = true,
				Aspect = Aspect.AspectFit,
				// Special size for icon image can be set here
				WidthRequest = 100,
				HeightRequest = 100,
			};

			// The constraint width and height replace the 100 request. For example, on a phone in
			// a 300-wide tile the icon is 90 by 90, x is 150 - 45 = 105, and its top sits a
			// quarter of the way down.
			layout.Children.Add(iconImage,
				Constraint.RelativeToParent((parent) =>
				{
					// iconImage.Width is the last laid-out width, -1 before the first layout, so
					// the first pass can place the icon off-centre until SizeChanged triggers
					// another layout.
					return parent.Width / 2 - iconImage.Width / 2;
				}),
				Constraint.RelativeToParent((parent) =>
				{
					return parent.Height * 0.25;
				}),
				Constraint.RelativeToParent((parent) =>
				{
					return parent.Width * widthFactor;
				}),
				Constraint.RelativeToParent((parent) =>
				{
					return parent.Width * widthFactor;
				})
			);

			iconImage.SizeChanged += (object sender, EventArgs e) =>
			{
				// ForceLayout re-evaluates every constraint, so x is recomputed from the icon's
				// new width.
				layout.ForceLayout();
			};

			// The width and height constraints below replace these size requests.
			var label = new Label()
			{
				Text = square.Text,
				TextColor = Entities.Helper.ThemeManager.Instance.ThemeLabelTextColor,
				XAlign = TextAlignment.Center,
				InputTransparent = false,
				FontAttributes = FontAttributes.Bold,
				FontSize = fontSize,
				WidthRequest = 50,
				HeightRequest = 10
			};

			// The label top sits labelOffset above the bottom edge (50 on tablet, 20 on
			// phone). Its height equals the parent height, so it runs past the tile bottom.
			layout.Children.Add(label,
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) =>
				{
					return parent.Height - labelOffset;
				}),
				Constraint.RelativeToParent((parent) =>
				{
					// Full tile width lets the centred text line up with the tile's middle.
					return parent.Width;
				}),
				Constraint.RelativeToParent((parent) =>
				{
					return parent.Height;
				})
			);

			this.Content = layout;
		}
	}
} 
