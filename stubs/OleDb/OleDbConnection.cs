// Stands in for the Jet OLE DB provider (Microsoft.Jet.OLEDB.4.0), which Mono does not implement:
// the file named by Data Source is opened as an SQLite database through Mono.Data.Sqlite.
using System;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            string dataSource = ((string)builder["Data Source"]).Replace("|DataDirectory|", dataDirectory).Replace('\\', Path.DirectorySeparatorChar);
            Sqlite = new SqliteConnection("Data Source=" + dataSource);
        }

        public void Dispose()
        {
            Sqlite.Dispose();
        }
    }
}
