/*
 * Adds general extension methods on object, string and arrays: an emptiness test that treats null,
 * blank strings and empty sequences alike, and JSON conversion through Newtonsoft.Json that falls
 * back to "" or a fresh instance on failure. A reflection-based pair flattens an object's public
 * properties into "Name:value|" text and rebuilds a T from such text. It also reads one named
 * property from each list item and shuffles lists and arrays. _IsNull underpins most of them,
 * deciding which values are emitted, skipped or defaulted.
 */
using System.Linq;
using Newtonsoft.Json;
using System.IO;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

public static class Object_Extensions
{

  #region ?????

  /// <summary>
  /// Three cases count as empty: a null reference, a string that is empty or only whitespace, and
  /// any other IEnumerable with no element. The string test comes first because string is itself
  /// IEnumerable. Examples: " " gives true and new int[0] gives true, while 0 or false give false
  /// because value types reach the final false.
  /// </summary>
  public static bool _IsNull(this object iThisValue)
  {
    if (iThisValue == null)
    {
      return true;
    }
    else if (iThisValue is string)
    {
      if (String.IsNullOrWhiteSpace((string)iThisValue))
      {
        return true;
      }
    }
    else if (iThisValue is IEnumerable)
    {
      if (!((IEnumerable)iThisValue).Cast<object>().Any())
      {
        return (true);
      }
    }
    return false;
  }

  public static bool _HasValue(this object iThisValue)
  {
    return !(iThisValue._IsNull());
  }
  #endregion



  #region ??????  ???? ??? ???

