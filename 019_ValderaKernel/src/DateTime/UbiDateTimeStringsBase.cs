namespace Valdera.Kernel.DateTime
{
    /// <summary>
    /// Names of the date and duration units, as durations are written and read.
    /// </summary>
    public static class UbiDateTimeStringsBase
    {
        public static string Year => "year";
        public static string Years => "years";
        public static string Month => "month";
        public static string Months => "months";
        public static string Week => "week";
        public static string Weeks => "weeks";
        public static string Day => "day";
        public static string Days => "days";
        public static string UnitHour => "hours";
        public static string UnitMinute => "minutes";
        public static string UnitSecond => "second";
        public static string UnitMillisecond => "milliseconds";
    }
}
