/*
 * Registers a renderer for every SwitchCell that keeps the base SwitchCellRenderer behaviour; its
 * constructor only calls the base constructor.
 */
using Android.Content;
using Android.Widget;
using ELSA.Entities.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly: ExportCell(typeof(SwitchCell), typeof(ELSA.Renderer.ELSASwitchCellRenderer))]

namespace ELSA.Renderer
{
    public class ELSASwitchCellRenderer : SwitchCellRenderer
    {

        public ELSASwitchCellRenderer() : base()
        {
        }
    }
}
