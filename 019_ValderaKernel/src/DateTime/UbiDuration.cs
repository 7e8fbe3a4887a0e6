using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Core;
using System;
using System.Data;

namespace Valdera.Kernel.DateTime
{
  /// <summary>
  /// A duration for a given unit.
  /// </summary>
  [Serializable]
  public sealed class UbiDuration : UbiValue, IComparable, UbiScriptable
  { /// <summary>
    /// The number of milliseconds per minute
    /// </summary>
    public static readonly long MillisPerMinute = 60000;
    /// <summary>
    /// The number of milliseconds per hour
    /// </summary>
    public static readonly long MillisPerHour = 60 * MillisPerMinute;
    /// <summary>
    /// The number of milliseconds per day
    /// </summary>
    public static readonly long MillisPerDay = 24 * MillisPerHour;
    /// <summary>
    /// The number of milliseconds per week
    /// </summary>
    public static readonly long MillisPerWeek = 7 * MillisPerDay;
    /// <summary>
    /// The number of milliseconds per month
    /// </summary>
    public static readonly long MillisPerMonth = 31 * MillisPerDay;
    /// <summary>
    /// The number of milliseconds per year
    /// </summary>
    public static readonly long MillisPerYear = 365 * MillisPerDay;

    /// <summary>
    /// The number of milliseconds per second
    /// </summary>
    public const long MillisPerSecond = 1000;

    /// <summary>
    /// The number of seconds per day
    /// </summary>
    public const int SecondsPerDay = 24 * 3600;

    /// <summary>
    /// The duration unit.
    /// </summary>
    [Serializable]
    public sealed class UnitEnum : UbiEnum
    {
      private UnitEnum(int i) : base(i) { }

      /// <summary>
      /// Year.
      /// </summary>
      public static readonly UnitEnum Year = new UnitEnum(1);
      /// <summary>
      /// Month.
      /// </summary>
      public static readonly UnitEnum Month = new UnitEnum(2);
      /// <summary>
      /// Week.
      /// </summary>
      public static readonly UnitEnum Week = new UnitEnum(3);
      /// <summary>
      /// Day.
      /// </summary>
      public static readonly UnitEnum Day = new UnitEnum(4);
      /// <summary>
      /// Hour.
      /// </summary>
      public static readonly UnitEnum Hour = new UnitEnum(5);
      /// <summary>
      /// Minute.
      /// </summary>
      public static readonly UnitEnum Minute = new UnitEnum(6);
      /// <summary>
      /// Second.
      /// </summary>
      public static readonly UnitEnum Second = new UnitEnum(7);
      /// <summary>
      /// Millisecond.
      /// </summary>
      public static readonly UnitEnum Millisecond = new UnitEnum(8);

      /// <summary>
      /// The standard domain representing duration units.
      /// </summary>
      public static readonly UbiEnum.Domain DefaultDomain = new UbiEnum.Domain(typeof(UnitEnum), true);
    }

    /// <summary>
    /// The domain for durations.
    /// </summary>
    [Serializable]
    public sealed class Domain : UbiGenericDomain<UbiDuration>
    {
      internal Domain() : base(UbiDomainKind.DURATION, typeof(UbiDuration), typeof(UbiDuration).FullName, true) { }

      /// <summary>
      /// Orders null before any value. Two identical references, or two nulls, compare equal.
      /// </summary>
      public override int CompareValues(object val1, object val2)
      { if( val1==val2 )
          return 0;
        if( val1==null )
          return -1;
        if( val2==null )
          return 1;
        return ((UbiDuration)val1).CompareTo((UbiDuration)val2);
      }

      /// <summary>
      /// Gets the type code constant
      /// </summary>
      /// <param name="dialect">The SQL dialect for the target database server</param>
      /// <returns>The corresponding SQL type.</returns>
      public override string GetSqlTypeString(SbfSqlDialect dialect)
      { return dialect.LongTypeString;
      }

