using System;
using Valdera.Kernel.Meta;
using Bratania.Shell.Model.Main;
using Bratania.Shell.Model.Services;
using Valdera.Kernel.DateTime;


namespace Bratania.Shell.Model.Shared
{
    #region Details from: E_Portail_XslTransform.feature

    /// <summary>
    /// Interface BrataniaXslTransform.
    /// </summary>
    public interface BrataniaXslTransform : IBrataniaShellTransactable
    {
        /// <summary>
        /// Gets or sets the value of the TransformType.
        /// </summary>
        /// <value>The TransformType.</value>
        BrataniaXslTransformTransformTypeEnum TransformType { get; set; }

        /// <summary>
        /// Gets or sets the value of the ExpirationDate.
        /// </summary>
        /// <value>The ExpirationDate.</value>
        UbiDate ExpirationDate { get; set; }

    }

    #endregion Interface BrataniaXslTransform

    #region Details from: E_Portail_Login.feature

    /// <summary>
    /// Interface BrataniaLogin.
    /// </summary>
    public interface BrataniaLogin : IBrataniaShellTransactable
    {
        /// <summary>
        /// Gets or sets the value of the SBMId.
        /// </summary>
        /// <value>The SBMId.</value>
        string SBMId { get; set; }

        /// <summary>
        /// Gets or sets the value of the ServiceName.
        /// </summary>
        /// <value>The ServiceName.</value>
        string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets the value of the Login.
        /// </summary>
        /// <value>The Login.</value>
        string Login { get; set; }

        /// <summary>
        /// Gets or sets the value of the DecryptPassword.
        /// </summary>
        /// <value>The DecryptPassword.</value>
        string DecryptPassword { get; set; }

        /// <summary>
        /// Gets or sets the value of the Seed.
        /// </summary>
        /// <value>The Seed.</value>
        string Seed { get; set; }

        /// <summary>
        /// Gets or sets the value of the ExpirationDate.
        /// </summary>
        /// <value>The ExpirationDate.</value>
        UbiDate ExpirationDate { get; set; }

        /// <summary>
        /// Gets or sets the value of the KeepPassword.
        /// </summary>
        /// <value>The KeepPassword.</value>
        bool KeepPassword { get; set; }

        /// <summary>
        /// Gets or sets the value of the Password.
        /// </summary>
        /// <value>The Password.</value>
        string Password { get; set; }

        /// <summary>
        /// Gets or sets the value of the User.
        /// </summary>
        /// <value>The User.</value>
        string User { get; set; }

        //Methodes
        /// <summary>
        /// Modifies the PortalLogin.
        /// </summary>
        /// <param name="loginName">The login name.</param>
        /// <param name="password">The password.</param>
        /// <param name="keepPassword">Whether the password is kept.</param>
        void ModifyPortalLogin(string loginName, string password, bool keepPassword);

        /// <summary>
        /// Modifies the Login.
        /// </summary>
        /// <param name="serviceName">The service name.</param>
        /// <param name="login">The login.</param>
        /// <param name="pwd">The password.</param>
        /// <param name="keep">Whether the password is kept.</param>
        void ModifyLogin(string serviceName, string login, string pwd, bool keep);

        /// <summary>
        /// Only the customer code is changed on an EDI login; service name and password stay the
        /// same.
        /// </summary>
        void ModifyEdiLogin(string customerCode);
    }
    #endregion Details from: E_Portail_Login.feature

    #region Details from: E_Portail_NotificationEMail.feature

    /// <summary>
    /// Interface BrataniaNotificationEmail.
    /// </summary>
    public interface BrataniaNotificationEMail : IBrataniaShellTransactable
    {
        /// <summary>
        /// Gets or sets the value of the SBMId.
        /// </summary>
        /// <value>The SBMId.</value>
        string SBMId { get; set; }

