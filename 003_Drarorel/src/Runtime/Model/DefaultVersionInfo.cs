/*
 * Version info with a single slot left at zero, so GetCurrentVersion returns 0; GetVersions
 * returns that same array, not a copy.
 */
namespace Drarorel.Runtime.Model
{
	using System;

	using Drarorel.Serialization;
	using Drarorel.Utilities;

	public sealed class DefaultVersionInfo : IVersionInfo
	{
		private readonly Int32[] versions = new Int32[1];

		public DefaultVersionInfo()
		{
		}

		public Int32[] GetVersions()
		{
			return this.versions;
		}

		public Int32 GetCurrentVersion()
		{
			return this.versions[0];
		}
	}
}
