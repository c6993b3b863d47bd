// Stands in for the Jet OLE DB provider: the command's Access SQL runs on SQLite, rewritten only
// where SQLite cannot parse it or reads it otherwise, with the ? parameters bound in their order.
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbCommand
    {
        private static readonly Regex TopInSubquery = new Regex(@"\(\s*select\s+top\s+\d+\s", RegexOptions.IgnoreCase);
        private static readonly Regex Literal = new Regex(@"'(?:[^']|'')*'(\s*\+)?");
        private static readonly Regex IsNullCall = new Regex(@"\bIsNull\s*\(", RegexOptions.IgnoreCase);
        private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();
        private readonly string commandText;
        private readonly OleDbConnection connection;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            commandText = cmdText;
            this.connection = connection;
        }

        public OleDbParameterCollection Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// A scalar subquery yields its first row without top; 'text'+ joins strings with ||;
        /// IsNull( is an SQLite keyword, so Jet's function is registered as Jet_IsNull.
        /// </summary>
        internal SqliteCommand ToSqlite()
        {
            string sql = TopInSubquery.Replace(commandText, "(select ");
            sql = Literal.Replace(sql, m => m.Groups[1].Success ? m.Value.Substring(0, m.Value.Length - m.Groups[1].Length) + "||" : m.Value);
            sql = IsNullCall.Replace(sql, "Jet_IsNull(");
            SqliteCommand command = new SqliteCommand(sql, connection.Sqlite);
            foreach (OleDbParameter parameter in parameters)
            {
                command.Parameters.Add(new SqliteParameter { Value = JetFunctions.ToStored(parameter.Value) });
            }
            return command;
        }
    }
}
