// Stand-in for the Sage ODBC provider: SageCommand, handing on to System.Data.Odbc. Written from the program's callers; not the vendor's code.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;

namespace Pro.Sage.Data
{
    /// <summary>
    /// Runs CommandText on the connection. Each @Name of an added parameter becomes an ODBC '?'
    /// marker, and the parameters are bound in the order their markers appear (once per use).
    /// </summary>
    public class SageCommand : IDisposable
    {
        // A quoted literal (left as it is) or an @Name not preceded by a word character or '@'.
        private static readonly Regex Placeholder = new Regex(@"'(?:[^']|'')*'|(?<![\w@])@(\w+)");

        private readonly SageConnection _connection;
        private OdbcCommand _command;

        public SageCommand(SageConnection connection)
        {
            _connection = connection;
            Parameters = new List<SageParameter>();
            CommandType = CommandType.Text;
        }

        public string CommandText { get; set; }

        public CommandType CommandType { get; set; }

        public List<SageParameter> Parameters { get; private set; }

        public OdbcDataReader ExecuteReader()
        {
            if (_command != null)
            {
                _command.Dispose();
            }

            _command = new OdbcCommand();
            _command.Connection = _connection.OdbcConnection;
            _command.CommandType = CommandType;
            _command.CommandText = Placeholder.Replace(CommandText ?? string.Empty, m => Bind(m, _command));
            return _command.ExecuteReader();
        }

        public void Dispose()
        {
            if (_command != null)
            {
                _command.Dispose();
                _command = null;
            }
        }

        private string Bind(Match match, OdbcCommand command)
        {
            if (!match.Groups[1].Success)
            {
                return match.Value;
            }

            var name = match.Groups[1].Value;
            var parameter = Parameters.FirstOrDefault(p => p.ParameterName != null && p.ParameterName.TrimStart('@') == name);
            if (parameter == null)
            {
                return match.Value;
            }

            var odbcParameter = new OdbcParameter("@" + name, ToOdbcType(parameter.SageDbType));
            odbcParameter.Value = ToOdbcValue(parameter);
            command.Parameters.Add(odbcParameter);
            return "?";
        }

        private static OdbcType ToOdbcType(SageDbType type)
        {
            switch (type)
            {
                case SageDbType.SmallDateTime:
                    return OdbcType.SmallDateTime;
                case SageDbType.Int:
                    return OdbcType.Int;
                case SageDbType.Numeric:
                    return OdbcType.Numeric;
                case SageDbType.SmallInt:
                    return OdbcType.SmallInt;
                default:
                    return OdbcType.VarChar;
            }
        }

        private static object ToOdbcValue(SageParameter parameter)
        {
            // A boolean sent as SmallInt goes as 1 or 0.
            if (parameter.SageDbType == SageDbType.SmallInt && parameter.Value is bool)
            {
                return (bool)parameter.Value ? (short)1 : (short)0;
            }

            return parameter.Value ?? DBNull.Value;
        }
    }
}
