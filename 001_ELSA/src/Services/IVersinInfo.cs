/*
 * Exposes read-only string properties for the app version and build code.
 */
namespace ELSA.Services
{
    public interface IVersinInfo
	{
		string AppVersion { get; }
		string BuildCode { get; }
	}
}