      /// <summary>
      /// Get value from a SQL data reader based on the specified type.
      /// </summary>
      /// <param name="cache">The caching mechanism to use.</param>
      /// <param name="dialect">The SQL dialect for the target database server</param>
      /// <param name="rs">The SQL result set.</param>
      /// <param name="colIndex">The SQL result set column index.</param>
      /// <returns>The object retrieved from the database</returns>
      public override object GetSqlValue(UbiCache cache, SbfSqlDialect dialect,
        UbiSqlResultSet rs, int colIndex)
      {
        if (IsNullable && rs.IsNull(colIndex))
          return null;
        return dialect.GetDuration(rs, colIndex);
      }

      /// <summary>
      /// Returns a string representing the given SQL value in the underlying database system.
      /// </summary>
      /// <param name="dialect">The SQL dialect to use</param>
      /// <param name="val">The SQL value to format</param>
      /// <returns>The SQL expression representing given value.</returns>
      public override string FormatSqlValue(SbfSqlDialect dialect, object val)
      {
        if (IsNullable && val == null)
          return "NULL";
        return dialect.FormatDuration((UbiDuration)val);
      }

      internal override void PutSqlValue(SbfSqlDialect dialect, object val, IDbDataParameter parameter)
      {
        // The value is passed straight to the dialect, with no null check here.
        dialect.PutDuration((UbiDuration)val, parameter);
      }

      /// <summary>
      /// Parameterize the passed in IDbDataParameter for this kernel type.
      /// </summary>
      /// <param name="dialect">The dialect to use for the underlying database system</param>
      /// <param name="parameter">The parameter to initialize</param>
      public override void FillDbParameter(SbfSqlDialect dialect, IDbDataParameter parameter)
      {
        dialect.FillDurationParameter(parameter);
      }

      /// <summary>
      /// Parses the given string to extract a duration
      /// </summary>
      /// <returns>The corresponding value, if any </returns>
      /// <param name="s">The string to parse</param>
      public override object ParseValue(string s)
      {
        // Accumulates every component in milliseconds; the result is always returned in
        // millisecond units, whatever units the text used.
        long millis = 0;
        int i = 0;
        // Both ways of splitting are tried. The form with more pieces wins, so "1y+2d" is read as
        // "+"-separated, while "1 years 2 days" is read as space-separated value and unit pairs.
        string[] data = s.Split(' ');
        string[] data2 = s.Split('+');

        if( data2.Length>data.Length )
        { data = data2;
          // A leading "+" leaves an empty first piece, which is skipped here.
          if( string.IsNullOrEmpty(data[0]) ) i++;
        }
        else if( (data.Length % 2) != 0 && ParseSepPos(data[data.Length - 1]) == data[data.Length - 1].Length )
          throw UbiCore.InternalError("parse error : missing units ? " + s);
        for (; i < data.Length; )
        { long val;
          string unit;
          // The first attempt treats the piece as a bare number followed by a separate unit piece.
          // If that fails, through a non-numeric piece or no next piece, the piece is split into
          // leading digits and a unit suffix, as in "3d".
          try
          { val = long.Parse(data[i]);
            unit = data[i + 1];
            i += 2;
          }
          catch (Exception)
          { int pos = ParseSepPos(data[i]);
            // A piece with no leading digits gives Substring(0, 0), so long.Parse throws here and
            // the error reaches the caller.
            val = long.Parse(data[i].Substring(0, pos));
            unit = data[i].Substring(pos);
            i++;
          }
          // The tests are chained, so only the first match applies and each unit counts once. The
          // order decides ambiguous prefixes, for example "d" is taken as day before any later unit,
          // and milliseconds are tested before the "m" of minutes. A unit that matches nothing is
          // ignored and adds nothing.
          if (unit.StartsWith("years") || unit.StartsWith("y", StringComparison.InvariantCultureIgnoreCase)
            || unit.StartsWith(DurationUnitName(UnitEnum.Year, false)) )
            millis += MillisPerYear * val;
          // "M" is matched case-sensitively for months, while lowercase "m" further down means
          // minutes. A month is counted as 31 days.
          else if (unit.StartsWith("months") || unit.StartsWith("M")
            || unit.StartsWith(DurationUnitName(UnitEnum.Month, false)))
            millis += MillisPerMonth * val;
          else if (unit.StartsWith("weeks") || unit.StartsWith("w", StringComparison.InvariantCultureIgnoreCase)
            || unit.StartsWith(DurationUnitName(UnitEnum.Week, false)))
            millis += MillisPerWeek * val;
          else if (unit.StartsWith("day") || unit.StartsWith("d", StringComparison.InvariantCultureIgnoreCase)
            || unit.StartsWith(DurationUnitName(UnitEnum.Day, false)))
            millis += MillisPerDay * val;
          else if (unit.StartsWith("hour") || unit.StartsWith("h", StringComparison.InvariantCultureIgnoreCase)
            || unit.StartsWith(DurationUnitName(UnitEnum.Hour, false)))
            millis += MillisPerHour * val;
          else if (unit.StartsWith("milliseconds") || unit.StartsWith("z")
            || unit.StartsWith(DurationUnitName(UnitEnum.Millisecond, false)))
            millis += val;
          else if (unit.StartsWith("minute") || unit.StartsWith("m")
            || unit.StartsWith(DurationUnitName(UnitEnum.Minute, false)))
            millis += MillisPerMinute * val;
          else if (unit.StartsWith("seconds") || unit.StartsWith("s", StringComparison.InvariantCultureIgnoreCase)
            || unit.StartsWith(DurationUnitName(UnitEnum.Second, false)))
            millis += MillisPerSecond * val;
        }
        return new UbiDuration(millis, UnitEnum.Millisecond);
      }

