using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Core;
using System;

namespace Valdera.Kernel.DateTime
{
  /// <summary>
  /// Represents a time interval within the day.
  /// </summary>
  [Serializable]
	public sealed class UbiTimeRange : UbiValue
	{
    /// <summary>
    /// A zero-length range starting at midnight. Inter returns it whenever two ranges do not
    /// overlap.
    /// </summary>
    public static readonly UbiTimeRange EmptyRange = new UbiTimeRange(0, 0);

    private readonly int _beg;
    private readonly int _end;

    /// <summary>
    /// Constructor.
    /// </summary>
    public UbiTimeRange(UbiTime beg,UbiTime end)
    { _beg = beg.Millis;
      _end = end.Millis;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public UbiTimeRange(UbiTime beg,UbiDuration duration)
    {
      _beg = beg.Millis;
      // The end is not wrapped at midnight, so it may exceed one day in milliseconds.
      _end = _beg+(int)duration.Millis;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public UbiTimeRange(int begMillis,int endMillis)
    {
      _beg = begMillis;
      _end = endMillis;
    }

    /// <summary>
    /// Equality redefinition
    /// </summary>
    /// <param name="obj">Object to compare to</param>
    public override bool Equals(object obj)
    {
      UbiTimeRange tr = obj as UbiTimeRange;
      return (tr!=null && _beg == tr._beg && _end == tr._end);
    }

    /// <summary>
    /// Hashcode redefinition
    /// </summary>
    public override int GetHashCode()
    { return _beg+_end;
    }

    /// <summary>
    /// The start instant.
    /// </summary>
    public UbiTime Start
    { get
      { return new UbiTime(_beg);
      }
    }

    /// <summary>
    /// The end instant.
    /// </summary>
    public UbiTime End
    { get
      { return new UbiTime(_end);
      }
    }

    /// <summary>
    /// The start instant.
    /// </summary>
    public int StartMillis
    { get
      { return _beg;
      }
    }

    /// <summary>
    /// The end instant.
    /// </summary>
    public int EndMillis
    { get
      { return _end;
      }
    }

    /// <summary>
    /// The duration.
    /// </summary>
    public UbiDuration Duration
    { get
      { return new UbiDuration(_end - _beg,UbiDuration.UnitEnum.Millisecond);
      }
    }

    /// <summary>
    /// Whether the range is empty.
    /// </summary>
    public bool IsEmpty
    { get
      { return (_beg == _end);
      }
    }

    public UbiDuration GetDuration(UbiDuration.UnitEnum unit)
    { return Duration.ForUnit(unit);
    }

    /// <summary>
    /// Derives an interval by shifting this one by the given duration.
    /// </summary>
    /// <returns>The resulting interval</returns>
    public UbiTimeRange ShiftedBy(UbiDuration duration)
    { int gap = (int)duration.Millis;
      return new UbiTimeRange(_beg+gap,_end+gap);
    }

    /// <summary>
    /// Derives an interval by placing this one to the given start time..
    /// </summary>
    /// <returns>The resulting interval</returns>
    public UbiTimeRange MovedTo(UbiTime start)
    { int gap = start.Millis-_beg;
      return new UbiTimeRange(_beg+gap,_end+gap);
    }

    /// <summary>
    /// Tests for time intersection
    /// </summary>
    /// <returns>true if intervals intersect</returns>
    /// <param name="interval">Interval to compare to</param>
    public bool Intersects(UbiTimeRange interval)
    {
      // Ranges are treated as half-open, so ranges that only touch, such as 08:00-09:00 and
      // 09:00-10:00, do not intersect.
      return (_end > interval._beg && _beg < interval._end);
    }

    /// <summary>
    /// Intersection
    /// </summary>
    /// <param name="interval">Interval to intersect with</param>
    /// <returns>The (possibly empty) intersection interval.</returns>
    public UbiTimeRange Inter(UbiTimeRange interval)
    {
      if (Intersects(interval))
        return new UbiTimeRange(Math.Max(_beg, interval._beg), Math.Min(_end, interval._end));
      else return EmptyRange;
    }
  }
}
