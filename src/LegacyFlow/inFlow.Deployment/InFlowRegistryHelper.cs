/*
 * Reads one value of a named database profile under the inFlow key in the local machine's
 * registry, falling back to a caller-supplied default.
 */
namespace inFlow.Deployment
{
    using Microsoft.Win32;

    /// <summary>
    /// 	Reads inFlow's settings from HKEY_LOCAL_MACHINE\SOFTWARE\inFlow Inventory.
    /// </summary>
    public static class InFlowRegistryHelper
    {
        private const string InFlowKey = @"SOFTWARE\inFlow Inventory";

        public static string GetLocalMachineWithDatabaseProfileValue(string databaseProfile, string key, string defaultValue)
        {
            using (var profileKey = Registry.LocalMachine.OpenSubKey($@"{InFlowKey}\{databaseProfile}"))
            {
                // A missing profile key and a missing value both give defaultValue; any stored
                // value comes back as its string form.
                return profileKey?.GetValue(key)?.ToString() ?? defaultValue;
            }
        }
    }
}