      /// <summary>
      /// Returns the index of the first non-digit character. For "15min" this gives 2.
      /// </summary>
      private int ParseSepPos(string st)
      { int i = 0;
        while (i < st.Length && st[i] >= '0' && st[i] <= '9') i++;
        return i;
      }

      /// <summary>
      /// Converts the given value into the type of this domain or throws an exception
      /// </summary>
      /// <returns>The converted value, if any</returns>
      /// <param name="val">The value to convert</param>
      public override object ConvertValue(object val)
      {
        // Only the time-of-day part of a DateTime is kept, so 2000-01-01 13:30 becomes 48600000
        // ms.
        if( val is System.DateTime )
          return new UbiDuration((long)( ((System.DateTime)val).TimeOfDay.TotalMilliseconds ), UnitEnum.Millisecond);
        if( val is UbiDuration || val==null )
          return val;
        throw UbiCore.InternalError("Cannot convert to duration: " + val);
      }

      public override string SourceString
      { get { return "UbiDuration.DefaultDomain"; }
      }
    }

    public static readonly Domain DefaultDomain = new Domain();

    private readonly long _value;
    private readonly UnitEnum _unit;

    /// <summary>
    /// Constructor.
    /// </summary>
    public UbiDuration(long val,UnitEnum unit)
    { _value = val;
      _unit = unit;
    }

    /// <summary>
    /// Value property.
    /// </summary>
    public long Value
    { get
      { return _value;
      }
    }

    /// <summary>
    /// Unit property.
    /// </summary>
    public UnitEnum Unit
    { get
      { return _unit;
      }
    }

    /// <summary>
    /// Equality redefinition
    /// </summary>
    /// <param name="obj">Object to compare to</param>
    public override bool Equals(object obj)
    {
      UbiDuration ud = obj as UbiDuration;
      if (ud == null) return false;
      return (_value == ud._value && _unit == ud._unit);
    }

    /// <summary>
    /// Hashcode redefinition
    /// </summary>
    public override int GetHashCode()
    { return (int)(_value + _unit.I);
    }

