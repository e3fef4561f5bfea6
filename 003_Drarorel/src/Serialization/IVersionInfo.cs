/*
 * Reports the supported version numbers and the current version.
 */
namespace Drarorel.Serialization
{
    public interface IVersionInfo
    {
        int[] GetVersions();
        int GetCurrentVersion();
    }
}
