/*
 * Plain data classes describe one archive record, holding its status, source and target locations,
 * comment, covered period and tax debtor, so it can be serialized and used from COM clients.
 * ArchivesInfo holds a PeriodArchive and a TaxDebtorInfoArchive by reference. No setter validates
 * its value.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Bratania.Services.Archives.Protocol
{
  /// <summary>
  /// The enum has only this member, at value 0, so every new ArchivesInfo starts in
  /// ReceivedByPilote until Status is set.
  /// </summary>
  public enum ArchivesInfoState
  {
    ReceivedByPilote,
  }

  /// <summary>
  /// AutoDual publishes the public properties through a generated dual COM interface. Serializable
  /// is also on both nested types, because binary serialization of the record fails if a referenced
  /// member type is not serializable.
  /// </summary>
  [Guid("490148d4-ECC4-A860-9455-F4CC90B47D77")]
  [ClassInterface(ClassInterfaceType.AutoDual)]
  [Serializable]
  public class ArchivesInfo
  {
    private string _commentaire;
    private string _sourceData;
    private string _statusLabel;
    private string _sourceArchive;
    private string _targetArchive;
    private string _targetTOC;
    private ArchivesInfoState _status;
    private PeriodArchive _period;
    private TaxDebtorInfoArchive _taxDebtorInfo;

    public TaxDebtorInfoArchive TaxDebtorInfo
    {
      get
      {
        return this._taxDebtorInfo;
      }
      set
      {
        this._taxDebtorInfo = value;
      }
    }

    public PeriodArchive Period
    {
      get
      {
        return this._period;
      }
      set
      {
        this._period = value;
      }
    }

    public string Commentaire
    {
      get
      {
        return this._commentaire;
      }
      set
      {
        this._commentaire = value;
      }
    }

    public string SourceData
    {
      get
      {
        return this._sourceData;
      }
      set
      {
        this._sourceData = value;
      }
    }

    public string StatusLabel
    {
      get
      {
        return this._statusLabel;
      }
      set
      {
        this._statusLabel = value;
      }
    }

    public string SourceArchive
    {
      get
      {
        return this._sourceArchive;
      }
      set
      {
        this._sourceArchive = value;
      }
    }

    public string TargetArchive
    {
      get
      {
        return this._targetArchive;
      }
      set
      {
        this._targetArchive = value;
      }
    }

    public string TargetTOC
    {
      get
      {
        return this._targetTOC;
      }
      set
      {
        this._targetTOC = value;
      }
    }

    public ArchivesInfoState Status
    {
      get
      {
        return this._status;
      }
      set
      {
        this._status = value;
      }
    }
  }

  [Guid("AE18B981-9D26-2DB2-442d-91DC82B13D20")]
  [ClassInterface(ClassInterfaceType.AutoDual)]
  [Serializable]
  public class PeriodArchive
  {
    private DateTime _begin;
    private DateTime _end;

    /// <summary>
    /// Begin and End stay at DateTime.MinValue until they are set.
    /// </summary>
    public PeriodArchive()
    {
    }

    public PeriodArchive(string beginStr, string endStr)
    {
      this._begin = PeriodArchive._parse(beginStr);
      this._end = PeriodArchive._parse(endStr);
    }

    /// <summary>
    /// Reads fixed positions: the year from characters 0 to 3, the month from 5 to 6 and the day
    /// from 8 to 9. The characters at 4 and 7 are skipped whatever they are, and anything after
    /// position 9 is ignored. A string shorter than 10 characters makes Substring throw.
    /// NumberStyles.Integer also lets a field such as " 5" or "+5" parse.
    /// </summary>
    private static DateTime _parse(string dateStr)
    {
      int year = int.Parse(dateStr.Substring(0, 4), NumberStyles.Integer, (IFormatProvider) NumberFormatInfo.CurrentInfo);
      int month = int.Parse(dateStr.Substring(5, 2), NumberStyles.Integer, (IFormatProvider) NumberFormatInfo.CurrentInfo);
      int day = int.Parse(dateStr.Substring(8, 2), NumberStyles.Integer, (IFormatProvider) NumberFormatInfo.CurrentInfo);
      // The result has a zero time of day and Unspecified kind. An impossible month or day, such
      // as month 13, throws ArgumentOutOfRangeException here.
      return new DateTime(year, month, day);
    }

    public DateTime Begin
    {
      get
      {
        return this._begin;
      }
      set
      {
        this._begin = value;
      }
    }

    public DateTime End
    {
      get
      {
        return this._end;
      }
      set
      {
        this._end = value;
      }
    }
  }

  [Guid("8AF71CE4-B60F-9B24-4fb0-F472D89567CE")]
  [ClassInterface(ClassInterfaceType.AutoDual)]
  [Serializable]
  public class TaxDebtorInfoArchive
  {
    private string _taxDebtorId;
    private string _taxDebtorName;

    public TaxDebtorInfoArchive()
    {
    }

    public string TaxDebtorId
    {
      get
      {
        return this._taxDebtorId;
      }
      set
      {
        this._taxDebtorId = value;
      }
    }

    public string TaxDebtorName
    {
      get
      {
        return this._taxDebtorName;
      }
      set
      {
        this._taxDebtorName = value;
      }
    }
  }
}
