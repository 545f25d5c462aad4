// Stand-in for the Sage ODBC provider: SageConnectionType and SageDbType. Written from the program's callers; not the vendor's code.
namespace Pro.Sage.Data
{
    /// <summary>
    /// How the connection logs on. Kept for the callers; the ODBC connection string decides.
    /// </summary>
    public enum SageConnectionType
    {
        WindowsNT
    }

    /// <summary>
    /// Parameter types; SageCommand binds each as the matching OdbcType.
    /// </summary>
    public enum SageDbType
    {
        VarChar,
        SmallDateTime,
        Int,
        Numeric,
        SmallInt
    }
}
