using P_DLL;
using System;
using System.Globalization;

public static class DateTime_Extensions {

    /// <summary>
    /// A quoted SQL literal such as '2023-02-12T13:50:30.000', in invariant culture.
    /// </summary>
    public static string _Sql(this DateTime iValue) {
        return "'" + iValue.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
    }

    /// <summary>
    /// Persian date with hour and minute, such as "1401/11/23 13:50".
    /// </summary>
    public static string _Persian_DateTime_HM(this DateTime iValue) {
        var wDate = new PersianDate(iValue);
        return wDate.ToStringDate() + " " + wDate.ToStringTime().Substring(0, 5);
    }

    public static string _Persian_Time(this DateTime iValue) {
        return new PersianDate(iValue).ToStringTime();
    }

    /// <summary>
    /// The Persian date as "1401-11-23", free of the separators that _ToUrl uses.
    /// </summary>
    public static string _Persian_ForUrl(this DateTime iValue) {
        return new PersianDate(iValue).ToStringDate().Replace('/', '-');
    }

    public static string _Persian_ForUrl(this DateTime? iValue) {
        return iValue.HasValue ? iValue.Value._Persian_ForUrl() : "";
    }

    /// <summary>
    /// Reads "1401-11-23" back to that day; any other text gives null.
    /// </summary>
    public static DateTime? _DateTime_FromUrl(this string iValue) {
        try {
            return new PersianDate(iValue.Replace('-', '/')).ToMiladi();
        }
        catch {
            return null;
        }
    }
}
