using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Durations, times of day and time ranges (019 DateTime).</summary>
    public class TimeValueTests
    {
        private static UbiDuration Parse(string s)
        {
            return (UbiDuration)UbiDuration.DefaultDomain.ParseValue(s);
        }

        private static UbiDuration Millis(long millis)
        {
            return new UbiDuration(millis, UbiDuration.UnitEnum.Millisecond);
        }

        [Fact]
        public void DurationsParseAsValueUnitPairsOrPlusSeparatedParts()
        {
            Assert.Equal((365 + 2) * UbiDuration.MillisPerDay, Parse("1 years 2 days").Millis);
            Assert.Equal(3 * UbiDuration.MillisPerDay + 2 * UbiDuration.MillisPerHour, Parse("+3d+2h").Millis);
            Assert.Equal(15 * UbiDuration.MillisPerMinute, Parse("+15min").Millis);
            Assert.Equal(UbiDuration.UnitEnum.Millisecond, Parse("2 weeks").Unit);
            // "ms" is no millisecond name ("milliseconds", "z"...), so its "m" reads as minutes.
            Assert.Equal(500 * UbiDuration.MillisPerMinute, Parse("+500ms").Millis);
            // A single part without '+' is read as its number and unit; a last number without one is an error.
            Assert.Equal(3 * UbiDuration.MillisPerDay, Parse("3d").Millis);
            Assert.Throws<UbiException>(() => Parse("1 years 2"));
        }

        [Fact]
        public void DurationsFormatAndConvert()
        {
            Assert.Equal("3 weeks", new UbiDuration(3, UbiDuration.UnitEnum.Week).ToString());
            Assert.Equal("1 day 0 hours 5 minutes", Millis(UbiDuration.MillisPerDay + 5 * UbiDuration.MillisPerMinute).ToString());
            Assert.Equal("500 milliseconds", Millis(500).ToString());
            // Each unit counts once, under its own name: the text written reads back to its value.
            Assert.Equal(90061001, Parse(Millis(90061001).ToString()).Millis);
            Assert.Equal(2 * UbiDuration.MillisPerMonth, Parse("2 months").Millis);

            UbiDuration hour = new UbiDuration(1, UbiDuration.UnitEnum.Hour);
            UbiDuration sixtyMinutes = new UbiDuration(60, UbiDuration.UnitEnum.Minute);
            Assert.Equal(0, hour.CompareTo(sixtyMinutes));
            Assert.False(hour.Equals(sixtyMinutes));
            Assert.Equal(1, new UbiDuration(90, UbiDuration.UnitEnum.Minute).ForUnit(UbiDuration.UnitEnum.Hour).Value);
            Assert.Equal(2, Millis(2999).WithoutMilliseconds().Value);
            UbiDuration half = Millis(500);
            Assert.Same(half, hour.NoMoreThan(half));
            Assert.Same(hour, hour.NoLessThan(half));

            Assert.Equal(TimeSpan.FromHours(1), (TimeSpan?)hour);
            Assert.Equal(Millis(1500), (UbiDuration)(TimeSpan?)new TimeSpan(15007 * TimeSpan.TicksPerMillisecond / 10));
            Assert.Null((UbiDuration)(TimeSpan?)null);
            // Only the time of day of a date counts.
            Assert.Equal(Millis(48600000), UbiDuration.DefaultDomain.ConvertValue(new System.DateTime(2000, 1, 1, 13, 30, 0)));
        }

        [Fact]
        public void TimesParseFormatAndConvert()
        {
            UbiTime time = new UbiTime("8:30:15");
            Assert.Equal((8 * 3600 + 30 * 60 + 15) * 1000, time.Millis);
            Assert.Equal("08:30:15", time.ToString());
            Assert.Equal("08:30", new UbiTime("8:30").Format(false));
            Assert.Equal("08:30:00", new UbiTime("8:30").ToString());
            Assert.Equal("09:05:30", UbiTime.DefaultDomain.SDataFormat(new UbiTime(9, 5, 30, 250)));
            Assert.Equal(new UbiTime(9, 5, 30), UbiTime.DefaultDomain.SDataParse("09:05:30"));

            // The TimeSpan constructor drops days; the cast keeps them and the hour wraps.
            Assert.Equal(new UbiTime(2, 3, 4, 5), new UbiTime(new TimeSpan(1, 2, 3, 4, 5)));
            UbiTime late = (UbiTime)(TimeSpan?)TimeSpan.FromHours(25);
            Assert.Equal(25 * UbiDuration.MillisPerHour, late.Millis);
            Assert.Equal(1, late.Hour);
            Assert.Equal(new System.DateTime(1, 1, 1, 8, 30, 15), UbiTime.ToNullableDateTime(time));
            Assert.Equal(new TimeSpan(8, 30, 15), UbiTime.ToNullableTimeSpan(time));
            Assert.True(new UbiTime(8, 0, 0) < time);

            // Text without ':' is not a time.
            Assert.Throws<ArgumentOutOfRangeException>(() => new UbiTime("830"));
        }

        [Fact]
        public void TimeRangesIntersectShiftAndMove()
        {
            UbiTimeRange morning = new UbiTimeRange(new UbiTime(8, 0, 0), new UbiTime(9, 0, 0));
            UbiTimeRange next = new UbiTimeRange(new UbiTime(9, 0, 0), new UbiTime(10, 0, 0));
            UbiTimeRange overlap = new UbiTimeRange(new UbiTime(8, 30, 0), new UbiDuration(1, UbiDuration.UnitEnum.Hour));

            // Ranges are half-open: touching ranges do not intersect.
            Assert.False(morning.Intersects(next));
            Assert.Same(UbiTimeRange.EmptyRange, morning.Inter(next));
            Assert.True(morning.Intersects(overlap));
            Assert.Equal(new UbiTimeRange(new UbiTime(8, 30, 0), new UbiTime(9, 0, 0)), morning.Inter(overlap));
            Assert.Equal(30, morning.Inter(overlap).GetDuration(UbiDuration.UnitEnum.Minute).Value);

            Assert.Equal(new UbiTimeRange(new UbiTime(10, 30, 0), new UbiTime(11, 30, 0)), overlap.ShiftedBy(new UbiDuration(2, UbiDuration.UnitEnum.Hour)));
            Assert.Equal(new UbiTimeRange(new UbiTime(12, 0, 0), new UbiTime(13, 0, 0)), morning.MovedTo(new UbiTime(12, 0, 0)));
            // The end is not wrapped at midnight.
            Assert.Equal(25 * UbiDuration.MillisPerHour, new UbiTimeRange(new UbiTime(23, 0, 0), new UbiDuration(2, UbiDuration.UnitEnum.Hour)).EndMillis);

            // A range that ends before it starts is kept, with a negative duration.
            Assert.Equal(-60, new UbiTimeRange(new UbiTime(10, 0, 0), new UbiTime(9, 0, 0)).GetDuration(UbiDuration.UnitEnum.Minute).Value);
        }
    }
}
