/*
 * Declares the remote contract of the shell model and a base interface for its persistent objects.
 * Every operation in IBrataniaRemoteService takes a UbiRemotingContext as its first argument.
 * Operations on one existing object, such as a login or a category option, also take the
 * UbiRemoteKey of that instance. Several operations that create or log something return a
 * UbiRemoteKey for the new instance, which later calls such as SharedManagerDeleteLogin or
 * SharedManagerDeleteNotificationEMail accept. IBrataniaShellTransactable gathers the kernel's
 * transactable, bindable and scriptable interfaces and adds access to the main manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bratania.Shell.Model.Main;
using Bratania.Shell.Model.Shared;
using Bratania.Shell.Model.EvleRa;
using Bratania.Shell.Kernel;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Services;
using Valdera.Kernel.Collections;
using Valdera.Kernel.DateTime;
using Sage.EdiPostFront;
using System.Xml;
using Valdera.Kernel.Core;


namespace Bratania.Shell.Model.Main
{
    #region Class IBrataniaRemoteService

    /// <summary>
    /// Interface IBrataniaRemoteService.
    /// </summary>
    public interface IBrataniaRemoteService : UbiRemoteService
    {
        /// <summary>
        /// Remote form of BrataniaLogin.ModifyPortalLogin with the same three values;
        /// loginInstanceKey picks the login to change.
        /// </summary>
        void LoginModifyPortalLogin(UbiRemotingContext context, UbiRemoteKey loginInstanceKey, String loginName
            , String password, Boolean keepPassword);

        /// <summary>
        /// Remote form of BrataniaLogin.ModifyLogin, with the same parameter order after the key.
        /// </summary>
        void LoginModifyLogin(UbiRemotingContext context, UbiRemoteKey loginInstanceKey, String serviceName
            , String login, String pwd, Boolean keep);

        /// <summary>
        /// Remote form of BrataniaLogin.ModifyEdiLogin for the login chosen by loginInstanceKey.
        /// </summary>
        void LoginModifyEdiLogin(UbiRemotingContext context, UbiRemoteKey loginInstanceKey, String customerCode);

        /// <summary>
        /// Remote form of BrataniaCategoryOption.Update; the key picks the option that receives
        /// Valeur.
        /// </summary>
        void CategoryOptionUpdate(UbiRemotingContext context
            , UbiRemoteKey categoryOptionInstanceKey, String Valeur);

        void SharedManagerRemoveVolatileLogins(UbiRemotingContext context);
        /// <summary>
        /// The type is written in full because both imported namespaces, Bratania.Shell.Kernel and
        /// Bratania.Shell.Model.EvleRa, declare a ServiceTypeEnum, so the short name would be
        /// ambiguous here.
        /// </summary>
        String SharedManagerGetNotificationEMails(UbiRemotingContext context, Bratania.Shell.Kernel.ServiceTypeEnum type, System.String reference);

        Boolean SharedManagerVerifyLogin(UbiRemotingContext context);

        String SharedManagerGetProductName(UbiRemotingContext context);

        BrataniaLogin SharedManagerGetAuthorizationPortalLogin(UbiRemotingContext context);

        BrataniaLogin SharedManagerCreateTmpPortalLogin(UbiRemotingContext context
            , String loginName, String password, Boolean keepPassword);

        UbiRemoteKey SharedManagerUpdateNotificationEmail(UbiRemotingContext context
            , String sbmId, String email, Boolean persistantEmail);

        /// <summary>
        /// Uses the same Kernel ServiceTypeEnum and reference pair as
        /// SharedManagerGetNotificationEMails, so a mail created here can be found by that lookup's
        /// arguments.
        /// </summary>
        UbiRemoteKey SharedManagerCreateNotificationEmail(UbiRemotingContext context
            , Bratania.Shell.Kernel.ServiceTypeEnum type, String email, Boolean persistantEmail, String reference);

        /// <summary>
        /// The full overload carries a separate user message and an explicit timestamp.
        /// </summary>
        UbiRemoteKey SharedManagerLogEvent(UbiRemotingContext context
            , String codeEvent, String itemIdentification, String serviceName
            , BrataniaEventLogSeverityEnum severity, String userMessage
            , String errorMessage, UbiTimestamp stamp);

        /// <summary>
        /// The shorter overload has no userMessage and no stamp, so callers that need either of
        /// these use the overload above.
        /// </summary>
        UbiRemoteKey SharedManagerLogEvent(UbiRemotingContext context
            , String codeEvent, String itemIdentification, String serviceName
            , BrataniaEventLogSeverityEnum severity, String errorMessage);

        BrataniaConfigurationInfo SharedManagerLoadConnexionConfiguration(UbiRemotingContext context);

        void SharedManagerSaveConnexionConfiguration(UbiRemotingContext context
            , BrataniaConfigurationInfo configuration);

        /// <summary>
        /// Takes the same inputs as SharedManagerComputeSignature plus the signature to check
        /// against, so both sides must pass the same login, password, key, stamp and seed.
        /// </summary>
        Boolean SharedManagerCompareSignature(UbiRemotingContext context, String login
            , String password, String operationKey, DateTime stamp, String seed, String signature);

        String SharedManagerComputeSignature(UbiRemotingContext context, string login
            , String password, String operationKey, DateTime stamp, string seed);

        void SharedManagerCreatePortalLogin(UbiRemotingContext context
            , String portalName, String loginName, String password, Boolean keepPassword);

        void SharedManagerCreateXslTransform(UbiRemotingContext context
            , String authorisationUrl, String fileName
            , BrataniaXslTransformTransformTypeEnum xslTransformType, String identificateur);

        Boolean SharedManagerTestConnectionEdiPortal(UbiRemotingContext context, string adresse);

        string SharedManagerTestConnectionEvleRa(UbiRemotingContext context
            , BrataniaConfigurationInfo configuration, UbiRemoteKey testLoginKey);

        Boolean SharedManagerRetrieveFormTvaConfig(UbiRemotingContext context, string adresse);

        Boolean SharedManagerRecoverPassword(UbiRemotingContext context
            , String codeClient, String serialNumber, String emailresponse);

        /// <summary>
        /// One overload deletes by service name and the other by the key of a single login.
        /// </summary>
        void SharedManagerDeleteLogin(UbiRemotingContext context, String serviceName);

        void SharedManagerDeleteLogin(UbiRemotingContext context, UbiRemoteKey loginKey);

        void SharedManagerDownloadAllStyleSheet(UbiRemotingContext context);

        Boolean SharedManagerDownloadStyleSheet(UbiRemotingContext context, String fileName, Boolean bancaire);

        /// <summary>
        /// Pairs with SharedManagerZipBytesDocumentToString: one maps zipped text to bytes, the
        /// other maps bytes to zipped text.
        /// </summary>
        Byte[] SharedManagerUnZipDocumentToByte(UbiRemotingContext context, String innerText);

        String SharedManagerZipBytesDocumentToString(UbiRemotingContext context, byte[] document);

        /// <summary>
        /// The seed must be the one stored with the encrypted password, as on BrataniaLogin.Seed.
        /// </summary>
        String SharedManagerDecryptedPassword(UbiRemotingContext context, String str, String seed);

        String[] SharedManagerEncryptPassword(UbiRemotingContext context, String password);

        String SharedManagerConvertTypeLabelToTypeString(UbiRemotingContext context, String label);

        UbiRemoteKey SharedManagerCreateLogin(UbiRemotingContext context, String serviceName, String login, String pwd, Boolean keep);

        /// <summary>
        /// Takes the same inputs as SharedManagerCountTransfertEbics and returns the same
        /// EbicsRights type. ProductInfo is qualified with EvleRa to name the type from that
        /// namespace.
        /// </summary>
        EbicsRights SharedManagerGetEbicsRight(UbiRemotingContext context, String urlWS
            , EbicsTransfert[] tabTransfert, EvleRa.ProductInfo productInfo);

        /// <summary>
        /// Builds one EbicsTransfert from plain values, ready for the transfer arrays passed to the
        /// two rights calls.
        /// </summary>
        EbicsTransfert SharedManagerCreateTransfertEbics(UbiRemotingContext context, String codeBic
            , String identifiant, Boolean isTest, String resultat, String sens, String typeTransfert
            , String serviceType, String bankCode, String bankName, Boolean signataire);

        EbicsRights SharedManagerCountTransfertEbics(UbiRemotingContext context
            , String urlWS, EbicsTransfert[] tabTransfert, EvleRa.ProductInfo productInfo);

        String SharedManagerStyleSheetDir(UbiRemotingContext context);

        String SharedManagerDefaultEvleRaUrl(UbiRemotingContext context);

        Boolean SharedManagerNeedVerifyLoginPassword(UbiRemotingContext context, String identifiant, String authorizationPortalName);

        void SharedManagerDeleteNotificationEMail(UbiRemotingContext context, UbiRemoteKey EmailKey);

        /// <summary>
        /// Upload only reads the given stream. Download takes it by ref, so the call may replace
        /// the caller's stream with a different one.
        /// </summary>
        Boolean SharedManagerDataUpload(UbiRemotingContext context, String refName, Stream refStream);

        Boolean SharedManagerDataDownload(UbiRemotingContext context, String refName, ref Stream refStream);
        /// <summary>
        /// The output is written to outputFile, which the caller supplies and keeps owning.
        /// </summary>
        void SharedManagerTransformByXSLView(UbiRemotingContext context
            , XmlDocument doc, String stylesheet, Stream outputFile);

        Boolean SharedManagerTestServeur(UbiRemotingContext context);

        UbiRemoteKey SharedManagerCreateCategory(UbiRemotingContext context, String Name, String Valeur);

        /// <summary>
        /// The last three filters are nullable Booleans, unlike StoreLocationUser, so each one can
        /// be left unset.
        /// </summary>
        List<IBrataniaCertificatValue> SharedManagerGetListCertificat(UbiRemotingContext context, String store, Boolean StoreLocationUser, Boolean? hasPrivateKey, Boolean? ExportPrivateKey, Boolean? withAutority);

        void SharedManagerDeleteLogEvents(UbiRemotingContext context, string[] tabIdentifiant);

        bool SharedManagerIsServerNotFailed(UbiRemotingContext context);

        bool SharedManagerFileExist(UbiRemotingContext context, string fileName, bool fromDataRacine);

        EdiPostFrontManager SharedManagerPostFrontManager(UbiRemotingContext context);

        void SharedManagerCreateEdiLogin(UbiRemotingContext context, string customerCode);

        /// <summary>
        /// Returns a key rather than a BrataniaLogin, unlike
        /// SharedManagerGetAuthorizationPortalLogin.
        /// </summary>
        UbiRemoteKey SharedManagerGetAuthorizationEdiLogin(UbiRemotingContext context);

        void SharedManagerGetIsProvisionningOpen(UbiRemotingContext context);
    }

    #endregion Class IBrataniaRemoteService

    #region Class IBrataniaShellTransactable

    /// <summary>
    /// Interface IBrataniaShellTransactable.
    /// </summary>
    public interface IBrataniaShellTransactable : UbiTransactable, UbiPropertyContainer, UbiBindable, UbiClassInstance, UbiScriptable, IUbiInstanceIdHolder
    {
        /// <summary>
        /// Gives each transactable object access to the main manager.
        /// </summary>
        IBrataniaMainManager MainManager { get; }
    }

    #endregion Interface IBrataniaShellTransactable
}
