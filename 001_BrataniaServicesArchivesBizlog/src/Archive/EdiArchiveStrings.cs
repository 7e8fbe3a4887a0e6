/*
 * Formats localized archive messages by feeding caller values into the format templates inherited
 * from EdiArchiveBaseStrings. Each helper is static, passes its arguments in order, and formats
 * with the current culture. SendNotificationMessage goes further and builds a notification text
 * from three templates: a header, a success-or-failure line and a summary.
 */
using System;
using System.Globalization;

namespace Bratania.Services.Archives.Bizlog.Archive
{

    /// <summary>
    /// Description of the strings usage.
    /// </summary>
    /// <remarks>
    /// This code was generated (you may regenerate it by clicking the Synchronize code generation button).
    /// </remarks>

    internal sealed class EdiArchiveStrings : EdiArchiveBaseStrings
    {
        // templates
        internal static string RefXslStyleSheetFile(string nom1, string nom2)
        {
            // The array order sets the format index, so nom1 fills {0} and nom2 fills {1}; the
            // other template helpers below follow the same pattern with one to three arguments.
            object[] parameters = new object[2];
            parameters[0] = nom1;
            parameters[1] = nom2;
            return string.Format(CultureInfo.CurrentCulture, EdiArchiveBaseStrings.RefXslStyleSheetFile, parameters);
        }
        internal static string ArchiveCreateLabel(string nom1, string nom2)
        {
            object[] parameters = new object[2];
            parameters[0] = nom1;
            parameters[1] = nom2;
            return string.Format(CultureInfo.CurrentCulture, EdiArchiveBaseStrings.ArchiveCreateLabel, parameters);
        }
        internal static string ArchiveCreateLabelFileMissing(string nom1)
        {
            object[] parameters = new object[1];
            parameters[0] = nom1;
            return string.Format(CultureInfo.CurrentCulture, EdiArchiveBaseStrings.ArchiveCreateLabelFileMissing, parameters);
        }
        internal static string ErreurModelAbsent(string valeur1, string valeur2, string valeur3)
        {
            object[] parameters = new object[3];
            parameters[0] = valeur1;
            parameters[1] = valeur2;
            parameters[2] = valeur3;
            return string.Format(CultureInfo.CurrentCulture, EdiArchiveBaseStrings.ErreurModelAbsent, parameters);
        }
        internal static string ArchiveLogPortalOk(string nom1, string nom2)
        {
            object[] parameters = new object[2];
            parameters[0] = nom1;
            parameters[1] = nom2;
            return string.Format(CultureInfo.CurrentCulture, EdiArchiveBaseStrings.ArchiveLogPortalOk, parameters);
        }
        internal static string ArchiveLogPortalError(string nom1, string nom2)
        {
            object[] parameters = new object[2];
            parameters[0] = nom1;
            parameters[1] = nom2;
            return string.Format(CultureInfo.CurrentCulture, EdiArchiveBaseStrings.ArchiveLogPortalError, parameters);
        }

        /// <summary>
        /// The text is built by appending the header, the outcome line and the summary in that
        /// order, so the outcome always sits between the date header and the details.
        /// </summary>
        internal static string SendNotificationMessage(bool operationSuccedeed, DateTime burnDate, string archiveID, string company, string applicationName, string periodBegin, string periodEnd, string periodType)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            
            // The burn date is rendered twice: here as a short date, and later in the summary
            // through its full ToString, both depending on the current culture.
            sb.AppendFormat(SendNotificationMessageHeader, burnDate.ToShortDateString());
            // Only one outcome template is appended; both receive periodType as their only
            // argument.
            if (operationSuccedeed)
            {
                sb.AppendFormat(SendNotificationMessageSuccedeed, periodType);
            }
            else
            {
                sb.AppendFormat(SendNotificationMessageFailed, periodType);
            }
            // The arguments fill indexes 0 to 5 in this order. Every value except periodBegin gets
            // a trailing "\n"; a null company or archiveID still yields just "\n".
            sb.AppendFormat(SendNotificationMessageSummary, (company + "\n"),
                (applicationName + "\n"),
                periodBegin,
                (periodEnd + "\n"), 
                (burnDate.ToString() + "\n"),
                (archiveID + "\n"));
            return sb.ToString();
        }
        #region Constructeurs
        public EdiArchiveStrings()
        {
        }
        #endregion

    }
}
