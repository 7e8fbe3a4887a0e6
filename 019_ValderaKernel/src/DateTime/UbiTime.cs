using System;
using System.Text;
using System.Data;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.DateTime
{
  /// <summary>
  /// Represents a time of day, independent of any date.
  /// </summary>
  [Serializable]
  public sealed class UbiTime : UbiValue, IComparable
  {
    /// <summary>
    /// Time domain.
    /// </summary>
    [Serializable]
    public sealed class Domain : UbiGenericDomain<UbiTime>
    {
      internal Domain() : base(UbiDomainKind.TIME, typeof(UbiTime), typeof(UbiTime).FullName, true) { }
        
      public override int CompareValues(object val1, object val2)
      { if( val1==val2 )
          return 0;
        if( val1==null )
          return -1;
        if( val2==null )
          return 1;
        return ((UbiTime)val1).CompareTo((UbiTime)val2);
      }

      /// <summary>
      /// Parameterize the passed in IDbDataParameter for this kernel type.
      /// </summary>
      /// <param name="dialect">The dialect to use for the underlying database system</param>
      /// <param name="parameter">The parameter to initialize</param>
      public override void FillDbParameter(SbfSqlDialect dialect, IDbDataParameter parameter)
      {
        dialect.FillTimeParameter(parameter);
      }

      internal override void PutSqlValue(SbfSqlDialect dialect, object val,IDbDataParameter parameter)
      {
        dialect.PutTime((UbiTime)val,parameter);
      }
      /// <summary>
      /// Gets the type code constant
      /// </summary>
      /// <returns>The corresponding SQL type.</returns>
      /// <param name="dialect">The SQL dialect for the target database server</param>
      public override string GetSqlTypeString(SbfSqlDialect dialect)
      {
        return dialect.TimeTypeString;
      }

      /// <summary>
      /// Get value from an SQL data reader based on the specified type.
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
        return SbfSqlDialect.GetTime(rs, colIndex);
      }

      /// <summary>
      /// Returns a string representing the given SQL value in the underlying database system.
      /// </summary>
      /// <param name="dialect">The SQL dialect to use</param>
      /// <param name="val">The SQL value to format</param>
      /// <returns>The SQL expression representing given value.</returns>
      public override string FormatSqlValue(SbfSqlDialect dialect, object val)
      {
        if (val == null)
          return "NULL";
        // The time is written as its milliseconds since midnight, such as 3600000 for 01:00.
        return "" + ((UbiTime)val)._millis;
      }

      /// <summary>
      /// Parses the given string to extract a time
      /// </summary>
      /// <returns>The corresponding value, if any </returns>
      /// <param name="s">The string to parse</param>
      public override object ParseValue(string s)
      {
        throw UbiCore.InternalError("NIY: parsing of " + s);
      }
        
      /// <summary>
      /// Converts the given value into the type of this domain or throws an exception
      /// </summary>
      /// <returns>The converted value, if any</returns>
      /// <param name="val">The value to convert</param>
      public override object ConvertValue(object val)
      {
        if( val is System.DateTime )
          return new UbiTime((System.DateTime)val);
        if( val is UbiTime || val==null )
          return val;
        throw UbiCore.InternalError("Cannot convert to time: " + val);
      }

      /// <summary>
      /// The SData type
      /// </summary>
      public override string SDataType
      { get { return "time"; }
      }

      /// <summary>
      /// Format the passed value according to SDATA rules
      /// </summary>
      public override string SDataFormat(object val)
      { return ((UbiTime)val).Format(true); }

      /// <summary>
      /// Parse the passed value according to SDATA rules
      /// </summary>
      public override object SDataParse(string str)
      {
        // A null string gives null. Other text is read by TimeSpan.Parse, and only its hours,
        // minutes, seconds and milliseconds are kept.
        return str!=null ? new UbiTime(TimeSpan.Parse(str)) : null;
      }
    }

    public static readonly Domain DefaultDomain = new Domain();
    private readonly int _millis;

    /// <summary>
    /// Parse from string
    /// </summary>
    /// <param name="s">String to parse</param>
    public UbiTime(string s)
		{ int pos = 0;
      // Expects "H:M" or "H:M:S". Text without a colon gives an index of -1, and the Substring
      // call then throws.
      int x = s.IndexOf(":");
      string val = s.Substring(pos, x - pos);
      int t = UbiInteger.Parse(val) * (int)UbiDuration.MillisPerHour;
      pos = x + 1;
      x = s.IndexOf(":", pos);
      val = x>=0 ? s.Substring(pos, x - pos) : s.Substring(pos);
      t += (int)(UbiInteger.Parse(val) * 60 * 1000);
      // Seconds are optional. Their absence is detected by the second IndexOf returning -1.
      if (x >= 0)
			{ string val2 = s.Substring(x + 1);
				t += (int)(UbiInteger.Parse(val2) * 1000);
			}
      _millis = t;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public UbiTime(TimeSpan timeSpan)
      : this(timeSpan.Hours,timeSpan.Minutes,timeSpan.Seconds,timeSpan.Milliseconds)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public UbiTime(int hour, int minute, int second)
    {
      _millis = (hour * 3600 + minute * 60 + second) * 1000;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public UbiTime(int hour, int minute, int second, int millisecond)
    {
      _millis = (hour * 3600 + minute * 60 + second) * 1000 + millisecond;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public UbiTime(int millis)
    {
      // The value is stored as given, with no check of its range.
      _millis = millis;
    }

    /// <summary>
    /// Construct a time from a given date time
    /// </summary>
    public UbiTime(System.DateTime dt)
      : this(dt.Hour,dt.Minute,dt.Second,dt.Millisecond)
    { }

    /// <summary>
    /// Hour.
    /// </summary>
    public int Hour
    { get
      { return (int) (_millis / UbiDuration.MillisPerHour) % 24;
      }
    }

    /// <summary>
    /// Minute
    /// </summary>
    public int Minute
    { get
      { return (int) (_millis / UbiDuration.MillisPerMinute) % 60;
      }
    }

    /// <summary>
    /// Second
    /// </summary>
    public int Second
    { get
      { return (int) (_millis / 1000) % 60;
      }
    }

    /// <summary>
    /// Millisecond
    /// </summary>
    public int Millisecond
    { get
      { int millis = _millis - (Hour * 3600 + Minute * 60 + Second) * 1000;
        return millis;
      }
    }

    public static UbiTime FromNullableTimeSpan(TimeSpan? timeSpan)
    {
      return timeSpan.HasValue ? new UbiTime(timeSpan.Value) : null;
    }

    public static TimeSpan? ToNullableTimeSpan(UbiTime time)
    {
      return time?.ToTimeSpan();
    }

    public static UbiTime FromNullableDateTime(System.DateTime? datetime)
    {
      return datetime.HasValue ? new UbiTime(datetime.Value) : null;
    }

    public static System.DateTime? ToNullableDateTime(UbiTime time)
    {
      if (time == null) return null;
      // The result falls on 0001-01-01 at this time of day.
      return new System.DateTime(((long)time.Millis*TimeSpan.TicksPerMillisecond));
    }

    /// <summary>
    /// Test for equality.
    /// </summary>
    public override bool Equals(object obj)
    { return (obj as UbiTime)?._millis == _millis;
    }

    /// <summary>
    /// Returns hashcode
    /// </summary>
    public override int GetHashCode()
    { return _millis;
    }

    /// <summary>
    /// Format the time according to the requested precision
    /// </summary>
    /// <returns>The formatted String</returns>
    /// <param name="withSeconds">If set to <c>true</c> with seconds.</param>
    public string Format(bool withSeconds)
    {
      int y = Hour;
      int m = Minute;
      StringBuilder sb = new StringBuilder();
      // Hours and minutes are padded to two digits. Milliseconds are never shown.
      sb.Append(y < 10 ? "0" + y : "" + y);
      sb.Append(m < 10 ? ":0" + m : ":" + m);
      if (withSeconds)
      { int d = Second;
        sb.Append(d < 10 ? ":0" + d : ":" + d);
      }
      return sb.ToString();
    }

    /// <summary>
    /// Converts to string.
    /// </summary>
    public override string  ToString()
    {
      return Format(true);
    }

    /// <summary>
    /// The time represented as milliseconds since the beginning of the day.
    /// i.e. (Hours*3600+Minutes*60+Seconds)*1000+Milliseconds
    /// </summary>
    public int Millis
    { get { return _millis; }
    }

    /// <summary>
    /// Compares two times
    /// </summary>
    public int CompareTo(object obj)
    {
      UbiTime dt = obj as UbiTime;
      if( dt==null  )
        return 1;
      else if( _millis<dt._millis )
        return -1;
      else if( _millis>dt._millis )
        return 1;
      else 
        return 0;
    }

    public static bool operator <=(UbiTime v1, UbiTime v2) { return v1.CompareTo(v2) <= 0; }
    public static bool operator >=(UbiTime v1, UbiTime v2) { return v1.CompareTo(v2) >= 0; }
    public static bool operator <(UbiTime v1, UbiTime v2) { return v1.CompareTo(v2) < 0; }
    public static bool operator >(UbiTime v1, UbiTime v2) { return v1.CompareTo(v2) > 0; }

    public static explicit operator TimeSpan? (UbiTime time)
    {
      return time != null ? time.ToTimeSpan() : (TimeSpan?)null;
    }

    public static explicit operator UbiTime(TimeSpan? ts)
    {
      // The whole millisecond total is kept, days included, unlike the TimeSpan constructor, which
      // drops the day part.
      return ts.HasValue ? new UbiTime((int)ts.Value.TotalMilliseconds) : null;
    }

    /// <summary>
    /// Convert the given time to time-span compatible with .NET DateTime class instances.
    /// </summary>
    public TimeSpan ToTimeSpan()
    {
      return new TimeSpan(_millis * TimeSpan.TicksPerMillisecond);
    }
  }
}
