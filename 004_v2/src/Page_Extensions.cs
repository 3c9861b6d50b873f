/*
 * Extension methods for Web Forms pages that read request input. They read the ID and other
 * query-string values, with a fallback the caller chooses, and read the request body as raw text
 * or parsed from JSON. Each method catches failures and returns a default instead of throwing.
 */
using DS.TypeExtensions.v2;
using System;
using System.IO;
using System.Web;
using System.Web.UI;

public static class Page_Extensions
{
    /// <summary>
    /// A missing, empty or non-numeric ID, or one outside the int range, makes int.Parse throw, so
    /// the default comes back; ?ID=42 gives 42.
    /// </summary>
    public static int _ID(this System.Web.UI.Page iValue, int iDefaultValue = -1)
    {
        try
        {
            return int.Parse(iValue.Request.QueryString["ID"]);
        }
        catch
        {
            return iDefaultValue;
        }
    }
    public static long _ID_int64(this System.Web.UI.Page iValue, long iDefaultValue = -1)
    {
        try
        {
            return long.Parse(iValue.Request.QueryString["ID"]);
        }
        catch
        {
            return iDefaultValue;
        }
    }

    /// <summary>
    /// A missing key gives iDefaultValue, as with _Query_int and _ID.
    /// </summary>
    public static string _Query_Str(this System.Web.UI.Page iValue, string iName, string iDefaultValue = "")
    {
        try
        {
            // Only a missing key is replaced: ?name= returns an empty string, not iDefaultValue.
            return iValue.Request.QueryString[iName] ?? iDefaultValue;
        }
        catch
        {
            return iDefaultValue;
        }
    }

    public static int _Query_int(this System.Web.UI.Page iValue, string iName, int iDefaultValue = -1)
    {
        try
        {
            return int.Parse(iValue.Request.QueryString[iName]);
        }
        catch
        {
            return iDefaultValue;
        }
    }


    public static string _Body(this System.Web.UI.Page iPg)
    {
        try
        {
            // Disposing the reader also closes the request's input stream.
            using (StreamReader reader = new StreamReader(iPg.Request.InputStream))
            {
                return reader.ReadToEnd();
            }
        }
        catch
        {

        }
        return "";
    }
    /// <summary>
    /// When reading the body or _FromJson fails, the method returns a new T built with Activator.
    /// That call needs a parameterless constructor and sits outside the try.
    /// </summary>
    public static T _Body<T>(this System.Web.UI.Page iPg)
    {
        try
        {
            using (StreamReader reader = new StreamReader(iPg.Request.InputStream))
            {
                string Body = reader.ReadToEnd();
                return Body._FromJson<T>();
            }
        }
        catch
        {

        }
        return (T)Activator.CreateInstance(typeof(T));
    }
}
