using System;
using System.Globalization;

namespace P_DLL
{
  /// <summary>
  /// Holds one Solar Hijri date and time. The fields are set only in the constructors and are never
  /// changed, and every constructor leaves them as a date and time that PersianCalendar accepts.
  /// </summary>
  public class PersianDate
  {
    private int _Year;
    private int _Month;
    private int _Day;
    private int _Hour;
    private int _Minute;
    private int _Second;

    /// <summary>
    /// Numbered in Persian week order, so Saturday is 0. System.DayOfWeek puts Sunday at 0, so the
    /// two cannot be cast into each other; DayOfWeek maps them case by case.
    /// </summary>
    public enum PersainWeekOfDay
    {
      Shanbeh = 0,
      YekShanbeh = 1,
      DoShanbeh = 2,
      SehShanbeh = 3,
      ChaharShanbeh = 4,
      PanjShanbeh = 5,
      Jomeh = 6
    }

    #region PersianDate Class
    /// <summary>
    /// Constructor Class
    /// </summary>
    /// <param name="_DateTime">DateTime</param>
    public PersianDate(DateTime _DateTime)
    {
      // A DateTime outside PersianCalendar's supported range makes these getters throw.
      // Milliseconds are dropped, so ToMiladi returns the value cut down to whole seconds.
      var _PersianCalendar = new PersianCalendar();
      this._Year = _PersianCalendar.GetYear(_DateTime);
      this._Month = _PersianCalendar.GetMonth(_DateTime);
      this._Day = _PersianCalendar.GetDayOfMonth(_DateTime);
      this._Hour = _PersianCalendar.GetHour(_DateTime);
      this._Minute = _PersianCalendar.GetMinute(_DateTime);
      this._Second = _PersianCalendar.GetSecond(_DateTime);
    }

    /// <summary>
    /// Constructor Class
    /// </summary>
    /// <param name="_DateTime">PersainDateTime (Format yyyy/mm/dd hh:mm:ss)</param>
    public PersianDate(string _DateTime)
    {
      //Check null or equal empty
      if (string.IsNullOrEmpty(_DateTime))
      {
        throw new System.Exception("مقدار وارد شده خالی می باشد!");
      }

      //Trim 
      _DateTime = _DateTime.Trim();
      // The added space lets IndexOf(" ") find a space even for a date with no time. For
      // "1402/05/12" the date part is the whole text and the time part comes out empty.
      _DateTime += " ";

      //Spit Date & Time
      var _Date = "";
      var _Time = "";

      //Date
      _Date = _DateTime.Substring(0, _DateTime.IndexOf(" ")).Trim();
      // The date must have exactly three parts split by '/', so "1402-05-12" or "1402/05" is
      // rejected here.
      var _DateArray = _Date.Split('/');
      //DateFormat
      if (_DateArray.Length != 3)
      {
        throw new System.Exception("فرمت تاریخ صحیح نمی باشد!");
      }

      //Year
      var YY = 0;
      var MM = 0;
      var DD = 0;
      try
      {
        YY = int.Parse(_DateArray[0]);
        MM = int.Parse(_DateArray[1]);
        DD = int.Parse(_DateArray[2]);
      }
      catch
      {
        throw new System.Exception("فرمت تاریخ صحیح نمی باشد!");
      }

      //Time
      _Time = _DateTime.Substring(_DateTime.IndexOf(" ")).Trim();
      // Parse failures in the time are swallowed, so a missing or short time falls back to zeros.
      // An empty time gives 00:00:00, and "10:30" gives 10:30:00 because the third part is out of
      // range after HH and MI are already set.
      var _TimeArray = _Time.Split(':');
      var HH = 0;
      var MI = 0;
      var SS = 0;
      try
      {
        HH = int.Parse(_TimeArray[0]);
        MI = int.Parse(_TimeArray[1]);
        SS = int.Parse(_TimeArray[2]);
      }
      catch
      {

      }

      //فرمت تاریخ تعیین شده است
      //همچنین آزمایش شامل ساعت می باشد اگر خطایی رخ ندهد 
      //در واقع فرمت ساعت تعیین گردیده است
      if (!IsPersanDate(YY, MM, DD, HH, MI, SS))
      {
        throw new System.Exception("تاریخ و ساعت وارد شده شمسی نمی باشد!");
      }

      //برابر تاریخ و ساعت وارد شده است
      this._Year = YY;
      this._Month = MM;
      this._Day = DD;
      this._Hour = HH;
      this._Minute = MI;
      this._Second = SS;
    }

