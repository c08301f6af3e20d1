using System.IO;

namespace VelvoTec.Utilities
{
    /// <summary>
    /// Checks license.cfg in the shared license folder.
    /// </summary>
    public static class LicenseChecker
    {
        private static bool? _cachedResult;

        /// <summary>
        /// Checks once, then answers from the first result.
        /// </summary>
        public static bool IsLicenseValidCached()
        {
            if (_cachedResult == null)
            {
                _cachedResult = IsLicenseValid();
            }
            return _cachedResult.Value;
        }

        /// <summary>
        /// No license file is not valid.
        /// </summary>
        public static bool IsLicenseValid()
        {
            string path = Path.Combine(SharedProfileStorage.GetSharedLicensePath(), "license.cfg");
            if (!File.Exists(path))
            {
                return false;
            }
            var license = new com.velvotec.license.License(path, SharedProfileStorage.ToolName);
            bool ok = license.checklicenseKeyOK();
            DebugLogger.Log($"LicenseChecker: {license.getCheckMessage()}");
            return ok;
        }
    }
}
