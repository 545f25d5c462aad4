// Stand-in for the Sage ODBC provider: SageOdbcDataSourceManager, writing a user DSN through the ODBC installer API. Written from the program's callers; not the vendor's code.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Pro.Sage.Data.Odbc
{
    /// <summary>
    /// Writes user DSNs. On Windows the installer is odbccp32; under Mono, Pro.Sage.Data.dll.config
    /// maps it to unixODBC's libodbcinst.so.2 (the user DSNs go to $HOME/.odbc.ini there).
    /// </summary>
    public class SageOdbcDataSourceManager
    {
        private const ushort OdbcBothDsn = 0;
        private const ushort OdbcUserDsn = 1;

        /// <summary>
        /// Writes (or rewrites) the user DSN <paramref name="dsn"/> for the ODBC driver named
        /// <paramref name="driver"/>, with the first file given as its Database (an empty name, such as
        /// the File2 a Gestion commerciale source leaves blank, is passed over). Throws when the
        /// installer refuses.
        /// </summary>
        public void ConfigSageUserDsn(string driver, string dsn, params string[] files)
        {
            if (string.IsNullOrEmpty(driver))
            {
                throw new ArgumentException("Aucun pilote ODBC n'est indiqué.", "driver");
            }

            if (string.IsNullOrEmpty(dsn))
            {
                throw new ArgumentException("Aucun nom de source de données n'est indiqué.", "dsn");
            }

            var database = files == null ? null : files.FirstOrDefault(o => !string.IsNullOrEmpty(o));
            if (database == null)
            {
                throw new ArgumentException("Aucun fichier n'est indiqué.", "files");
            }

            Check(SQLSetConfigMode(OdbcUserDsn), "SQLSetConfigMode");
            try
            {
                Check(SQLWriteDSNToIni(dsn, driver), "SQLWriteDSNToIni");
                Check(SQLWritePrivateProfileString(dsn, "Database", database, "ODBC.INI"), "SQLWritePrivateProfileString");
            }
            finally
            {
                SQLSetConfigMode(OdbcBothDsn);
            }
        }

        private static void Check(bool ok, string call)
        {
            if (ok)
            {
                return;
            }

            var message = new StringBuilder(512);
            uint code;
            ushort length;
            var result = SQLInstallerError(1, out code, message, (ushort)message.Capacity, out length);
            var text = result == 0 || result == 1 ? message.ToString() : "erreur inconnue";
            throw new InvalidOperationException(string.Format("{0} a échoué ({1}) : {2}", call, code, text));
        }

        [DllImport("odbccp32", CharSet = CharSet.Ansi)]
        private static extern bool SQLSetConfigMode(ushort wConfigMode);

        [DllImport("odbccp32", CharSet = CharSet.Ansi)]
        private static extern bool SQLWriteDSNToIni(string lpszDSN, string lpszDriver);

        [DllImport("odbccp32", CharSet = CharSet.Ansi)]
        private static extern bool SQLWritePrivateProfileString(string lpszSection, string lpszEntry, string lpszString, string lpszFilename);

        [DllImport("odbccp32", CharSet = CharSet.Ansi)]
        private static extern short SQLInstallerError(ushort iError, out uint pfErrorCode, StringBuilder lpszErrorMsg, ushort cbErrorMsgMax, out ushort pcbErrorMsg);
    }
}