    /// <summary>
    /// Name for a given duration unit.
    /// </summary>
    public static string DurationUnitName(UnitEnum unit, bool plural)
    {
      if (unit == UnitEnum.Year)
        return plural? UbiDateTimeStringsBase.Years : UbiDateTimeStringsBase.Year;
      else if (unit == UnitEnum.Month)
        return plural ? UbiDateTimeStringsBase.Months : UbiDateTimeStringsBase.Month;
      else if (unit == UnitEnum.Week)
        return plural ? UbiDateTimeStringsBase.Weeks : UbiDateTimeStringsBase.Week;
      else if (unit == UnitEnum.Day)
        return plural ? UbiDateTimeStringsBase.Days : UbiDateTimeStringsBase.Day;
      else if (unit == UnitEnum.Hour)
        return UbiDateTimeStringsBase.UnitHour;
      else if (unit == UnitEnum.Minute)
        return UbiDateTimeStringsBase.UnitMinute;
      else if (unit == UnitEnum.Second)
        return UbiDateTimeStringsBase.UnitSecond;
      else if (unit == UnitEnum.Millisecond)
        return UbiDateTimeStringsBase.UnitMillisecond;
      else throw UbiCore.InternalError("Invalid unit: " + unit);
    }

    /// <summary>
    /// Convert the given duration unit to a string.
    /// </summary>
    public override string ToString()
    {

      // Units of a day or longer, and zero, are printed as stored, such as "3 weeks". Smaller
      // units are broken down into calendar parts below.
      if (_unit.I <= UnitEnum.Day.I || _value == 0) return "" + _value + " " + DurationUnitName(_unit, _value != 1);
      // The breakdown below uses a 365-day year and a 31-day month.
      long millis = _value * UnitFactor(_unit);

      long years = millis / MillisPerYear;
      millis -= years * MillisPerYear;
      long months = millis / MillisPerMonth;
      millis -= months * MillisPerMonth;
      // The "% 52" and "% 7" limits cannot cut anything off here, because the whole years and
      // months have already been removed.
      long weeks = (millis / MillisPerWeek) % 52;
      millis -= weeks * MillisPerWeek;
      long days = (millis / MillisPerDay) % 7;
      millis -= days * MillisPerDay;
      long hrs = (millis / MillisPerHour) % 24;
      millis -= hrs * MillisPerHour;
      long mins = (millis / MillisPerMinute) % 60;
      millis -= mins * MillisPerMinute;
      long secs = (millis / MillisPerSecond) % 60;
      millis -= secs * MillisPerSecond;
      long msecs = millis % MillisPerSecond;
      string res = "";
      if (years > 0)
	      res += " " + years + " " + DurationUnitName(UnitEnum.Year, years != 1);
      if (months > 0)
	      res += " " + months + " " + DurationUnitName(UnitEnum.Month, months != 1);
      if (weeks > 0)
	      res += " " + weeks + " " + DurationUnitName(UnitEnum.Week, weeks != 1);
      if (days > 0)
	      res += " " + days + " " + DurationUnitName(UnitEnum.Day, days != 1);
      // Hours are printed only when something larger is non-zero and some smaller part is non-zero
      // too. This keeps in-between zeros such as "1 day 0 hours 5 minutes", but drops trailing
      // zeros. The minute and second tests below follow the same rule.
      if ((days+hrs) > 0 && (hrs+mins+secs) > 0)
	      res += " " + hrs + " " + DurationUnitName(UnitEnum.Hour, hrs != 1);
      if ((days+hrs+mins) > 0 && (mins+secs) > 0)
	      res += " " + mins + " " + DurationUnitName(UnitEnum.Minute, mins != 1);
      if ((days+hrs+mins+secs) > 0 && (secs+msecs) > 0)
	      res += " " + secs + " " + DurationUnitName(UnitEnum.Second, secs != 1);
      // Milliseconds are always printed when non-zero, with no zero parts before them, so 1500 ms
      // gives "1 second 500 milliseconds" and 500 ms gives "500 milliseconds".
      if (msecs > 0)
	      res += " " + msecs + " " + DurationUnitName(UnitEnum.Millisecond, msecs != 1);
      return res.Trim();
    }

    /// <summary>
    /// Implements IComparable
    /// </summary>
    /// <param name="obj">Object to compare with</param>
    /// <returns>comparison result</returns>
    public int CompareTo(object obj)
    {
      UbiDuration ud = obj as UbiDuration;
      // A null or non-duration argument sorts before this value.
      if (ud == null) return 1;
      // Durations are compared by total milliseconds, so 1 hour and 60 minutes compare equal here
      // even though Equals returns false for them, since Equals also requires the same unit.
      long millis1 = this.Millis;
      long millis2 = ud.Millis;
      if (millis1 < millis2) return -1;
      if (millis1 > millis2) return 1;
      return 0;
    }

