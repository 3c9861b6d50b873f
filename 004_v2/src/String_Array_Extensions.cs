/*
 * Joins string arrays and lists into one string with a char or string separator, and checks
 * case-insensitively whether a value occurs in them; the List overloads reuse the array or
 * string-separator versions.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using HtmlAgilityPack;


public static class String_Array_Extensions
{
  /// <summary>
  /// ????? ??????? ?? ??? ???
  /// </summary>
  /// <param name="iChar">??????? ?????? ????? ???</param> 

  public static string _ToString(this string[] iThisValue, char iChar)
  {
    // Null or empty input gives "". Otherwise separators go only between elements, so
    // {"a","b","c"} with ',' gives "a,b,c".
    if (iThisValue == null || iThisValue.Length == 0)
    {
      return ("");
    }

    var xStr = (iThisValue[0].ToString());
    for (int i = 1; i < iThisValue.Length; i++)
    {
      xStr += (iChar.ToString() + iThisValue[i].ToString());

    }



    return (xStr);
  }


  public static string _ToString(this string[] iThisValue, string iStr)
  {
    if (iThisValue == null || iThisValue.Length == 0)
    {
      return ("");
    }


    var xStr = (iThisValue[0].ToString());
    for (int i = 1; i < iThisValue.Length; i++)
    {
      xStr = xStr + iStr + iThisValue[i].ToString();

    }



    return (xStr);
  }

  public static string _ToString(this List<string> iThisValue, char iChar)
  {
    return (iThisValue._ToString(iChar.ToString()));



  }

  public static string _ToString(this List<string> iThisValue, string iStr)
  {
    // _IsNull covers both a null list and an empty one, so iThisValue[0] is read only when an
    // element exists.
    if (iThisValue._IsNull())
    {
      return ("");
    }

    var xStr = (iThisValue[0].ToString());
    for (int i = 1; i < iThisValue.Count; i++)
    {
      xStr = xStr + iStr + iThisValue[i].ToString();

    }



    return (xStr);
  }


  /// <summary>
  /// ??????? ?? ????? ???? ?? ??? ??? ???
  /// </summary>

  public static bool _IsIn(this string[] iThisValue, string iValue)
  {
    if (iThisValue._IsNull())
    {
      return (false);
    }

    foreach (var xItem in iThisValue)
    {
      // Both sides are lowered with the current culture's ToLower, so "ABC" matches "abc".
      if (xItem.ToLower() == iValue.ToLower())
      {
        return (true);
      }

    }

    return (false);

  }


  public static bool _IsIn(this List<string> iThisValue, string iValue)
  {

    return (iThisValue.ToArray()._IsIn(iValue));

  }
}
