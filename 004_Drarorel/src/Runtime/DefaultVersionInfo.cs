/*
 * Supplies a single version, zero; GetVersions returns its stored one-element array, whose first
 * entry is what GetCurrentVersion reports.
 */
namespace Drarorel.Runtime
{
    using Drarorel.Serialization;

    #region DefaultVersionInfo
    public sealed class DefaultVersionInfo : IVersionInfo
    {
        private readonly int[] versions = new int[1];

        public DefaultVersionInfo() { }

        public int[] GetVersions()
        { return versions; }

        public int GetCurrentVersion()
        { return versions[0]; }
    }
    #endregion
}
