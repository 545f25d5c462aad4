// Stand-in for the Sage ODBC provider: SageConnection, handing on to System.Data.Odbc. Written from the program's callers; not the vendor's code.
using System;
using System.Data;
using System.Data.Odbc;

namespace Pro.Sage.Data
{
    /// <summary>
    /// An ODBC connection opened with the given connection string (e.g. "Dsn=...;uid=...;pwd=...").
    /// </summary>
    public class SageConnection : IDisposable
    {
        public SageConnection(SageConnectionType connectionType, string connectionString)
        {
            ConnectionType = connectionType;
            OdbcConnection = new OdbcConnection(connectionString);
        }

        public SageConnectionType ConnectionType { get; private set; }

        public ConnectionState State
        {
            get { return OdbcConnection.State; }
        }

        internal OdbcConnection OdbcConnection { get; private set; }

        public void Open()
        {
            OdbcConnection.Open();
        }

        public void Close()
        {
            OdbcConnection.Close();
        }

        public void Dispose()
        {
            OdbcConnection.Dispose();
        }
    }
}
