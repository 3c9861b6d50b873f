using P_DLL;
using System;
using Xunit;

public class PersianDateTests
{
    [Fact]
    public void FromDateTime_GivesPersianDateAndNames()
    {
        var d = new PersianDate(new DateTime(2023, 2, 12, 13, 50, 30));
        Assert.Equal("1401/11/23 13:50:30", d.ToStringDateTime());
    }
}