        /// <summary>
        /// Gets or sets the value of the EMail.
        /// </summary>
        /// <value>The EMail.</value>
        string EMail { get; set; }

        /// <summary>
        /// Gets or sets the value of the Type.
        /// </summary>
        /// <value>The Type.</value>
        Bratania.Shell.Kernel.ServiceTypeEnum Type { get; set; }

        /// <summary>
        /// Gets or sets the value of the Persistent.
        /// </summary>
        /// <value>The Persistent.</value>
        bool Persistent { get; set; }

        /// <summary>
        /// Gets or sets the value of the IdentifiantRattachement.
        /// </summary>
        /// <value>The IdentifiantRattachement.</value>
        string IdentifiantRattachement { get; set; }

    }

    #endregion Interface BrataniaNotificationEmail

    #region Details from: E_Portail_Setting.feature

    /// <summary>
    /// Interface BrataniaSetting.
    /// </summary>
    public interface BrataniaSetting : IBrataniaShellTransactable
    {
        /// <summary>
        /// Gets or sets the value of the Key.
        /// </summary>
        /// <value>The Key.</value>
        string Key { get; set; }

        /// <summary>
        /// Gets or sets the value of the Value.
        /// </summary>
        /// <value>The Value.</value>
        string SettingValue { get; set; }
    }

    #endregion Interface BrataniaSetting

    #region Details from: E_Portail_CategoryOption.feature

    /// <summary>
    /// Interface BrataniaCategoryOption.
    /// </summary>
    public interface BrataniaCategoryOption : IBrataniaShellTransactable
    {
        /// <summary>
        /// Gets or sets the value of the Name.
        /// </summary>
        /// <value>The Name.</value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the value of the StringValue.
        /// </summary>
        /// <value>The StringValue.</value>
        string StringValue { get; set; }

        //Methodes
        void Update(string Valeur);
    }

    #endregion Interface BrataniaCategoryOption

    #region Details from: E_Portail_EventLog.feature

    /// <summary>
    /// Interface BrataniaEventLog.
    /// </summary>
    public interface BrataniaEventLog : IBrataniaShellTransactable
    {
        /// <summary>
        /// Gets or sets the value of the SBMId.
        /// </summary>
        /// <value>The SBMId.</value>
        string SBMId { get; set; }

        /// <summary>
        /// Gets or sets the value of the Severity.
        /// </summary>
        /// <value>The Severity.</value>
        BrataniaEventLogSeverityEnum Severity { get; set; }

        /// <summary>
        /// Gets or sets the value of the CodeEvent.
        /// </summary>
        /// <value>The CodeEvent.</value>
        string CodeEvent { get; set; }

        /// <summary>
        /// Gets or sets the value of the ItemIdentification.
        /// </summary>
        /// <value>The ItemIdentification.</value>
        string ItemIdentification { get; set; }

        /// <summary>
        /// Gets or sets the value of the Service.
        /// </summary>
        /// <value>The Service.</value>
        string Service { get; set; }

        /// <summary>
        /// Gets or sets the value of the Description.
        /// </summary>
        /// <value>The Description.</value>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the value of the CreationDate.
        /// </summary>
        /// <value>The CreationDate.</value>
        UbiDate CreationDate { get; set; }

        /// <summary>
        /// Gets or sets the value of the CreationTime.
        /// </summary>
        /// <value>The CreationTime.</value>
        UbiTime CreationTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsArchive.
        /// True if IsArchive, false if not.
        /// </summary>
        /// <value>The IsArchive.</value>
        bool IsArchive { get; set; }

        /// <summary>
        /// Gets or sets the value of the SaveFolder.
        /// </summary>
        /// <value>The SaveFolder.</value>
        string SaveFolder { get; set; }

        /// <summary>
        /// Joins CreationDate and CreationTime into one value, which makes sorting and comparing
        /// easier.
        /// </summary>
        DateTime CreationDateTime { get; }
    }
    #endregion Details from: E_Portail_EventLog.feature
}

