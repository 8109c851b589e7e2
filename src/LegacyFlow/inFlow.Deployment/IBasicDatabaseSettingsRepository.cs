namespace inFlow.Deployment
{
    /// <summary>
    /// 	The database settings that a connection string is built from.
    /// </summary>
    public interface IBasicDatabaseSettingsRepository
    {
        string DatabaseHostName { get; }

        /// <summary>
        /// The tests show this joined to DatabaseHostName as host\Server, or the host alone when
        /// empty.
        /// </summary>
        string Server { get; }

        string DatabaseName { get; }

        string AttachDbFilename { get; }
    }
}
