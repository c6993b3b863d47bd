// Stands in for the Jet OLE DB provider: a positional parameter; OleDbType is Mono's own.
using System.Collections.Generic;

namespace System.Data.OleDb
{
    public class OleDbParameter
    {
        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public OleDbParameter(string name, OleDbType dataType)
        {
            ParameterName = name;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class OleDbParameterCollection : List<OleDbParameter>
    {
    }
}
