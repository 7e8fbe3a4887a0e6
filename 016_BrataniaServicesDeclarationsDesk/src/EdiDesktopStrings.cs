/*
 * Builds localized messages about declarations by filling the templates inherited from
 * EdiDesktopStringsBase with one value each. Each wrapper has the same name as the base template
 * it formats. The wrappers differ only in whether that value is a number or a text.
 */
using System;
using System.Globalization;

namespace Bratania.Services.Declarations.Desktop
{
    internal sealed class EdiDesktopStrings : EdiDesktopStringsBase
    {
        internal static string DeleteDeclarationMessage(int valeur)
        {
            // Formatting uses CurrentUICulture, so the value follows the conventions of the
            // interface language rather than CurrentCulture.
            return String.Format(CultureInfo.CurrentUICulture, EdiDesktopStringsBase.DeleteDeclarationMessage, valeur);
        }

        internal static string DeleteDeclarationDucsMessage(int valeur)
        {
            return String.Format(CultureInfo.CurrentUICulture, EdiDesktopStringsBase.DeleteDeclarationDucsMessage, valeur);
        }

        internal static string ArchiveDeclarationMessage(int valeur)
        {
            return String.Format(CultureInfo.CurrentUICulture, EdiDesktopStringsBase.ArchiveDeclarationMessage, valeur);
        }

        internal static string SaveDeclarationMessage(int valeur)
        {
            return String.Format(CultureInfo.CurrentUICulture, EdiDesktopStringsBase.SaveDeclarationMessage, valeur);
        }

        internal static string DeclarationRestoreOk(int valeur)
        {
            return String.Format(CultureInfo.CurrentUICulture, EdiDesktopStringsBase.DeclarationRestoreOk, valeur);
        }

        internal static string DeclarationNotFound(string valeur)
        {
            return String.Format(CultureInfo.CurrentUICulture, EdiDesktopStringsBase.DeclarationNotFound, valeur);
        }

        internal static string ErrorImportToIndirect(string valeur)
        {
            return String.Format(CultureInfo.CurrentUICulture, EdiDesktopStringsBase.ErrorImportToIndirect, valeur);
        }

        internal static string SaveInfoDelete(string valeur)
        {
            return String.Format(CultureInfo.CurrentUICulture, EdiDesktopStringsBase.SaveInfoDelete, valeur);
        }
    }
}