    /// <summary>
    /// Constructor Class
    /// </summary>
    /// <param name="iYear">iYear</param>
    /// <param name="iMonth">iMonth</param>
    /// <param name="iDay">iDay</param>
    /// <param name="iHour">iHour</param>
    /// <param name="iMinute">iMinute</param>
    /// <param name="iSecond">iSecond</param>
    public PersianDate(int iYear, int iMonth, int iDay, int iHour, int iMinute, int iSecond)
    {
      //فرمت تاریخ تعیین شده است
      //همچنین آزمایش شامل ساعت می باشد اگر خطایی رخ ندهد 
      //در واقع فرمت ساعت تعیین گردیده است
      if (!IsPersanDate(iYear, iMonth, iDay, iHour, iMinute, iSecond))
      {
        throw new System.Exception("تاریخ و ساعت وارد شده شمسی نمی باشد!");
      }

      //برابر تاریخ و ساعت وارد شده است
      this._Year = iYear;
      this._Month = iMonth;
      this._Day = iDay;
      this._Hour = iHour;
      this._Minute = iMinute;
      this._Second = iSecond;
    }
    #endregion


    #region Functions

    /// <summary>
    /// تبدیل تاریخ شمسی به تاریخ میلادی
    /// </summary>
    /// <returns></returns>
    public DateTime ToMiladi()
    {
      var _PersianCalendar = new PersianCalendar();
      // Milliseconds are always 0, matching what the constructors keep.
      return _PersianCalendar.ToDateTime(this._Year, this._Month, this._Day, this._Hour, this._Minute, this._Second, 0);
    }

    /// <summary>
    /// بازگشت تاریخ به صورت فرمت سال/ماه/روز
    /// </summary>
    /// <returns>yyyy/mm/dd</returns>
    public string ToStringDate()
    {
      var _DateTime = "";
      // The year is not padded but month and day are: year 1402, month 5, day 3 gives
      // "1402/05/03".
      _DateTime += (this._Year).ToString();
      _DateTime += "/";
      _DateTime += (this._Month.ToString()).PadLeft(2, '0');
      _DateTime += "/";
      _DateTime += (this._Day.ToString()).PadLeft(2, '0');
      return _DateTime;
    }

    /// <summary>
    /// نمایش ساعت
    /// </summary>
    /// <returns > hh:mm:ss</returns >
    public string ToStringTime()
    {
      var _DateTime = "";
      _DateTime += (this._Hour.ToString()).PadLeft(2, '0');
      _DateTime += ":";
      _DateTime += (this._Minute.ToString()).PadLeft(2, '0');
      _DateTime += ":";
      _DateTime += (this._Second.ToString()).PadLeft(2, '0');
      return _DateTime;
    }

    /// <summary>
    /// بازگشت تاریخ به صورت فرمت سال/ماه/روز ساعت:دقیقه:ثانیه
    /// </summary>
    /// <returns>yyyy/mm/dd hh:mm:ss</returns>
    public string ToStringDateTime()
    {
      return ToStringDate() + " " + ToStringTime();
    }

    /// <summary>
    /// بازگشت تاریخ به فرمت سال/ماه کلمه/روز ساعت:دقیقه:ثانیه
    /// </summary>
    /// <returns>yyyy/month/dd hh:mm:ss</returns>
    public string ToStringDateTimeByMonthPersainName()
    {
      var _DateTime = "";
      _DateTime += (this._Year).ToString();
      _DateTime += "/";
      _DateTime += this.MonthPersainName;
      _DateTime += "/";
      _DateTime += (this._Day.ToString()).PadLeft(2, '0');
      _DateTime += " ";
      _DateTime += this.ToStringTime();
      return _DateTime;
    }

