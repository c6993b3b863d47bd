// Stands in for the Jet OLE DB provider: Jet's functions that the reports call, computed as Jet
// does, registered with SQLite (Mono.Data.Sqlite registers every class that carries the attribute).
// Dates are stored and compared as 'yyyy-MM-dd HH:mm:ss' text.
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal static class JetFunctions
    {
        internal const string StoredDate = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// A DateTime in the stored form; any other value as it is.
        /// </summary>
        internal static object ToStored(object value)
        {
            return value is DateTime ? ((DateTime)value).ToString(StoredDate, CultureInfo.InvariantCulture) : value;
        }

        /// <summary>
        /// A stored date, or text in this machine's date format as Jet's CDate reads it.
        /// </summary>
        internal static DateTime ToDate(object value)
        {
            DateTime date;
            if (DateTime.TryParseExact(Convert.ToString(value, CultureInfo.InvariantCulture), StoredDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return DateTime.Parse(Convert.ToString(value, CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
        }
    }

    [SqliteFunction(Name = "cdate", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class CDateFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return args[0] is DBNull ? args[0] : JetFunctions.ToStored(JetFunctions.ToDate(args[0]));
        }
    }

    /// <summary>
    /// CStr of a date gives the short date, with the time when it is not midnight.
    /// </summary>
    [SqliteFunction(Name = "cstr", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class CStrFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            DateTime date;
            if (args[0] is DBNull)
            {
                return args[0];
            }
            if (!DateTime.TryParseExact(args[0] as string, JetFunctions.StoredDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return Convert.ToString(args[0], CultureInfo.CurrentCulture);
            }
            return date.TimeOfDay == TimeSpan.Zero ? date.ToShortDateString() : date.ToString(CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// Format of a date with a pattern of year, month and day such as 'YYYY-MM-DD'.
    /// </summary>
    [SqliteFunction(Name = "format", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal class FormatFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull)
            {
                return args[0];
            }
            string pattern = Convert.ToString(args[1]).ToLowerInvariant().Replace("m", "M");
            return JetFunctions.ToDate(args[0]).ToString(pattern, CultureInfo.InvariantCulture);
        }
    }

    [SqliteFunction(Name = "mid", Arguments = -1, FuncType = FunctionType.Scalar)]
    internal class MidFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull)
            {
                return args[0];
            }
            string text = Convert.ToString(args[0], CultureInfo.CurrentCulture);
            int start = Math.Min(Convert.ToInt32(args[1]) - 1, text.Length);
            int length = args.Length > 2 ? Math.Min(Convert.ToInt32(args[2]), text.Length - start) : text.Length - start;
            return text.Substring(start, length);
        }
    }

    [SqliteFunction(Name = "month", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class MonthFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return args[0] is DBNull ? args[0] : JetFunctions.ToDate(args[0]).Month;
        }
    }

    [SqliteFunction(Name = "year", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class YearFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return args[0] is DBNull ? args[0] : JetFunctions.ToDate(args[0]).Year;
        }
    }

    /// <summary>
    /// Jet's IsNull: True (-1) for Null, else False (0).
    /// </summary>
    [SqliteFunction(Name = "Jet_IsNull", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class IsNullFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return args[0] is DBNull ? -1 : 0;
        }
    }
}
