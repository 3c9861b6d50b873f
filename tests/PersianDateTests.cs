/*
 * Tests PersianDate: conversion from and to DateTime, parsing of "yyyy/MM/dd" text with an
 * optional time, validation of text and of numeric parts, leap years and month names. The instant
 * 12 February 2023 at 13:50:30 is 1401/11/23 and serves the conversion cases.
 */
using P_DLL;
using System;
using Xunit;

// Persian dates.
public class PersianDateTests
{
    [Fact]
    public void FromDateTime_GivesPersianDateTimeAndNames()
    {
        var date = new PersianDate(new DateTime(2023, 2, 12, 13, 50, 30));

        // Month and day keep two digits and the time follows after a space.
        Assert.Equal("1401/11/23 13:50:30", date.ToStringDateTime());
        Assert.Equal("1401/بهمن/23 13:50:30", date.ToStringDateTimeByMonthPersainName());
        Assert.Equal(PersianDate.PersainWeekOfDay.YekShanbeh, date.DayOfWeek);
        Assert.Equal("یکشنبه", date.DayOfWeekString);
        Assert.Equal("بهمن", date.MonthPersainName);
        Assert.Equal(new DateTime(2023, 2, 12, 13, 50, 30), date.ToMiladi());
    }

    [Fact]
    public void FromText_ReadsDateAndOptionalTime()
    {
        Assert.Equal(new DateTime(2023, 2, 12, 13, 50, 30), new PersianDate("1401/11/23 13:50:30").ToMiladi());
        // Outer spaces are ignored and a missing time means midnight; missing seconds are zero.
        Assert.Equal("00:00:00", new PersianDate(" 1402/05/12 ").ToStringTime());
        Assert.Equal("10:30:00", new PersianDate("1402/05/12 10:30").ToStringTime());
        // Single-digit month and day are padded with a zero.
        Assert.Equal("1402/05/03", new PersianDate(1402, 5, 3, 0, 0, 0).ToStringDate());
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("1402-05-12")]
    [InlineData("1402/05")]
    [InlineData("1402/13/01")]
    [InlineData("1402/aa/01")]
    [InlineData("1402/05/12 25:00:00")]
    public void IsPersianDate_RefusesBadText(string text)
    {
        // Each case breaks one rule: no text, empty text, dash separators, no day, month 13,
        // letters in the month, or hour 25.
        Assert.False(PersianDate.IsPersianDate(text));
    }

    [Fact]
    public void IsPersianDate_AcceptsGoodText_AndNumbersAreChecked()
    {
        Assert.True(PersianDate.IsPersianDate("1402/05/12 10:30:00"));
        // The seventh month has 30 days, so day 31 throws, and of exactly the Exception type.
        Assert.Throws<Exception>(() => new PersianDate(1402, 7, 31, 0, 0, 0));
    }

    [Fact]
    public void IsKabiseh_AgreesWithTheDaysTheConstructorsAccept()
    {
        // Day 30 of the twelfth month exists only in a leap year, so validity of that day matches
        // IsKabiseh for 1408 and 1407.
        Assert.True(new PersianDate(1408, 1, 1, 0, 0, 0).IsKabiseh);
        Assert.True(PersianDate.IsPersianDate("1408/12/30"));
        Assert.False(new PersianDate(1407, 1, 1, 0, 0, 0).IsKabiseh);
        Assert.False(PersianDate.IsPersianDate("1407/12/30"));
    }

    [Fact]
    public void Month_PersainName_GivesErrorOutsideTheYear()
    {
        Assert.Equal("فروردین", PersianDate.Month_PersainName(1));
        Assert.Equal("اسفند", PersianDate.Month_PersainName(12));
        // A number outside 1 to 12 gives "Error".
        Assert.Equal("Error", PersianDate.Month_PersainName(13));
        // Now matches converting DateTime.Now, compared by date only.
        Assert.Equal(new PersianDate(DateTime.Now).ToStringDate(), PersianDate.Now.ToStringDate());
    }
}
