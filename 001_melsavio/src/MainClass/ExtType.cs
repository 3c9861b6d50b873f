/*
 * Adds a Page extension that reads a query-string value as a nullable date. It gives null instead
 * of throwing.
 */
using System;
using System.Web;
using System.Web.UI;

namespace melsavio.MainClass
{
    public static class ExtType
    {
        /// <summary>
        /// دریافت متغییر از درخواست
        /// </summary>
        public static DateTime? _Query_Date(this Page iValue, string iName)
        {
            try
            {
                // A missing parameter passes null to Parse, and text that is not a date fails to
                // parse. Both throw and return null, so callers only need to check HasValue.
                // Parsing follows the current culture.
                return DateTime.Parse(iValue.Request.QueryString[iName]);
            }
            catch
            {
                return null;
            }
        }
    }
}
