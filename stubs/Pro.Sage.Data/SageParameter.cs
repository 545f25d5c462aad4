// Stand-in for the Sage ODBC provider: SageParameter. Written from the program's callers; not the vendor's code.
namespace Pro.Sage.Data
{
    /// <summary>
    /// A named parameter; its name (with or without the leading '@') matches an @Name in the command text.
    /// </summary>
    public class SageParameter
    {
        public SageParameter(string name, SageDbType type, object value)
        {
            ParameterName = name;
            SageDbType = type;
            Value = value;
        }

        public string ParameterName { get; set; }

        public SageDbType SageDbType { get; set; }

        public object Value { get; set; }
    }
}
