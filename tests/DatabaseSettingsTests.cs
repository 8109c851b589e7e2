/*
 * Checks the connection string and timeouts that DatabaseSettingsRepositoryRegistry builds from a
 * profile under the inFlow registry key. xUnit creates a new instance for each test and calls
 * Dispose after it, so no test sees values that another test wrote.
 */
namespace inFlow.Deployment.Tests
{
    using System;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// 	Reads a test profile that each test writes to the registry and removes afterwards.
    /// </summary>
    public class DatabaseSettingsTests : IDisposable
    {
        private const string Profile = "RestoreUI.Tests";
        /// <summary>
        /// Registry.SetValue needs the full path including the hive name, and it creates the key if
        /// it is missing.
        /// </summary>
        private const string ProfileKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\inFlow Inventory\" + Profile;

        public void Dispose()
        {
            // Passing false means no exception is thrown when the key was never created, as in the
            // tests that write nothing.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\inFlow Inventory\" + Profile, false);
        }

        [Fact]
        public void ConnectionStringIsBuiltFromTheProfileInTheRegistry()
        {
            Registry.SetValue(ProfileKey, "Hostname", "db01");
            Registry.SetValue(ProfileKey, "Server", "SHOP");
            Registry.SetValue(ProfileKey, "Database", "Stock");

            Assert.Equal(@"Data Source=db01\SHOP;Initial Catalog=Stock;Integrated Security=True;Connect Timeout=10",
                new DatabaseSettingsRepositoryRegistry(Profile).ConnectionString);
        }

        [Fact]
        public void MissingRegistryValuesGiveTheDefaultsAndAnEmptyServerTheHostAlone()
        {
            // Nothing has been written to the profile yet, so every part of this string comes from
            // the defaults.
            Assert.Equal(@"Data Source=.\INFLOWSQL;Initial Catalog=inFlow;Integrated Security=True;Connect Timeout=10",
                new DatabaseSettingsRepositoryRegistry(Profile).ConnectionString);

            Registry.SetValue(ProfileKey, "Hostname", "db01");
            // An empty Server value is expected to drop the backslash and instance name, leaving
            // "db01" alone as the data source.
            Registry.SetValue(ProfileKey, "Server", "");

            Assert.StartsWith("Data Source=db01;Initial Catalog=inFlow;", new DatabaseSettingsRepositoryRegistry(Profile).ConnectionString);
        }

        [Fact]
        public void TimeoutAppSettingThatIsNotANumberGivesTheDefault()
        {
            var settings = new DatabaseSettingsRepositoryRegistry(Profile);

            Assert.Equal(DatabaseSettingsRepositoryRegistry.DefaultBulkConnectionTimeout, settings.BulkConnectionTimeout);
            Assert.Equal(60, settings.BackupConnectionTimeout);
        }
    }
}
