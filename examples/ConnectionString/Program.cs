namespace inFlow.Deployment.Examples
{
    using System;

    /// <summary>
    /// 	Prints the connection string and timeouts of the database profile named by the first argument.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // args[0] is the database profile name; run without an argument, this throws
            // IndexOutOfRangeException.
            var settings = new DatabaseSettingsRepositoryRegistry(args[0]);
            Console.WriteLine(settings.ConnectionString);
            Console.WriteLine($"BulkConnectionTimeout: {settings.BulkConnectionTimeout}");
            Console.WriteLine($"BackupConnectionTimeout: {settings.BackupConnectionTimeout}");
        }
    }
}
