/*
 * Declares pushing a page together with its page model, and popping one.
 */
using ELSA.PageModels;
using Xamarin.Forms;

namespace ELSA.Pages
{
    public interface IRootNavigation
    {
        void PushPage(Page page, BasePageModel model);
        void PopPage();
    }
}
