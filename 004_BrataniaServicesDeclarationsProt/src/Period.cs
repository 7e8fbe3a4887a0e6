using System;
using System.Xml.Serialization;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Bratania.Services.Declarations.Protocol
{
    /// <summary>
    /// Période définie à partir de deux chaines de caractères conformes au standard ISO 8601 (AAAA-MM-JJ).
    /// </summary>
    [Serializable, ClassInterface(ClassInterfaceType.AutoDual), Guid("AE18B981-2DB2-442d-9D26-91DC82B13D20")]
    public class Period
    {
        /// <summary>
        /// Period is also COM-visible with a fixed GUID. No rule ties Begin to End, so End earlier
        /// than Begin is accepted as is.
        /// </summary>
        private DateTime _begin;
        private DateTime _end;

        public Period() { }

        /// <summary>
        /// Constructeur d'une période à l'intérieur d'une année (il faudra surcharger la date de fin dans le cas contraire).
        /// </summary>
        /// <param name="beginStr">Date début (Jour+trimestre (AAAA-03), Jour+semestre (AAAA-09), Jour+Année(AAAA-12) ou Mois (AAAA-MM)).</param>
        /// <param name="endStr">Date fin (même format).</param>
        public Period(string beginStr, string endStr)
        {
            // Begin is parsed before End, so a bad beginStr throws before endStr is looked at.
            _begin = _parse(beginStr);
            _end = _parse(endStr);
        }

        private static DateTime _parse(string dateStr)
        {
            // Parts are read by fixed position, 0-3, 5-6 and 8-9, and the separators are never
            // checked. For example, "2015-03-31" gives 2015, 3, 31. A string shorter than 10
            // characters throws ArgumentOutOfRangeException, a null string throws
            // NullReferenceException, and non-digits throw FormatException.
            int yy = int.Parse(dateStr.Substring(0, 4), NumberStyles.Integer, NumberFormatInfo.CurrentInfo);
            int mm = int.Parse(dateStr.Substring(5, 2), NumberStyles.Integer, NumberFormatInfo.CurrentInfo);
            int dd = int.Parse(dateStr.Substring(8, 2), NumberStyles.Integer, NumberFormatInfo.CurrentInfo);

            // An impossible date, such as month 13 or "2015-02-30", makes this DateTime
            // constructor throw ArgumentOutOfRangeException.
            return new DateTime(yy, mm, dd);
        }


        /// <summary>
        /// Date de début de la période (format : AAAA-12-31 pour toute l'année ; AAAA-MM-JJ pour une période comprise entre deux dates ; 
        /// AAAA-MM-01 pour un mois ; AAAA-MM-31 pour un trimestre ; AAAA-MM-30 pour un semestre).
        /// </summary>
        public DateTime Begin
        {
            get { return _begin; }
            set { _begin = value; }
        }

        /// <summary>
        /// Date de fin de la période (format : AAAA-12-31 pour toute l'année ; AAAA-MM-JJ pour une période comprise entre deux dates ; 
        /// AAAA-MM-01 pour un mois ; AAAA-MM-31 pour un trimestre ; AAAA-MM-30 pour un semestre).
        /// </summary>
        public DateTime End
        {
            get { return _end; }
            set { _end = value; }
        }

    }
}
