/*
 * Tests the toolkit's converters through IValueConverter.Convert. DateConverter turns a past
 * moment into a phrase such as "2 mins ago" and gives null for null or for a time ahead of its
 * clock. VisibilityConverter and InverseVisibilityConverter are run over one shared table of
 * values, and both throw for a type they do not handle.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Quatetec.Toolkit;
using Xunit;

public class ConverterTests
{
    /// <summary>
    /// Passes no parameter and the invariant culture, so the results do not hang on the culture of
    /// the machine running the tests.
    /// </summary>
    static object Convert(IValueConverter converter, object value)
    {
        return converter.Convert(value, typeof(object), null, CultureInfo.InvariantCulture);
    }

    [Fact]
    public void DateConverter_TellsHowLongAgo()
    {
        var converter = new DateConverter();
        // The converter's clock is ten hours ahead of UTC.
        DateTime now = DateTime.UtcNow.AddHours(10);

        Assert.Equal("just now", Convert(converter, now));
        // 150 seconds is 2.5 minutes and reads as 2; the 3.5 hours below reads as 3.
        Assert.Equal("2 mins ago", Convert(converter, now.AddSeconds(-150)));
        Assert.Equal("3 hrs ago", Convert(converter, now.AddHours(-3.5)));
        Assert.Equal("yesterday", Convert(converter, now.AddDays(-1.5)));
        Assert.Equal("3 days ago", Convert(converter, now.AddDays(-3)));
        // 8 days is just over one week yet reads as 2 weeks; likewise 45 days reads as 2 months
        // and 800 days, about 2.2 years, as 3 years.
        Assert.Equal("2 weeks ago", Convert(converter, now.AddDays(-8)));
        Assert.Equal("2 months ago", Convert(converter, now.AddDays(-45)));
        Assert.Equal("3 years ago", Convert(converter, now.AddDays(-800)));
        Assert.Null(Convert(converter, null));
        // Times ahead of the clock, by 5 minutes or by 2 days, give null.
        Assert.Null(Convert(converter, now.AddMinutes(5)));
        Assert.Null(Convert(converter, now.AddDays(2)));
    }

    /// <summary>
    /// Expected results for VisibilityConverter: null, false, zero, the empty string and
    /// DateTime.MinValue give Collapsed, and any other value of these types gives Visible.
    /// </summary>
    public static TheoryData<object, Visibility> Values => new TheoryData<object, Visibility>
    {
        { null, Visibility.Collapsed },
        { false, Visibility.Collapsed },
        { true, Visibility.Visible },
        { 0, Visibility.Collapsed },
        { 7, Visibility.Visible },
        { 0.0, Visibility.Collapsed },
        { 1.5, Visibility.Visible },
        { "", Visibility.Collapsed },
        { "text", Visibility.Visible },
        { DateTime.MinValue, Visibility.Collapsed },
        { new DateTime(2020, 1, 1), Visibility.Visible },
    };

    [Theory, MemberData(nameof(Values))]
    public void VisibilityConverter_ShowsSetValues(object value, Visibility expected)
    {
        Assert.Equal(expected, Convert(new VisibilityConverter(), value));
    }

    [Theory, MemberData(nameof(Values))]
    public void InverseVisibilityConverter_ShowsEmptyValues(object value, Visibility shownForASetValue)
    {
        // Visibility has two members, so "not equal" means the inverse converter gives the other
        // one for every row.
        Assert.NotEqual(shownForASetValue, Convert(new InverseVisibilityConverter(), value));
    }

    [Fact]
    public void VisibilityConverters_ThrowForOtherTypes()
    {
        Assert.Throws<NotSupportedException>(() => Convert(new VisibilityConverter(), 5L));
        Assert.Throws<NotSupportedException>(() => Convert(new InverseVisibilityConverter(), 5L));
    }
}
