/*
 * Declares one parameterless method returning a device identifier string.
 */
namespace ELSA.Services
{
    public interface IDeviceService
    {
        string GetIdentifier();
    }
}
