using System;
using Xunit;

public class MediaTests
{
    [Theory]
    [InlineData(0, 0, 5, 300, false, "05")]
    [InlineData(0, 0, 5, 300, true, "05.3")]
    [InlineData(0, 2, 5, 0, true, "02:05.0")]
    [InlineData(1, 2, 5, 0, false, "01:02:05")]
    public void ThePlayerShowsAPositionAsHoursMinutesSecondsAndTenths(int hours, int minutes, int seconds, int milliseconds, bool includeFraction, string expected)
    {
        Assert.Equal(expected, new TimeSpan(0, hours, minutes, seconds, milliseconds).FormatDuration(includeFraction));
    }
}