  /// <summary>
  /// ?????????? ?? ??? ?????
  /// </summary>
  /// <param name="iIsShowNull">??? ?????? ??? ? ??? ?? ???? ???? ?? ?? ?? ????? ??.</param>
  public static string _ToJson(this object iThisValue, bool iIsShowNull = false)
  {
    // Any exception during serialization is caught and returned as an empty string instead of
    // propagating.
    try
    {
      if (iIsShowNull)
      {
        return (JsonConvert.SerializeObject(iThisValue));
      }
      else
      {
        // NullValueHandling.Ignore omits null members, so an object whose only property Name is
        // null serializes to {} rather than {"Name":null}.
        return (JsonConvert.SerializeObject(iThisValue, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
      }

    }
    catch
    {

      return ("");
    }
  }



  /// <summary>
  /// Both blank input and text that Json.NET cannot parse yield a new instance from T's
  /// parameterless constructor, not default(T). T therefore needs such a constructor for the
  /// fallback to succeed.
  /// </summary>
  public static T _FromJson<T>(this string iJSON)
  {
    try
    {
      if (iJSON._IsNull())
      {
        return (T)Activator.CreateInstance(typeof(T));
      }
      return (JsonConvert.DeserializeObject<T>(iJSON));
    }
    catch
    {

      return (T)Activator.CreateInstance(typeof(T));
    }
  }

  /// <summary>
  /// The file is read outside _FromJson's try, so a missing or unreadable file raises an exception
  /// to the caller instead of producing a default instance.
  /// </summary>
  public static T _JsonFromFile<T>(this string iPath)
  {
    return File.ReadAllText(iPath)._FromJson<T>();
  }
  #endregion



  #region ???????? ?? ????? ? ???? ???????

  /// <summary>
  /// Appends "Name:value|" for each public property whose formatted text is not blank, the form
  /// _FromUrl parses back. Numbers count as absent unless greater than zero: Page = 0 is dropped,
  /// while Page = 2 gives "Page:2|". Nullable values are written whenever they are non-null. An
  /// exception while reading or formatting a property, such as ToString on a null string, is caught
  /// and that property is left out.
  /// </summary>
  public static string _ToUrl(this object iThisValue)
  {
    if (iThisValue == null)
    {
      return ("");
    }
    var xStr = "";
    var xV = "";
    var xType = typeof(string);
    foreach (var xItem in (iThisValue.GetType().GetProperties()))
    {
      try
      {
        var xValue = xItem.GetValue(iThisValue);
        xV = "";
        xType = xItem.PropertyType;
        if (xType == typeof(string))
        {
          xV = xValue.ToString()._ForUrl(false, true, false);


        }
        else if (xType == typeof(int))
        {
          if (((int)xValue) > 0)
          {
            xV = ((int)xValue).ToString();
          }

        }
        else if (xType == typeof(int?))
        {
          if (xValue != null)
          {
            xV = ((int)xValue).ToString();
          }

        }
        else if (xType == typeof(long))
        {
          if (((long)xValue) > 0)
          {
            xV = ((long)xValue).ToString();
          }

        }
        else if (xType == typeof(long?))
        {
          if (xValue != null)
          {
            xV = ((long)xValue).ToString();
          }

        }
        else if (xType == typeof(decimal))
        {
          if (((decimal)xValue) > 0)
          {
            xV = ((decimal)xValue).ToString();
          }

        }
        else if (xType == typeof(decimal?))
        {
          if (xValue != null)
          {
            xV = ((decimal)xValue).ToString();
          }

        }
        else if (xType == typeof(bool))
        {
          // bool is written even when false, giving "Flag:False".
          xV = ((bool)xValue).ToString();
        }
        else if (xType == typeof(bool?))
        {
          // A null bool? makes the unboxing cast throw, and the catch then leaves the property
          // out.
          xV = ((bool)xValue).ToString();
        }
        else if (xType == typeof(DateTime))
        {
          xV = ((DateTime)xValue)._Persian_ForUrl();
        }
        else if (xType == typeof(DateTime?))
        {
          xV = ((DateTime?)xValue)._Persian_ForUrl();
        }

        else if (xType == typeof(int[]))
        {
          // Collections become comma-separated elements; the loop puts a comma after each, so {3,
          // 5} builds "3,5," before _DeleteLastChar runs. A null collection throws in foreach and
          // is omitted.
          foreach (var xItemIn in (int[])xValue)
          {
            xV += xItemIn.ToString() + ",";
          }

          xV = xV._DeleteLastChar(',');

        }
        else if (xType == typeof(List<int>))
        {
          foreach (var xItemIn in (List<int>)xValue)
          {
            xV += xItemIn.ToString() + ",";
          }

          xV = xV._DeleteLastChar(',');

        }
        else if (xType == typeof(long[]))
        {
          foreach (var xItemIn in (long[])xValue)
          {
            xV += xItemIn.ToString() + ",";
          }

          xV = xV._DeleteLastChar(',');

        }
        else if (xType == typeof(List<long>))
        {
          foreach (var xItemIn in (List<long>)xValue)
          {
            xV += xItemIn.ToString() + ",";
          }

          xV = xV._DeleteLastChar(',');

        }
        else if (xType == typeof(string[]))
        {
          foreach (var xItemIn in (string[])xValue)
          {
            xV += xItemIn._ForUrl(false, true, false) + ",";
          }

          xV = xV._DeleteLastChar(',');

        }
        else if (xType == typeof(List<string>))
        {
          foreach (var xItemIn in (List<string>)xValue)
          {
            xV += xItemIn._ForUrl(false, true, false) + ",";
          }

          xV = xV._DeleteLastChar(',');

        }
        else
        {
          // Other types, enums included, fall back to their ToString text, which _FromUrl's last
          // branch tries with Enum.Parse.
          xV = xValue.ToString()._ForUrl(false, true, false);


        }

        if (!xV._IsNull())
        {

          xStr += xItem.Name + ":" + xV + "|";
        }
      }
      catch
      {

      }


    }

    return (xStr);

  }

  /// <summary>
  /// Rebuilds a T from "Name:value|" text. Every recognised property first gets a sentinel default,
  /// then only the properties named in the text are overwritten, so an absent property keeps its
  /// default. Because _ToUrl drops zero numbers, an int that was 0 returns as -1.
  /// </summary>
  public static T _FromUrl<T>(this string iThisValue)
  {

    var xType = typeof(T);


    var xValue = Activator.CreateInstance(xType);


    // Defaults: strings get "", int, long and decimal get -1, bool gets false and DateTime gets
    // MinValue. Nullables get null and collections get empty instances. Other types keep what T's
    // constructor set, and a failing setter skips only that property.
    foreach (var xItem in xType.GetProperties())
    {
      try
      {
        var xPropertyType = xItem.PropertyType;


        if (xPropertyType == typeof(string))
        {
          xType.GetProperty(xItem.Name).SetValue(xValue, "", null);

        }
        else if (xPropertyType == typeof(int))
        {
          xType.GetProperty(xItem.Name).SetValue(xValue, -1, null);

        }
        else if (xPropertyType == typeof(int?))
        {
          xType.GetProperty(xItem.Name).SetValue(xValue, null, null);

        }
        else if (xPropertyType == typeof(long))
        {
          xType.GetProperty(xItem.Name).SetValue(xValue, -1, null);

        }
        else if (xPropertyType == typeof(long?))
        {
          xType.GetProperty(xItem.Name).SetValue(xValue, null, null);

        }
        else if (xPropertyType == typeof(decimal))
        {

          xType.GetProperty(xItem.Name).SetValue(xValue, (decimal)(-1), null);
        }
        else if (xPropertyType == typeof(decimal?))
        {

          xType.GetProperty(xItem.Name).SetValue(xValue, null, null);
        }
        else if (xPropertyType == typeof(bool))
        {
          xType.GetProperty(xItem.Name).SetValue(xValue, false, null);

        }
        else if (xPropertyType == typeof(bool?))
        {
          xType.GetProperty(xItem.Name).SetValue(xValue, null, null);

        }
        else if (xPropertyType == typeof(DateTime))
        {
          xType.GetProperty(xItem.Name).SetValue(xValue, DateTime.MinValue, null);

        }
        else if (xPropertyType == typeof(DateTime?))
        {
          xType.GetProperty(xItem.Name).SetValue(xValue, null, null);

        }
        else if (xPropertyType == typeof(int[]))
        {

          xType.GetProperty(xItem.Name).SetValue(xValue, new int[] { }, null);

        }
        else if (xPropertyType == typeof(List<int>))
        {

          xType.GetProperty(xItem.Name).SetValue(xValue, new List<int>(), null);

        }
        else if (xPropertyType == typeof(long[]))
        {

          xType.GetProperty(xItem.Name).SetValue(xValue, new long[] { }, null);

        }
        else if (xPropertyType == typeof(List<long>))
        {

          xType.GetProperty(xItem.Name).SetValue(xValue, new List<long>(), null);

        }
        else if (xPropertyType == typeof(string[]))
        {

          xType.GetProperty(xItem.Name).SetValue(xValue, new string[] { }, null);

        }
        else if (xPropertyType == typeof(List<string>))
        {

          xType.GetProperty(xItem.Name).SetValue(xValue, new List<string>(), null);

        }
        else
        {


        }


      }
      catch
      {

      }
    }

    // Blank input returns the defaulted instance without parsing.
    if (iThisValue._IsNull())
    {
      return ((T)xValue);
    }

    var xName = "";
    var xV = "";

    // Blank segments, such as the one after a trailing '|', are skipped. A segment without ':',
    // one naming no public property of T, or one holding a value Convert cannot parse throws
    // inside the try and is ignored, leaving the default in place.
    foreach (var xItem in iThisValue.Split('|'))
    {
      if (!xItem._IsNull())
      {
        try
        {
          xName = xItem.Split(':')[0];
          xV = xItem.Split(':')[1];
          if (xV._IsNull())
          {
            continue;
          }
          var xPropertyType = xType.GetProperty(xName).PropertyType;


          if (xPropertyType == typeof(string))
          {
            xType.GetProperty(xName).SetValue(xValue, xV._GetUrl(false), null);

          }

          else if (xPropertyType == typeof(int))
          {
            xType.GetProperty(xName).SetValue(xValue, Convert.ToInt32(xV), null);

          }
          else if (xPropertyType == typeof(int?))
          {
            xType.GetProperty(xName).SetValue(xValue, Convert.ToInt32(xV), null);

          }
          else if (xPropertyType == typeof(long))
          {
            xType.GetProperty(xName).SetValue(xValue, Convert.ToInt64(xV), null);

          }
          else if (xPropertyType == typeof(long?))
          {
            xType.GetProperty(xName).SetValue(xValue, Convert.ToInt64(xV), null);

          }
          else if (xPropertyType == typeof(decimal))
          {
            xType.GetProperty(xName).SetValue(xValue, Convert.ToDecimal(xV), null);

          }
          else if (xPropertyType == typeof(decimal?))
          {
            xType.GetProperty(xName).SetValue(xValue, Convert.ToDecimal(xV), null);

          }
          else if (xPropertyType == typeof(bool))
          {
            xType.GetProperty(xName).SetValue(xValue, Convert.ToBoolean(xV), null);

          }
          else if (xPropertyType == typeof(bool?))
          {
            xType.GetProperty(xName).SetValue(xValue, Convert.ToBoolean(xV), null);

          }
          else if (xPropertyType == typeof(DateTime))
          {
            // If converting or casting the parsed date fails, the inner catch keeps
            // DateTime.MinValue.
            try
            {
              xType.GetProperty(xName).SetValue(xValue, (DateTime)xV._DateTime_FromUrl(), null);
            }
            catch
            {

            }

          }
          else if (xPropertyType == typeof(DateTime?))
          {
            xType.GetProperty(xName).SetValue(xValue, xV._DateTime_FromUrl(), null);

          }
          else if (xPropertyType == typeof(int[]))
          {
            var t = new List<int>();



            // Each element has its own try, so a bad element is dropped alone. Example:
            // "Page:2|Ids:3,x,5|" yields Page = 2 and Ids = {3, 5}.
            foreach (var xv1 in xV.Split(','))
            {
              try
              {
                if (!xv1._IsNull())
                {
                  t.Add(Convert.ToInt32(xv1));

                }
              }
              catch
              {

              }

            }
            xType.GetProperty(xName).SetValue(xValue, t.ToArray(), null);




          }
          else if (xPropertyType == typeof(List<int>))
          {
            var t = new List<int>();



            foreach (var xv1 in xV.Split(','))
            {
              try
              {
                if (!xv1._IsNull())
                {
                  t.Add(Convert.ToInt32(xv1));

                }
              }
              catch
              {

              }

            }
            xType.GetProperty(xName).SetValue(xValue, t, null);




          }
          else if (xPropertyType == typeof(long[]))
          {
            var t = new List<long>();



            foreach (var xv1 in xV.Split(','))
            {
              try
              {
                if (!xv1._IsNull())
                {
                  t.Add(Convert.ToInt64(xv1));

                }
              }
              catch
              {

              }

            }
            xType.GetProperty(xName).SetValue(xValue, t.ToArray(), null);




          }
          else if (xPropertyType == typeof(List<long>))
          {
            var t = new List<long>();



            foreach (var xv1 in xV.Split(','))
            {
              try
              {
                if (!xv1._IsNull())
                {
                  t.Add(Convert.ToInt64(xv1));

                }
              }
              catch
              {

              }

            }
            xType.GetProperty(xName).SetValue(xValue, t, null);




          }
          else if (xPropertyType == typeof(string[]))
          {
            var t = new List<string>();



            foreach (var xv1 in xV.Split(','))
            {
              try
              {
                if (!xv1._IsNull())
                {
                  t.Add(xv1._GetUrl(false));

                }
              }
              catch
              {

              }

            }
            xType.GetProperty(xName).SetValue(xValue, t.ToArray(), null);




          }
          else if (xPropertyType == typeof(List<string>))
          {
            var t = new List<string>();



            foreach (var xv1 in xV.Split(','))
            {
              try
              {
                if (!xv1._IsNull())
                {
                  t.Add(xv1._GetUrl(false));

                }
              }
              catch
              {

              }

            }
            xType.GetProperty(xName).SetValue(xValue, t, null);




          }
          else
          {
            //??? ?? ??? ??? ??????
            var xIsEnum = true;
            // Unlisted types are first tried as an enum by name or numeric text. When Enum.Parse
            // throws, the decoded text is assigned instead, which works only for a property that
            // can hold a string; otherwise the outer catch skips it.
            try
            {
              xType.GetProperty(xName).SetValue(xValue, Enum.Parse(xPropertyType, xV), null);


            }
            catch
            {
              xIsEnum = false;
            }
            if (xIsEnum == false)
            {
              xType.GetProperty(xName).SetValue(xValue, xV._GetUrl(false), null);
            }

          }



        }
        catch
        {

        }
      }

    }


    return (T)xValue;
  }


  #endregion



  #region ???????? ?? ???? ?????  ???? ???

  /// <summary>
  /// ??? ???? ????? iThisValue ???? ? ???????
  /// </summary>
  /// <param name="iProperty">??? ????? ?? ?? ??? ?????? ???? ????</param>
  public static List<string> _ToListString(this object iThisValue, string iProperty)
  {

    var xStr = new List<string>();


    // Only IList input is read; null or any other object gives an empty list.
    if (iThisValue == null)
    {
      return (xStr);
    }
    else if (iThisValue is IList)
    {
      var xList = ((IEnumerable)iThisValue).Cast<object>().ToList();
      var xStrI = "";
      foreach (var xItem in xList)
      {
        xStrI = "";

        // The property is matched by exact, case-sensitive name. A null value throws on ToString
        // and is caught, and blank text is not added, so the result can be shorter than the list.
        // Items lacking the property add nothing.
        foreach (var xItemIn in xItem.GetType().GetProperties())
        {
          if (xItemIn.Name == iProperty)
          {
            xStrI = "";
            try
            {
              xStrI = xItemIn.GetValue(xItem).ToString();
            }
            catch { }


            if (xStrI._HasValue())
            {
              xStr.Add(xStrI);
            }

            break;
          }
        }
      }

      return (xStr);
    }

    return (xStr);

  }
  #endregion





  /// <summary>
  /// ????????? ?? ???? ??? ???? ???????
  /// </summary>
  public static List<T> _Random<T>(this object iThisValue)
  {
    // Shuffles by repeatedly taking a random index from the pool not yet used, so each item
    // appears exactly once. Each item is cast to T outside any try, so an element of another type
    // throws InvalidCastException. Input that is not an IList returns an empty list.
    if (iThisValue is IList)
    {
      var xList = ((IEnumerable)iThisValue).Cast<object>().ToList();
      var xListInt = new List<int>();
      for (int i = 0; i < xList.Count; i++)
      {
        xListInt.Add(i);
      }

      var xNewList = new List<T>();

      // Every call blocks the calling thread for 100 ms before creating Random.
      System.Threading.Thread.Sleep(100);
      var xRandom = new Random();
      var xPoint = 0;
      for (int i = 0; i < xList.Count; i++)
      {
        xPoint = xListInt[xRandom.Next(xListInt.Count)];
        xNewList.Add((T)xList[xPoint]);
        // Remove deletes by value, and the pool holds each index once. Example: pool {0,1,2} with
        // Next(3) = 1 takes item 1 and leaves {0,2}.
        xListInt.Remove(xPoint);
      }


      return (xNewList);

    }
    else
    {
      return (new List<T>());
    }
  }


  /// <summary>
  /// ????????? ?? ???? ???
  /// </summary>
  public static T[] _Random<T>(this object[] iValue)
  {


    // Uses the same drawing scheme as the list overload but fills result slots in order; an empty
    // array gives an empty T[].
    var xListInt = new List<int>();


    for (int i = 0; i < iValue.Length; i++)
    {
      xListInt.Add(i);
    }

    var xNewArray = new T[iValue.Length];

    System.Threading.Thread.Sleep(100);
    var xRandom = new Random();
    var xPoint = 0;
    for (int i = 0; i < iValue.Length; i++)
    {
      xPoint = xListInt[xRandom.Next(xListInt.Count)];
      xNewArray[i] = (T)(iValue[xPoint]);
      xListInt.Remove(xPoint);
    }


    return (xNewArray);
  }




}
