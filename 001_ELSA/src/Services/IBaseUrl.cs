/*
 * Declares one parameterless Get method that returns a string.
 */
namespace ELSA.Services
{
    public interface IBaseUrl
    {
        string Get();
    }
}
