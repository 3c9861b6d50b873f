/*
 * Holds an empty class and one DateTime extension that converts a UTC time to Iran Standard Time.
 * Adding news stories uses it to convert publish times before storing them.
 */
using System;
using System.Runtime.Remoting.Contexts;
using System.Web;
using System.Web.UI;

namespace melsavio.MainClass
{
    public class codeTools
    {

    }


    public static class codeTools_Ext
    {

        public static DateTime _toTehran(this DateTime iThisValue)
        {
            var tzi = TimeZoneInfo.FindSystemTimeZoneById("Iran Standard Time");
            // An input whose Kind is Local makes ConvertTimeFromUtc throw. Under the standard
            // +3:30 offset, 12:00 UTC becomes 15:30.
            return TimeZoneInfo.ConvertTimeFromUtc(iThisValue, tzi);
        }

        
    }
}
