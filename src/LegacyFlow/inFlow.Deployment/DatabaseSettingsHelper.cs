/*
 * Turns the connection fields of an IBasicDatabaseSettingsRepository into a SQL Server connection
 * string that always uses Windows authentication and a 10-second connect timeout.
 */
namespace inFlow.Deployment
{
    using System.Data.SqlClient;

    /// <summary>
    /// 	Builds the database connection string from a settings repository.
    /// </summary>
    public static class DatabaseSettingsHelper
    {
        internal static string ConnectionStringHelper(IBasicDatabaseSettingsRepository repo)
        {
            // An empty Server gives the bare host name; otherwise host "." and Server "INFLOWSQL"
            // give the data source ".\INFLOWSQL".
            var sb = new SqlConnectionStringBuilder
            {
                ConnectTimeout = 10,
                DataSource = string.IsNullOrEmpty(repo.Server)
                    ? repo.DatabaseHostName
                    : $"{repo.DatabaseHostName}\\{repo.Server}",
                IntegratedSecurity = true
            };

            // Empty values are skipped, so the keyword is left out of the string entirely.
            if (!string.IsNullOrEmpty(repo.DatabaseName))
            {
                sb.InitialCatalog = repo.DatabaseName;
            }

            if (!string.IsNullOrEmpty(repo.AttachDbFilename))
            {
                sb.AttachDBFilename = repo.AttachDbFilename;
            }

            return sb.ConnectionString;
        }
    }
}
