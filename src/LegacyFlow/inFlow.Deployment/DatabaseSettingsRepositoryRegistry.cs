/*
 * Supplies database settings for one named profile by reading local-machine registry values under
 * that profile, passing a default for each key to the registry helper. The two long-running
 * timeouts come from the application's appSettings instead. Each registry-backed property calls
 * the helper on every access, while the timeouts are read once per instance and cached.
 * ConnectionString hands the instance back to DatabaseSettingsHelper, which reads only the host,
 * server, database and attach-file properties.
 */
namespace inFlow.Deployment
{
    using System;
	using System.Configuration;

    /// <summary>
    /// 	This repository encapsulates database settings 
    /// 	retrieved from the registry. I've separated the registry and XML repositories 
    /// 	so we can still unit test the settings based on a chosen implementation.
    /// </summary>
    public class DatabaseSettingsRepositoryRegistry : IBasicDatabaseSettingsRepository
    {
        #region Constants

        private const string DatabaseHostNameKey = "Hostname";
		private const string SqlPasswordKey = "SQLPwd";
        private const string ServerKey = "Server";
        private const string DatabaseKey = "Database";
        private const string DatabaseUserKey = "DatabaseUser";
        private const string CustomConnectionStringKey = "CustomConnectionString";
        private const string UseIntegratedSecurityKey = "UseIntegratedSecurity";

        public const int DefaultBulkConnectionTimeout = 300; // 5 * 60, 5 minutes
        public const int DefaultBackupConnectionTimeout = 1800; // 30 * 60, 30 minutes
        #endregion // Constants

        #region Member Variables

        public string DatabaseProfile { get; }
        /// <summary>
        /// Lazy defers the config read to the first access of BulkConnectionTimeout and keeps that
        /// value for the life of the instance, so later edits to the config file are not picked up.
        /// </summary>
        private readonly Lazy<int> _bulkConnectionTimeout = new Lazy<int>(() => ConfigurationFileHelper.Read(nameof(BulkConnectionTimeout), DefaultBulkConnectionTimeout));

        private readonly Lazy<int> _backupConnectionTimeout = new Lazy<int>(() => ConfigurationFileHelper.Read(nameof(BackupConnectionTimeout), DefaultBackupConnectionTimeout));

        #endregion // Member Variables

        public DatabaseSettingsRepositoryRegistry(string databaseProfile)
        {
            DatabaseProfile = databaseProfile;
        }

        #region IBasicDatabaseSettingsRepository Implementation

        public string DatabaseHostName => InFlowRegistryHelper.GetLocalMachineWithDatabaseProfileValue(
            DatabaseProfile, DatabaseHostNameKey, defaultValue: ".");

        public string Server => InFlowRegistryHelper.GetLocalMachineWithDatabaseProfileValue(
            DatabaseProfile, ServerKey, "INFLOWSQL");

        public string DatabaseName => InFlowRegistryHelper.GetLocalMachineWithDatabaseProfileValue(
            DatabaseProfile, DatabaseKey, "inFlow");

        /// <summary>
        /// Always null, so the built connection string never attaches a database file.
        /// </summary>
        public string AttachDbFilename => null;
        
        public string DatabaseUserName => InFlowRegistryHelper.GetLocalMachineWithDatabaseProfileValue(
            DatabaseProfile, DatabaseUserKey, "sa");

		public string SqlPassword => InFlowRegistryHelper.GetLocalMachineWithDatabaseProfileValue(
			DatabaseProfile, SqlPasswordKey, "<sql-password>");

        public string CustomConnectionString => InFlowRegistryHelper.GetLocalMachineWithDatabaseProfileValue(
            DatabaseProfile, CustomConnectionStringKey, null);

        public int BulkConnectionTimeout => _bulkConnectionTimeout.Value;

        public int BackupConnectionTimeout => _backupConnectionTimeout.Value;

        /// <summary>
        /// Fixed at true; ConnectionStringHelper sets integrated security itself and does not read
        /// the user name or password.
        /// </summary>
        public bool UseIntegratedSecurity => true;

        public string ConnectionString => DatabaseSettingsHelper.ConnectionStringHelper(this);

        #endregion // IBasicDatabaseSettingsRepository Implementation
    }

    public static class ConfigurationFileHelper
    {
        /// <summary>
        /// A missing key gives null, which fails TryParse, as does non-numeric text; both return
        /// defaultValue, and so does any exception thrown while reading the configuration.
        /// </summary>
        public static int Read(string name, int defaultValue)
        {
            try
            {
                return Int32.TryParse(ConfigurationManager.AppSettings[name], out int value)
                   ? value
                   : defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns defaultValue only when the key is absent; an empty string is returned as is, and
        /// configuration errors are not caught here.
        /// </summary>
        public static string Read(string name, string defaultValue)
        {
            return ConfigurationManager.AppSettings[name] ?? defaultValue;
        }
    }
}
