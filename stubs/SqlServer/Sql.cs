// Part of the SQL Server stand-in (see Program.cs): maps the T-SQL that melsavio sends onto SQLite
// and runs it there. Dates are kept as text in the form 'yyyy-MM-ddTHH:mm:ss.fff', so they order
// rightly when compared; stored procedures are kept in the table stub_procedures.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

static class Sql
{
    public static string ConnectionString;

    public class ResultSet
    {
        public string[] Names;
        public char[] Kinds;
        public byte[] Scales;
        public List<object[]> Rows = new List<object[]>();
    }

    public class Result
    {
        public List<ResultSet> Sets = new List<ResultSet>();
        public int RowsAffected;
    }

    public static SqliteConnection Open()
    {
        var db = new SqliteConnection(ConnectionString);
        db.Open();
        db.CreateFunction("GETDATE", () => FormatDate(DateTime.Now));
        db.CreateFunction("NEWID", () => Guid.NewGuid().ToString());
        db.CreateFunction("DATEADD", (string part, long number, string date) => date == null ? null : FormatDate(Add(part, number, ToDateTime(date))));
        using (var command = db.CreateCommand())
        {
            command.CommandText = "CREATE TABLE IF NOT EXISTS stub_procedures (name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT)";
            command.ExecuteNonQuery();
        }
        return db;
    }

