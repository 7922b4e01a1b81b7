/*
 * Declares one method that takes text to copy to the pasteboard.
 */
using ELSA.Entities;

namespace ELSA.Services
{
    public interface IPasteboardService
    {
        void CopyToPasteBoard(string text);
    }
}