    /// <summary>
    /// Returns current duration if it is not shorter than provided duration
    /// Or else provided duration
    /// </summary>
    /// <param name="dur">Duration to compare with</param>
    /// <returns>Longest of two durations</returns>
    public UbiDuration NoLessThan(UbiDuration dur)
    {
      if (this.Millis >= dur.Millis) return this;
      return dur;
    }

    /// <summary>
    /// Returns current duration if it is not longer than provided duration
    /// Or else provided duration
    /// </summary>
    /// <param name="dur">Duration to compare with</param>
    /// <returns>Smallest of two durations</returns>
    public UbiDuration NoMoreThan(UbiDuration dur)
    {
      if (this.Millis <= dur.Millis) return this;
      return dur;
    }

    /// <summary>
    /// These operators call CompareTo on v1, so a null left operand throws.
    /// </summary>
    public static bool operator <=(UbiDuration v1, UbiDuration v2)
    { return v1.CompareTo(v2) <= 0; }
    public static bool operator >=(UbiDuration v1, UbiDuration v2)
    { return v1.CompareTo(v2) >= 0; }
    public static bool operator <(UbiDuration v1, UbiDuration v2)
    { return v1.CompareTo(v2) < 0; }
    public static bool operator >(UbiDuration v1, UbiDuration v2)
    { return v1.CompareTo(v2) > 0; }

    public static explicit operator TimeSpan? (UbiDuration dur)
    {
      return dur != null ? dur.ToTimeSpan() : (TimeSpan?)null;
    }

    public static explicit operator UbiDuration(TimeSpan? ts)
    {
      // Any fraction of a millisecond in the TimeSpan is dropped by the cast.
      return ts.HasValue ? new UbiDuration((long)ts.Value.TotalMilliseconds, UnitEnum.Millisecond) : null;
    }

    /// <summary>
    /// Gives the milliseconds in one unit. Months use 31 days and years use 365 days.
    /// </summary>
    private static long UnitFactor(UnitEnum unit)
    {
      if (unit == UnitEnum.Year) return MillisPerYear;
      else if (unit == UnitEnum.Month) return MillisPerMonth;
      else if (unit == UnitEnum.Week) return MillisPerWeek;
      else if (unit == UnitEnum.Day) return MillisPerDay;
      else if (unit == UnitEnum.Hour) return MillisPerHour;
      else if (unit == UnitEnum.Minute) return MillisPerMinute;
      else if (unit == UnitEnum.Second) return MillisPerSecond;
      else if (unit == UnitEnum.Millisecond) return 1;
      else throw UbiCore.InternalError("Invalid unit: " + unit);
    }

    /// <summary>
    /// Returns the duration expressed as milliseconds.
    /// </summary>
    public long Millis
    { get { return _value * UnitFactor(_unit); }
    }

    /// <summary>
    /// Convert the given duration to time-span compatible with DateTime instances.
    /// </summary>
    public TimeSpan ToTimeSpan()
    {
      return new TimeSpan(Millis*TimeSpan.TicksPerMillisecond);
    }

    public static UbiDuration FromNullableTimeSpan(TimeSpan? timeSpan)
    {
      return (UbiDuration)timeSpan;
    }

    public static TimeSpan? ToNullableTimeSpan(UbiDuration duration)
    {
      return (TimeSpan?) duration;
    }

    /// <summary>
    /// Returns an equivalent UbiDuration for the given unit.
    /// </summary>
    /// <param name="unit">The unit</param>
    public UbiDuration ForUnit(UnitEnum unit)
    { if (_unit == unit)
        return this;
      // Integer division truncates, so 90 minutes converted to hours gives 1 hour.
      return new UbiDuration((_value * UnitFactor(_unit)) / UnitFactor(unit), unit);
    }

    /// <summary>
    /// Approximates the duration to the beginning of the second.
    /// </summary>
    public UbiDuration WithoutMilliseconds()
    { return new UbiDuration(Millis / MillisPerSecond,UnitEnum.Second);
    }
  }
}