namespace Bratania.Shell.Model.Shared {
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Web.Services;
    using System.Xml.Serialization;
    using Valdera.Kernel.DateTime;
    using Bratania.Shell.Kernel;
    using System.Security.Cryptography.X509Certificates;
    using Valdera.Kernel.Collections;
    using Sage.Shared.Core;
using Bratania.Shell.Model.Main;

    #region Class IBrataniaCertificatValue

    /// <summary>
    /// Interface IBrataniaCertificatValue.
    /// </summary>
    public interface IBrataniaCertificatValue
    {
        /// <summary>
        /// The raw certificate bytes are read-only; the descriptive fields around them can be set
        /// independently and are not checked against it.
        /// </summary>
        byte[] Certificat {get;}
        StoreLocation LocationStore { get; set; }
        string Store { get; set; }
        bool HasPrivateKey { get; set; }
        string Issuer { get; set; }
        DateTime NotBefore { get; set; }
        DateTime NotAfter { get; set; }
        string SerialNumber { get; set; }
        string Subject { get; set; }
        string SignatureAlgorithm { get; set; }
        int Version { get; set; }
        /// <summary>
        /// Read-only handle identifying the loaded certificate.
        /// </summary>
        string Handle { get; }
    }
    #endregion Interface IBrataniaCertificatValue

    #region Class BrataniaXslTransformTransformTypeEnum

    /// <summary>
    /// BrataniaXslTransformTransformTypeEnum.
    /// </summary>
    [EnumSqlType(typeof(Int64), ResourceManagerHolder = typeof(BrataniaSharedBaseStrings))]
	[EnumOrderedMembers(true)]
    public enum BrataniaXslTransformTransformTypeEnum : long
    {
		/// <summary>
        /// Enumeration member "None".
        /// </summary>
		[EnumMemberPosition(9)]
        None = 0,

		/// <summary>
        /// Enumeration member "XslTva".
        /// </summary>
		[EnumMemberPosition(0)]
        XslTva = 1,

		/// <summary>
        /// Enumeration member "XslDucs".
        /// </summary>
		[EnumMemberPosition(1)]
        XslDucs = 2,

		/// <summary>
        /// Enumeration member "XslTdfc".
        /// </summary>
		[EnumMemberPosition(2)]
        XslTdfc = 3,

		/// <summary>
        /// Enumeration member "XslBanking".
        /// </summary>
		[EnumMemberPosition(3)]
        XslBanking = 4,

		/// <summary>
        /// Enumeration member "XslDads".
        /// </summary>
		[EnumMemberPosition(4)]
        XslDads = 5,

		/// <summary>
        /// Enumeration member "XslDue".
        /// </summary>
		[EnumMemberPosition(5)]
        XslDue = 6,

		/// <summary>
        /// Enumeration member "XslDna".
        /// </summary>
		[EnumMemberPosition(6)]
        XslDna = 7,

		/// <summary>
        /// Enumeration member "XslIjss".
        /// </summary>
		[EnumMemberPosition(7)]
        XslIjss = 8,

		/// <summary>
        /// Enumeration member "XslDadsuAssur".
        /// </summary>
		[EnumMemberPosition(8)]
        XslDadsuAssur = 9,

		/// <summary>
        /// Enumeration member "XslIjssInscription".
        /// </summary>
		[EnumMemberPosition(10)]
        XslIjssInscription = 10,

		/// <summary>
        /// Enumeration member "XslRibToIban".
        /// </summary>
		[EnumMemberPosition(11)]
        XslRibToIban = 11,

		/// <summary>
        /// Enumeration member "XslFacturage".
        /// </summary>
		[EnumMemberPosition(12)]
        XslFacturage = 12,

		/// <summary>
        /// Enumeration member "XslDadsInscription".
        /// </summary>
		[EnumMemberPosition(13)]
        XslDadsInscription = 13,

