using Android.Text;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly: ExportRenderer(typeof(Label), typeof(ELSA.Renderer.ELSALabelRenderer))]

namespace ELSA.Renderer
{
    public class ELSALabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // The handler is added once, for the first element; a new element reuses it.
            if (Control != null && e.OldElement == null)
            {
                // this is the line that does the trick
                Control.LayoutChange += (object sender, Android.Views.View.LayoutChangeEventArgs args) =>
                {
                    Control.Ellipsize = TextUtils.TruncateAt.End;
                    // Integer division floors the value. Example: 100 px of height with 40 px
                    // lines gives 2 lines. A height of zero gives zero lines.
                    Control.SetMaxLines((args.Bottom - args.Top) / Control.LineHeight);
                };
            }
        }
    }
}
