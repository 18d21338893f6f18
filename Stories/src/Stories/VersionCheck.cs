using System;

namespace Stories
{

	public static class VersionCheck
	{
		/// <summary>
		/// Check if the version is equal or greater
		/// </summary>
		/// <returns>
		/// Returns True or False.
		/// </returns>
		/// <param name="currentVersion">Current version</param>
		/// <param name="requiredVersion">Required version</param>
		public static bool IsCurrentVersionValid(string currentVersion, string requiredVersion)
		{
			// Throws on null or malformed strings.
			Version current = new Version(currentVersion);
			Version required = new Version(requiredVersion);

			// The comparison is numeric, so "1.10" is newer than "1.9". "1.2" sorts before
			// "1.2.0", because missing parts count as lower.
			int versionCheck = current.CompareTo(required);
			bool check = (versionCheck >= 0) ? true : false;
			return check;
		}

	}
}