    public static IEnumerable<string> SplitBatches(string script)
    {
        return Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Trim().Length > 0);
    }

    public static string Procedure(SqliteConnection db, string name)
    {
        using (var command = db.CreateCommand())
        {
            command.CommandText = "SELECT body FROM stub_procedures WHERE name = $name";
            command.Parameters.AddWithValue("$name", name);
            return command.ExecuteScalar() as string;
        }
    }

    public static Result Execute(SqliteConnection db, string sql, Dictionary<string, object> parameters)
    {
        var result = new Result();
        var create = Regex.Match(sql, @"^(?:\s*--[^\n]*)*\s*CREATE\s+PROC(?:EDURE)?\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?.*?\bAS\b(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        using (var command = db.CreateCommand())
        {
            if (create.Success)
            {
                // A procedure of the same name is replaced, where SQL Server's CREATE PROCEDURE
                // fails; the parameter list before AS is dropped, so parameters are bound only by
                // the names the caller sends.
                command.CommandText = "INSERT OR REPLACE INTO stub_procedures (name, body) VALUES ($name, $body)";
                command.Parameters.AddWithValue("$name", create.Groups[1].Value);
                command.Parameters.AddWithValue("$body", create.Groups[2].Value);
                command.ExecuteNonQuery();
                return result;
            }
            command.CommandText = Translate(sql);
            foreach (var parameter in parameters)
                command.Parameters.AddWithValue(parameter.Key.StartsWith("@") ? parameter.Key : "@" + parameter.Key, parameter.Value ?? DBNull.Value);
            using (var reader = command.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount == 0) continue;
                    var set = new ResultSet { Names = new string[reader.FieldCount] };
                    var types = new string[reader.FieldCount];
                    while (reader.Read())
                    {
                        if (set.Rows.Count == 0) ReadTypes(reader, types);
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        set.Rows.Add(row);
                    }
                    if (set.Rows.Count == 0) ReadTypes(reader, types);
                    set.Kinds = new char[types.Length];
                    set.Scales = new byte[types.Length];
                    for (int i = 0; i < types.Length; i++)
                    {
                        set.Names[i] = reader.GetName(i);
                        var values = set.Rows.Select(r => r[i]).Where(v => !(v is DBNull)).ToList();
                        set.Kinds[i] = Kind(types[i], values);
                        if (set.Kinds[i] == 'm')
                            set.Scales[i] = values.Select(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture).Scale).Select(s => (byte)s).DefaultIfEmpty((byte)0).Max();
                    }
                    result.Sets.Add(set);
                } while (reader.NextResult());
                result.RowsAffected = Math.Max(reader.RecordsAffected, 0);
            }
        }
        return result;
    }

    // The declared column type, or for an expression the type of its value in the current row.
    static void ReadTypes(SqliteDataReader reader, string[] types)
    {
        for (int i = 0; i < types.Length; i++)
        {
            try { types[i] = reader.GetDataTypeName(i); }
            catch (InvalidOperationException) { types[i] = ""; }
        }
    }

    // The SQL Server type a column is sent as: the one its declaration names.
    static char Kind(string type, List<object> values)
    {
        switch ((type ?? "").ToUpperInvariant())
        {
            case "INT": case "INTEGER": case "SMALLINT": case "TINYINT":
                return values.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue)) ? 'l' : 'i';
            case "BIGINT": return 'l';
            case "BIT": return 'b';
            case "DATETIME": case "DATE": case "SMALLDATETIME": case "DATETIME2": return 'd';
            case "UNIQUEIDENTIFIER": return 'g';
            case "DECIMAL": case "NUMERIC": case "MONEY": case "SMALLMONEY": return 'm';
            case "FLOAT": case "REAL": return 'f';
            default: return 's';
        }
    }

    // Only the T-SQL that this project sends.
    static string Translate(string sql)
    {
        const RegexOptions ic = RegexOptions.IgnoreCase;
        sql = Regex.Replace(sql, @"\[dbo\]\.|\bdbo\.", "", ic);
        sql = Regex.Replace(sql, @"\bN'", "'");
        sql = Regex.Replace(sql, @"\(\s*max\s*\)", "", ic);
        sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "INTEGER", ic);
        sql = Regex.Replace(sql, @"(?<!;)\s+SELECT\s+SCOPE_IDENTITY\s*\(\s*\)", "; SELECT SCOPE_IDENTITY()", ic);
        // last_insert_rowid() gives 0 rather than NULL when the connection has inserted nothing,
        // and counts inserts into any table on the connection, unlike SCOPE_IDENTITY, which gives
        // NULL then and keeps to the current scope.
        sql = Regex.Replace(sql, @"\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", ic);
        sql = Regex.Replace(sql, @"\bDATEADD\s*\(\s*(\w+)\s*,", "DATEADD('$1',", ic);
        sql = Regex.Replace(sql, @"\bOFFSET\s+(\S+)\s+ROWS\s+FETCH\s+NEXT\s+(\S+)\s+ROWS\s+ONLY", "LIMIT $2 OFFSET $1", ic);
        Match top;
        while ((top = Regex.Match(sql, @"\bSELECT\s+TOP\s*\(?\s*(\d+)\s*\)?", ic)).Success)
        {
            int end = sql.IndexOf(';', top.Index);
            if (end < 0) end = sql.Length;
            int rest = top.Index + top.Length;
            sql = sql.Substring(0, top.Index) + "SELECT " + sql.Substring(rest, end - rest).TrimEnd() + " LIMIT " + top.Groups[1].Value + sql.Substring(end);
        }
        return sql;
    }

    static DateTime Add(string part, long number, DateTime date)
    {
        switch (part.ToLowerInvariant())
        {
            case "yy": case "yyyy": case "year": return date.AddYears((int)number);
            case "mm": case "m": case "month": return date.AddMonths((int)number);
            case "dd": case "d": case "day": return date.AddDays(number);
            case "hh": case "hour": return date.AddHours(number);
            case "mi": case "n": case "minute": return date.AddMinutes(number);
            case "ss": case "s": case "second": return date.AddSeconds(number);
            // Date parts that SQL Server also accepts, such as week, quarter or millisecond, raise
            // this error in the stub.
            default: throw new InvalidOperationException("DATEADD does not know the part " + part);
        }
    }

    public static DateTime ToDateTime(object value)
    {
        return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
    }

    public static string FormatDate(DateTime date)
    {
        return date.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
    }
}
