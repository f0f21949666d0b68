// Stand-in for the real back-office server and its Oracle database, which can't be had: this file
// lets SQLite run the client's Oracle-dialect SQL as the client sends it.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace PAY.Server;

public static class OracleSql
{
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

    /// <summary>
    /// Outside string literals: numbers the ? marks (?1, ?2...), turns rownum paging into
    /// row_number() and limit, and sysdate into the local time.
    /// </summary>
    public static string Rewrite(string sql)
    {
        var n = 0;
        return Regex.Replace(sql, @"'(?:[^']|'')*'|[^']+", m =>
        {
            if (m.Value.StartsWith('\''))
            {
                return m.Value;
            }
            var code = Regex.Replace(m.Value, @"\brownum\s+as\s+rn\b", "row_number() over () as rn", RegexOptions.IgnoreCase);
            code = Regex.Replace(code, @"\bwhere\s+rownum\s*<=\s*(\([^()]*\)|\d+)", "limit $1", RegexOptions.IgnoreCase);
            code = Regex.Replace(code, @"\bsysdate\b", "datetime('now','localtime')", RegexOptions.IgnoreCase);
            return Regex.Replace(code, @"\?", _ => "?" + ++n);
        });
    }

    /// <summary>
    /// The Oracle functions the client's SQL calls (SQLite's own substr, upper and || already
    /// behave as Oracle's, negative substr start included), and Oracle's case-sensitive like.
    /// </summary>
    public static void Register(SqliteConnection db)
    {
        using (var pragma = db.CreateCommand())
        {
            pragma.CommandText = "pragma case_sensitive_like = true";
            pragma.ExecuteNonQuery();
        }
        db.CreateFunction("decode", (object?[] a) =>
        {
            for (var i = 1; i + 1 < a.Length; i += 2)
            {
                if (Text(a[0]) == Text(a[i]))
                {
                    return a[i + 1];
                }
            }
            return a.Length % 2 == 0 ? a[^1] : null;
        });
        db.CreateFunction("nvl", (object? a, object? b) => IsNull(a) ? b : a);
        db.CreateFunction("trunc", (object? a) => Trunc(a, 0));
        db.CreateFunction("trunc", (object? a, object? digits) => Trunc(a, Convert.ToInt32(digits)));
        db.CreateFunction("to_date", (object? a, string? format) =>
            IsNull(a) ? null : (Date(a, format) ?? throw new FormatException("无法识别的日期: " + a)).ToString(DateFormat));
        db.CreateFunction("to_char", (object? a) => Text(a));
        db.CreateFunction("to_char", (object? a, string? format) =>
            Date(a, null) is DateTime d && format != null ? d.ToString(NetFormat(format), CultureInfo.InvariantCulture) : Text(a));
        db.CreateFunction("to_number", (object? a) => IsNull(a) ? null
            : long.TryParse(Text(a), out var l) ? l : (object)double.Parse(Text(a)!, CultureInfo.InvariantCulture));
    }

    private static bool IsNull(object? v) => v is null or DBNull;

    private static string? Text(object? v) => IsNull(v) ? null : Convert.ToString(v, CultureInfo.InvariantCulture);

    /// <summary>
    /// trunc of a date (stored as text) drops the time; trunc of a number drops the digits past
    /// the given decimals.
    /// </summary>
    private static object? Trunc(object? a, int digits)
    {
        if (Date(a as string, null) is DateTime d)
        {
            return d.Date.ToString(DateFormat);
        }
        if (IsNull(a))
        {
            return null;
        }
        var scale = (decimal)Math.Pow(10, digits);
        return (double)(decimal.Truncate(Convert.ToDecimal(a, CultureInfo.InvariantCulture) * scale) / scale);
    }

    private static DateTime? Date(object? a, string? format)
    {
        var s = Text(a)?.Trim();
        if (s == null)
        {
            return null;
        }
        if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
        {
            return d;
        }
        if (format != null && DateTime.TryParseExact(s, NetFormat(format), CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d))
        {
            return d;
        }
        return null;
    }

    /// <summary>
    /// 'yyyy-mm-dd hh24:mi:ss' -> 'yyyy-MM-dd HH:mm:ss'
    /// </summary>
    private static string NetFormat(string format)
    {
        var map = new Dictionary<string, string> { ["YYYY"] = "yyyy", ["HH24"] = "HH", ["HH"] = "hh", ["MI"] = "mm", ["MM"] = "MM", ["DD"] = "dd", ["SS"] = "ss" };
        return Regex.Replace(Regex.Replace(format, @"\s+", " "), "YYYY|HH24|HH|MI|MM|DD|SS", m => map[m.Value.ToUpperInvariant()], RegexOptions.IgnoreCase);
    }
}
