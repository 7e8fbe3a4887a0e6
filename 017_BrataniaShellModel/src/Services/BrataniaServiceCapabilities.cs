/*
 * Describes one product variant to the shell. It gives identity strings, image resources typed as
 * object, and a set of IsUsabled… checks that turn features on or off. Most members are read-only.
 * NotificationActive and IsProxy are the only settable ones, and ByCommandLine accepts a command
 * string.
 */
using System;
using Valdera.Kernel.DateTime;
using Bratania.Shell.Kernel;

namespace Bratania.Shell.Model.Services
{
    #region Class BrataniaServicesCapabilities

    /// <summary>
    /// Interface BrataniaServiceCapabilities.
    /// </summary>
    public interface BrataniaServiceCapabilities
    {
        BrataniaServiceCapabilitiesProductTypeEnum ProductType { get; }
        string DataBaseFileName { get; }
        string ProductName { get; }

        string ProductId { get; }

        string ProductVersion { get; }

        string ProductInternalVersion { get; }

        string ProductIDDN { get; }

        string AuthorizationPortalName { get; }
        string AuthorizationEdiName { get; }

        /// <summary>
        /// Image members are typed as object, so callers must cast them to whatever type the
        /// implementation returns.
        /// </summary>
        object ApplicationIcon { get; }
        object AboutDialogImage { get; }
        string CompanyName { get; }
        object ApplicationSplashScreen { get; }
        object InfoWizardImage { get; }
        object WizardSmallImage { get; }
        object ToasterBackground { get; }

        /// <summary>
        /// Written in full because this interface uses the Kernel enum, not the EvleRa enum that
        /// has the same name.
        /// </summary>
        Bratania.Shell.Kernel.ServiceOpCoCodeEnum OpCoCode { get; }
        string AuthorizationPortalArchiveName { get; }
        Boolean HasIntegratedHelp();
        string CopyrightText { get; }
        object AboutBackgroundImage { get; }
        string HelpFullPath { get; }
        bool IsUsabledDue();
        bool IsUsabledAed();
        bool IsUsabledIjss();
        bool IsValidateCGU();
        Int32 IndexPortailImage { get; }
        bool IsUsabledEdiPmt();

        Int32 IndexPortailImageList { get; }
        bool IsUsabledArchive();
        bool IsUsabledEbics();
        bool IsUsabledDadsu_Assur();
        bool IsEdiRibToIban();
        string FullApplicationName { get; }
        void ByCommandLine(string command);
        string ErrorDucsTestMessage { get; }
        /// <summary>
        /// These two flags are the only settable members, so their values can change while the
        /// product runs.
        /// </summary>
        Boolean NotificationActive { get; set; }
        Boolean IsProxy { get; set; }
        object SageUpdateImage { get; }
        string ProductInternalName { get; }
        Boolean IsUsableCerfaTva { get; }
    }

    #endregion Class BrataniaServicesCapabilities
}
