// Stands in for XLabs.Forms (XLabs.Forms.Controls) and XLabs.Ioc.
namespace XLabs.Forms.Controls
{
    public class ExtendedEntry : Xamarin.Forms.Entry
    {
    }
}

namespace XLabs.Ioc
{
    // Imported by the app but nothing from it is used; a type makes the namespace exist.
    internal static class NamespacePlaceholder
    {
    }
}