		/// <summary>
        /// Enumeration member "XslPaiement".
        /// </summary>
		[EnumMemberPosition(14)]
        XslPaiement = 14,

		/// <summary>
        /// Enumeration member "XslAttestationEmployeur".
        /// </summary>
		[EnumMemberPosition(15)]
        XslAttestationEmployeur = 15,

		/// <summary>
        /// Enumeration member "XslEdiRequete".
        /// </summary>
		[EnumMemberPosition(16)]
        XslEdiRequete = 16,

		/// <summary>
        /// Enumeration member "XslDsn".
        /// </summary>
		[EnumMemberPosition(17)]
        XslDsn = 17,
    }
    #endregion Enumeration BrataniaXslTransformTransformTypeEnum
  
    #region Class BrataniaEventLogSeverityEnum

    /// <summary>
    /// BrataniaEventLogSeverityEnum.
    /// </summary>
    [EnumSqlType(typeof(Int64), ResourceManagerHolder = typeof(BrataniaSharedBaseStrings))]
	[EnumOrderedMembers(true)]
    public enum BrataniaEventLogSeverityEnum : long
    {
		/// <summary>
        /// Enumeration member "None".
        /// </summary>
		[EnumMemberPosition(6)]
        None = 0,

		/// <summary>
        /// Enumeration member "Information".
        /// </summary>
		[EnumMemberPosition(0)]
        Information = 1,

		/// <summary>
        /// Enumeration member "Warning".
        /// </summary>
		[EnumMemberPosition(1)]
        Warning = 2,

		/// <summary>
        /// Enumeration member "Error".
        /// </summary>
		[EnumMemberPosition(2)]
        Error = 3,

		/// <summary>
        /// Enumeration member "ArchiveInformation".
        /// </summary>
		[EnumMemberPosition(3)]
        ArchiveInformation = 17,

		/// <summary>
        /// Enumeration member "ArchiveWarning".
        /// </summary>
		[EnumMemberPosition(4)]
        ArchiveWarning = 18,

		/// <summary>
        /// Enumeration member "ArchiveError".
        /// </summary>
		[EnumMemberPosition(5)]
        ArchiveError = 19,

		/// <summary>
        /// Enumeration member "CommerceInformation".
        /// </summary>
		[EnumMemberPosition(7)]
        CommerceInformation = 20,

		/// <summary>
        /// Enumeration member "CommerceWarning".
        /// </summary>
		[EnumMemberPosition(8)]
        CommerceWarning = 21,

		/// <summary>
        /// Enumeration member "CommerceError".
        /// </summary>
		[EnumMemberPosition(9)]
        CommerceError = 22,
    }
    #endregion Enumeration BrataniaEventLogSeverityEnum

    #region Class IBrataniaPortailSage

    /// <summary>
    /// Interface IBrataniaPortailSage.
    /// </summary>
    public interface IBrataniaPortailSage : IProcess
    {
        /// <summary>
        /// The proxy is chosen for each target address, so different portal addresses can use
        /// different proxies.
        /// </summary>
        System.Net.IWebProxy GetWebProxy(string adresse);
        IBrataniaSharedManager Manager { get; }
    }

    #endregion Interface IBrataniaPortailSage

    #region Delegate DelegateSplashMessage

    /// <summary>
    /// DelegateSplashMessage.
    /// </summary>
    /// <param name="e">The e.</param>
    /// <param name="strTab">The strTab.</param>
    public delegate void DelegateSplashMessage(EventHandler e, string[] strTab);
    #endregion Delegate DelegateSplashMessage

    #region Delegate AskPasswordPortal

    /// <summary>
    /// AskPasswordPortal.
    /// </summary>
    /// <param name="login">The login.</param>
    /// <param name="test">The test.</param>
    public delegate object[] AskPasswordPortal(string login, bool test);
    #endregion Delegate AskPasswordPortal
}