    #region Property

    /// <summary>
    /// سال
    /// </summary>
    public int Year
    {
      get
      {
        return _Year;
      }
    }

    /// <summary>
    /// ماه
    /// </summary>
    public int Month
    {
      get
      {
        return _Month;
      }
    }

    /// <summary>
    /// روز
    /// </summary>
    public int Day
    {
      get
      {
        return _Day;
      }
    }

    /// <summary>
    /// ساعت
    /// </summary>
    public int Hour
    {
      get
      {
        return _Hour;
      }
    }

    /// <summary>
    /// دقیقه
    /// </summary>
    public int Minute
    {
      get
      {
        return _Minute;
      }
    }

    /// <summary>
    /// ثانیه
    /// </summary>
    public int Second
    {
      get
      {
        return _Second;
      }
    }

    /// <summary>
    /// نام روز هفته
    /// </summary>
    public PersainWeekOfDay DayOfWeek
    {
      get
      {
        var _PersainWeekOfDay = PersainWeekOfDay.Shanbeh;
        // The weekday comes from the converted Gregorian date, because PersianDate keeps no
        // weekday of its own.
        var _DateTime = ToMiladi();

        switch (_DateTime.DayOfWeek)
        {
          case System.DayOfWeek.Saturday:
            _PersainWeekOfDay = PersainWeekOfDay.Shanbeh;
            break;
          case System.DayOfWeek.Sunday:
            _PersainWeekOfDay = PersainWeekOfDay.YekShanbeh;
            break;
          case System.DayOfWeek.Monday:
            _PersainWeekOfDay = PersainWeekOfDay.DoShanbeh;
            break;
          case System.DayOfWeek.Tuesday:
            _PersainWeekOfDay = PersainWeekOfDay.SehShanbeh;
            break;
          case System.DayOfWeek.Wednesday:
            _PersainWeekOfDay = PersainWeekOfDay.ChaharShanbeh;
            break;
          case System.DayOfWeek.Thursday:
            _PersainWeekOfDay = PersainWeekOfDay.PanjShanbeh;
            break;
          case System.DayOfWeek.Friday:
            _PersainWeekOfDay = PersainWeekOfDay.Jomeh;
            break;
        }
        return _PersainWeekOfDay;
      }
    }

    /// <summary>
    /// نام روز هفته
    /// </summary>
    public string DayOfWeekString
    {
      get
      {
        var _DayOfWeek = "";
        switch (this.DayOfWeek)
        {
          case PersainWeekOfDay.Shanbeh:
            _DayOfWeek = "شنبه";
            break;
          case PersainWeekOfDay.YekShanbeh:
            _DayOfWeek = "یکشنبه";
            break;
          case PersainWeekOfDay.DoShanbeh:
            _DayOfWeek = "دوشنبه";
            break;
          case PersainWeekOfDay.SehShanbeh:
            _DayOfWeek = "سه‌شنبه";
            break;
          case PersainWeekOfDay.ChaharShanbeh:
            _DayOfWeek = "چهارشنبه";
            break;
          case PersainWeekOfDay.PanjShanbeh:
            _DayOfWeek = "پنج‌شنبه";
            break;
          case PersainWeekOfDay.Jomeh:
            _DayOfWeek = "جمعه";
            break;
        }
        return _DayOfWeek;
      }
    }

    /// <summary>
    /// سال کبیسه
    /// </summary>
    public bool IsKabiseh
    {
      get
      {
        // The same leap years that the constructors accept day 30 of month 12 in.
        return new PersianCalendar().IsLeapYear(_Year);
      }
    }

