/*
 * Declares loading a file by name and returning its contents as a string.
 */
namespace ELSA.Services
{
    public interface IFileAccess
    {
        string LoadHtmlFile(string fileName);
    }
}