    /// <summary>
    /// نام ماه درسال
    /// </summary>
    public string MonthPersainName
    {
      get
      {
        var _MonthName = "";
        // An empty string is returned only if _Month is outside 1..12, which the constructors do
        // not allow.
        switch (_Month)
        {
          case 1:
            _MonthName = "فروردین";
            break;
          case 2:
            _MonthName = "اردیبهشت";
            break;
          case 3:
            _MonthName = "خرداد";
            break;
          case 4:
            _MonthName = "تیر";
            break;
          case 5:
            _MonthName = "مرداد";
            break;
          case 6:
            _MonthName = "شهریور";
            break;
          case 7:
            _MonthName = "مهر";
            break;
          case 8:
            _MonthName = "آبان";
            break;
          case 9:
            _MonthName = "آذر";
            break;
          case 10:
            _MonthName = "دی";
            break;
          case 11:
            _MonthName = "بهمن";
            break;
          case 12:
            _MonthName = "اسفند";
            break;
        }
        return _MonthName;
      }
    }
    #endregion
    #endregion


    #region Static
    /// <summary>
    /// تعیین صحت تاریخ شمسی
    /// </summary>
    /// <param name="YY"> سال</param>
    /// <param name="MM"> ماه</param>
    /// <param name="DD">روز</param>
    /// <returns></returns>
    private bool IsPersanDate(int YY, int MM, int DD)
    {
      // Checks a date alone by treating it as midnight.
      return IsPersanDate(YY, MM, DD, 0, 0, 0);
    }

    /// <summary>
    /// تعیین صحت تاریخ و ساعت شمسی
    /// </summary>
    /// <param name="YY"> سال</param>
    /// <param name="MM"> ماه</param>
    /// <param name="DD"> روز</param>
    /// <param name="HH"> ساعت</param>
    /// <param name="MI"> دقیقه</param>
    /// <param name="SS"> ثانیه</param>
    /// <returns></returns>
    private bool IsPersanDate(int YY, int MM, int DD, int HH, int MI, int SS)
    {
      //Persian Date
      //فرمت تاریخ تعیین شده است
      //همچنین آزمایش شامل ساعت می باشد اگر خطایی رخ ندهد 
      //در واقع فرمت ساعت تعیین گردیده است
      try
      {
        DateTime _DateTime;
        var _PersianCalendar = new PersianCalendar();
        // Validity is decided by whether PersianCalendar.ToDateTime throws. That call checks the
        // month length, including day 30 of month 12 in leap years, and the ranges for hour,
        // minute and second. The result is not used.
        _DateTime = _PersianCalendar.ToDateTime(YY, MM, DD, HH, MI, SS, 0);
      }
      catch
      {
        //Exception
        return false;
      }
      return true;
    }

    /// <summary>
    /// تعیین صحت تاریخ و ساعت شمسی
    /// </summary>
    /// <param name="_DateTime">PersainDateTime (Format yyyy/mm/dd hh:mm:ss)</param>
    /// <returns></returns>
    public static bool IsPersianDate(string _DateTime)
    {
      try
      {
        // Null, empty, badly formatted and out-of-range input all throw in the constructor, so
        // each of them returns false here.
        var _persianDate = new PersianDate(_DateTime);
      }
      catch
      {
        //Exception
        return false;
      }
      return true;
    }

    /// <summary>
    /// تاریخ امروز
    /// </summary>
    public static PersianDate Now
    {
      get
      {
        // Uses local time from DateTime.Now, not UTC.
        return new PersianDate(DateTime.Now);
      }
    }

    /// <summary>
    /// ماه سال به حروف شمسی
    /// </summary>
    /// <param name="iMonth"></param>
    /// <returns></returns>
    public static string Month_PersainName(int iMonth)
    {
      string s;
      switch (iMonth)
      {
        case 1:
          s = "فروردین";
          break;
        case 2:
          s = "اردیبهشت";
          break;
        case 3:
          s = "خرداد";
          break;
        case 4:
          s = "تیر";
          break;
        case 5:
          s = "مرداد";
          break;
        case 6:
          s = "شهریور";
          break;
        case 7:
          s = "مهر";
          break;
        case 8:
          s = "آبان";
          break;
        case 9:
          s = "آذر";
          break;
        case 10:
          s = "دی";
          break;
        case 11:
          s = "بهمن";
          break;
        case 12:
          s = "اسفند";
          break;
        default:
          // Numbers outside 1..12 return the text "Error" instead of throwing, unlike
          // MonthPersainName, which returns an empty string.
          s = "Error";
          break;
      }
      return s;
    }

    #endregion
  }
}
