/*
 * Represents one archive record in the business layer. Its fields are held in the base class's
 * typed property store, keyed by the properties of the ArchiveModel returned from GetFactory.
 * Transfer, state change, duplication and folder-tag update run locally when Layer is Bizlog; on
 * any other layer they are forwarded to the ArchivesRelay sub-relay. A transfer writes the archive
 * and its summary items into an XML file, saves it, and then moves the record to Transferred. Each
 * state change first commits the new status, then may log an event, and finally mails the
 * subscribers whose ApplicationCode equals CodeApp. The nested Factory creates instances and
 * queues SQL patches for databases whose stored meta-model version is below 4.
 */
using Bratania.Services.Archives.Bizlog.Main;
using Bratania.Services.Archives.Model.Archive;
using Bratania.Services.Archives.Model.Main;
using Bratania.Shell.Bizlog.Main;
using Bratania.Shell.Bizlog.Services;
using Bratania.Shell.Model.Services;
using Bratania.Shell.Model.Shared;
using System;
using System.Collections.Generic;
using System.Xml;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Domains;
using Valdera.Kernel.IO;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Meta.Information;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Web.Mail;

namespace Bratania.Services.Archives.Bizlog.Archive
{
    #region Factory

    /// <summary>
    /// The constructor is private, so outside code gets instances only through Factory.NewInstance.
    /// </summary>
    [Serializable]
    public sealed class ArchiveObject : ArchivesObject, IArchive
    {
        ArchiveObject(ArchiveModel model, UbiMainManager mainManager) : base(model, mainManager)
        {
            // ConstructorUserCode is an empty hook that runs after the base constructor has bound
            // the model and manager.
            ConstructorUserCode();
        }

        #region SourceData

        public string SourceData
        {
            // Each string property reads and writes the base store through the matching
            // ArchiveModel property; the class itself does no validation or trimming.
            get { return StringPropertyValue(Model.SourceDataProperty); }
            set { SetStringPropertyValue(Model.SourceDataProperty, value); }
        }

        #endregion
        #region StatusLabel

        public string StatusLabel
        {
            get { return StringPropertyValue(Model.StatusLabelProperty); }
            set { SetStringPropertyValue(Model.StatusLabelProperty, value); }
        }

        #endregion
        #region PeriodBegin

        public string PeriodBegin
        {
            get { return StringPropertyValue(Model.PeriodBeginProperty); }
            set { SetStringPropertyValue(Model.PeriodBeginProperty, value); }
        }

        #endregion
        #region PeriodeEnd

        /// <summary>
        /// In the XML export, this property is written under the element name PeriodEnd.
        /// </summary>
        public string PeriodeEnd
        {
            get { return StringPropertyValue(Model.PeriodeEndProperty); }
            set { SetStringPropertyValue(Model.PeriodeEndProperty, value); }
        }

        #endregion
        #region Identifiant

        public string Identifiant
        {
            get { return StringPropertyValue(Model.IdentifiantProperty); }
            set { SetStringPropertyValue(Model.IdentifiantProperty, value); }
        }

        #endregion
        #region Commentaire

        public string Commentaire
        {
            get { return StringPropertyValue(Model.CommentaireProperty); }
            set { SetStringPropertyValue(Model.CommentaireProperty, value); }
        }

        #endregion
        #region SourceArchive

        public string SourceArchive
        {
            get { return StringPropertyValue(Model.SourceArchiveProperty); }
            set { SetStringPropertyValue(Model.SourceArchiveProperty, value); }
        }

        #endregion
        #region TargetArchive

        public string TargetArchive
        {
            get { return StringPropertyValue(Model.TargetArchiveProperty); }
            set { SetStringPropertyValue(Model.TargetArchiveProperty, value); }
        }

        #endregion
        #region Status

        public ArchiveState Status
        {
            // The stored enum value is cast back to ArchiveState. ChangeStateArchiveImplementation
            // rewrites StatusLabel from this state every time it sets it.
            get { return (ArchiveState)EnumPropertyValue(Model.StatusProperty); }
            set { SetEnumPropertyValue(Model.StatusProperty, value); }
        }

        #endregion
        #region IdFromOther

        public string IdFromOther
        {
            get { return StringPropertyValue(Model.IdFromOtherProperty); }
            set { SetStringPropertyValue(Model.IdFromOtherProperty, value); }
        }

        #endregion
        #region SerialNumber

        public string SerialNumber
        {
            get { return StringPropertyValue(Model.SerialNumberProperty); }
            set { SetStringPropertyValue(Model.SerialNumberProperty, value); }
        }

        #endregion
        #region CodeApp

        public string CodeApp
        {
            get { return StringPropertyValue(Model.CodeAppProperty); }
            set { SetStringPropertyValue(Model.CodeAppProperty, value); }
        }

        #endregion
        #region FileTableOfContents

        public string FileTableOfContents
        {
            get { return StringPropertyValue(Model.FileTableOfContentsProperty); }
            set { SetStringPropertyValue(Model.FileTableOfContentsProperty, value); }
        }

        #endregion
        #region IdentifiantModelToc

        public string IdentifiantModelToc
        {
            get { return StringPropertyValue(Model.IdentifiantModelTocProperty); }
            set { SetStringPropertyValue(Model.IdentifiantModelTocProperty, value); }
        }

        #endregion
        #region Societe

        public string Societe
        {
            get { return StringPropertyValue(Model.SocieteProperty); }
            set { SetStringPropertyValue(Model.SocieteProperty, value); }
        }

        #endregion
        #region TypePeriod

        public TypePeriode TypePeriod
        {
            get { return (TypePeriode)EnumPropertyValue(Model.TypePeriodProperty); }
            set { SetEnumPropertyValue(Model.TypePeriodProperty, value); }
        }

        #endregion
        #region FileSave

        public string FileSave
        {
            get { return StringPropertyValue(Model.FileSaveProperty); }
            set { SetStringPropertyValue(Model.FileSaveProperty, value); }
        }

        #endregion
        #region IsArchive

        public bool IsArchive
        {
            // The XML export writes this value with bool.ToString, so it appears as True or False.
            get { return BooleanPropertyValue(Model.IsArchiveProperty); }
            set { SetBooleanPropertyValue(Model.IsArchiveProperty, value); }
        }

        #endregion
        #region Version

        public string Version
        {
            get { return StringPropertyValue(Model.VersionProperty); }
            set { SetStringPropertyValue(Model.VersionProperty, value); }
        }

        #endregion
        #region CreationStamp

        public UbiTimestamp CreationStamp
        {
            // FillDefaultValues does not reset this value. Duplicate copies it to the new record,
            // but it does not copy ModificationStamp or Siret.
            get { return TimestampPropertyValue(Model.CreationStampProperty); }
            set { SetTimestampPropertyValue(Model.CreationStampProperty, value); }
        }

        #endregion
        #region ModificationStamp

        public UbiTimestamp ModificationStamp
        {
            get { return TimestampPropertyValue(Model.ModificationStampProperty); }
            set { SetTimestampPropertyValue(Model.ModificationStampProperty, value); }
        }

        #endregion
        #region Siret

        public string Siret
        {
            get { return StringPropertyValue(Model.SiretProperty); }
            set { SetStringPropertyValue(Model.SiretProperty, value); }
        }

        #endregion
        #region ArchiveSummuryItem

        public UbiList<IArchiveSummaryItem> ArchiveSummuryItem
        {
            // The 'as' cast gives null when the stored collection is not a UbiList of
            // IArchiveSummaryItem. Code that enumerates it, such as the XML builder and Duplicate,
            // relies on a real list.
            get { return (CollectionPropertyValue(Model.ArchiveSummuryItemProperty) as UbiList<IArchiveSummaryItem>); }
        }

        #endregion

        #region GetFromArchiveSummuryItem

        public IArchiveSummaryItem GetFromArchiveSummuryItem(string identifiantArchive)
        {
            // The lookup goes through the global secondary index by the given identifier. It is
            // not restricted to this archive's own ArchiveSummuryItem list, and the 'as' cast
            // gives null for a match of another type.
            return (World.ArchiveModel.ArchiveSummaryItemModel.IdxSecondaryArchiveItemIndex.GetFirstThat(MainManagerObject, identifiantArchive) as IArchiveSummaryItem);
        }

        #endregion
        #region ModelSummuryHeader

        public IModelSummaryHeader ModelSummuryHeader
        {
            // Duplicate copies this header only if the manager can still find a header with the
            // same Identifiant.
            get { return (GetPropertyValue(Model.ModelSummuryHeaderProperty) as IModelSummaryHeader); }
            set { SetPropertyValue(Model.ModelSummuryHeaderProperty, value); }
        }

        #endregion




        public bool Transferer(string strName)
        {
            // All four public operations use the same dispatch: on the Bizlog layer they run the
            // private implementation on this instance; on any other layer the relay carries this
            // object and the arguments across.
            if (Layer == LayerEnum.Bizlog)
            {
                return TransfererImplementation(strName);
            }
            else
            {
                return ProxyContext.Relay.GetSubRelay<ArchivesRelay>().ArchiveTransferer(this, strName);
            }
        }

        public void ChangeStateArchive(ArchiveState state, string label, string dest, bool gravure)
        {
            if (Layer == LayerEnum.Bizlog)
            {
                ChangeStateArchiveImplementation(state, label, dest, gravure);
            }
            else
            {
                ProxyContext.Relay.GetSubRelay<ArchivesRelay>().ArchiveChangeStateArchive(this, state, label, dest, gravure);
            }
        }

        public IArchive Duplicate()
        {
            if (Layer == LayerEnum.Bizlog)
            {
                return DuplicateImplementation();
            }
            else
            {
                return ProxyContext.Relay.GetSubRelay<ArchivesRelay>().ArchiveDuplicate(this);
            }
        }

        public IArchive UpdateArchiveFolderTag(string tag)
        {
            if (Layer == LayerEnum.Bizlog)
            {
                return UpdateArchiveFolderTagImplementation(tag);
            }
            else
            {
                return ProxyContext.Relay.GetSubRelay<ArchivesRelay>().ArchiveUpdateArchiveFolderTag(this, tag);
            }
        }

        ArchiveModel Model
        {
            // Every property accessor goes through this cast, so the factory behind the object
            // must be an ArchiveModel.
            get { return (GetFactory() as ArchiveModel); }
        }

        Factory.FactoryContext FactoryContext
        {
            get { return (GetFactory().Context as Factory.FactoryContext); }
        }

        void ConstructorUserCode()
        {
        }

        /// <summary>
        /// Creates ArchiveObject instances for the "IArchive" type and decides which schema patches
        /// run when an older database is opened.
        /// </summary>
        [Serializable]
        public sealed class Factory : ArchiveModel
        {
            internal Factory(ArchivesModel model) : base(model, typeof(ArchiveObject), "IArchive")
            {
                // The context is created once per factory and takes the factory as its model.
                Context = new FactoryContext(this);
            }

            public override UbiBaseObject NewInstance(UbiMainManager mainManager)
            {
                return new ArchiveObject(this, mainManager);
            }

            protected override bool DefinesUserDefinedSchemaPatch(IUbiInformation fromInfo)
            {
                // Both patch steps below apply only to versions under 4, so this single test
                // covers them. For example, version 4 gets no patch.
                return (fromInfo.BizlogMetaModelVersion < 4);
            }

            protected override void UserDefinedSchemaPatch(IUbiInformation fromInfo, UbiSqlConnection cnx, UbiCache cache, string tableName, IList<string> sqlCommands)
            {
                // Apart from the SELECT, the patch runs nothing itself: it appends statements to
                // sqlCommands for the caller to execute. A database at version 2 gets both blocks;
                // one at version 3 gets only the SourceData rename.
                if (fromInfo.BizlogMetaModelVersion < 3)
                {
                    // Reads every row's Identifiant, so that each row can be given its own fresh
                    // GUID below.
                    using (UbiSqlResultSet set = cnx.ExecuteQuery("Select Identifiant from [" + tableName + "]"))
                    {
                        while (set.MoveNext())
                        {
                            string id = set.GetString(0);

                            // Single quotes inside the identifier are doubled to fit the SQL
                            // literal, so a'b becomes 'a''b'. A null identifier is written as an
                            // empty literal.
                            sqlCommands.Add("UPDATE " + tableName + " SET InstanceId = " + cnx.Dialect.FormatGuid(Guid.NewGuid()) + " WHERE Identifiant = '" + (id ?? string.Empty).Replace("'", "''") + "'");
                        }
                    }
                }

                if (fromInfo.BizlogMetaModelVersion < 4)
                {
                    // This statement names the Archive table directly rather than using tableName.
                    // It renames one exact SourceData value to another.
                    sqlCommands.Add("Update Archive Set SourceData='Sage 30 Start' where SourceData ='Sage Start Comptabilité Facture'");
                }
            }

            #region FactoryContext

            /// <summary>
            /// Carries the factory's model typed as ArchiveModel over the base ArchivesObject
            /// context.
            /// </summary>
            public sealed class FactoryContext : global::Bratania.Services.Archives.Bizlog.Main.ArchivesObject.Factory.FactoryContext
            {
                internal FactoryContext(ArchiveModel model) : base(model)
                {
                    FactoryContextConstructorUserCode();
                }

                public new ArchiveModel Model
                {
                    // The 'new' property hides the base Model and returns null if the base model
                    // is not an ArchiveModel.
                    get { return (base.Model as ArchiveModel); }
                }

                void FactoryContextConstructorUserCode()
                {
                }
            }

            #endregion
        }

        #endregion

        #region InstanceMethods

        public override void FillDefaultValues()
        {
            // After the base defaults, every string field except Identifiant, IdFromOther and
            // Siret is set to empty. Enum, boolean and timestamp fields keep what the base set.
            base.FillDefaultValues();
            Version = "";
            CodeApp = "";
            Commentaire = "";
            FileSave = "";
            FileTableOfContents = "";
            IdentifiantModelToc = "";
            PeriodBegin = "";
            PeriodeEnd = "";
            SerialNumber = "";
            Societe = "";
            SourceArchive = "";
            SourceData = "";
            StatusLabel = "";
            TargetArchive = "";
        }

        /// <summary>
        /// The Archive element is attached before its fields are filled. An exception part way
        /// through therefore leaves a partial element in the document; the exception is logged at
        /// debug level and then rethrown.
        /// </summary>
        void _buildArchiveInXmlDoc(XmlDocument doc, XmlElement eltDoc, bool filesContents)
        {
            XmlElement eltArchive = doc.CreateElement("Archive");
            eltDoc.AppendChild(eltArchive);
            try
            {
                // Children are appended in a fixed order. Siret, the two timestamps and
                // ModelSummuryHeader are not written to the XML.
                XmlElement eltIdentifiant = doc.CreateElement("Identifiant");
                eltIdentifiant.InnerText = Identifiant;
                eltArchive.AppendChild(eltIdentifiant);

                XmlElement eltCodeApp = doc.CreateElement("CodeApp");
                eltCodeApp.InnerText = CodeApp;
                eltArchive.AppendChild(eltCodeApp);

                XmlElement eltCommentaire = doc.CreateElement("Commentaire");
                eltCommentaire.InnerText = Commentaire;
                eltArchive.AppendChild(eltCommentaire);

                XmlElement eltFileSave = doc.CreateElement("FileSave");
                eltFileSave.InnerText = FileSave;
                eltArchive.AppendChild(eltFileSave);

                XmlElement eltFileTableOfContents = doc.CreateElement("FileTableOfContents");
                eltFileTableOfContents.InnerText = FileTableOfContents;
                eltArchive.AppendChild(eltFileTableOfContents);

                XmlElement eltIdentifiantModelToc = doc.CreateElement("IdentifiantModelToc");
                eltIdentifiantModelToc.InnerText = IdentifiantModelToc;
                eltArchive.AppendChild(eltIdentifiantModelToc);

                XmlElement eltIdFromOther = doc.CreateElement("IdFromOther");
                eltIdFromOther.InnerText = IdFromOther;
                eltArchive.AppendChild(eltIdFromOther);

                XmlElement eltIsArchive = doc.CreateElement("IsArchive");
                eltIsArchive.InnerText = IsArchive.ToString();
                eltArchive.AppendChild(eltIsArchive);

                XmlElement eltPeriodBegin = doc.CreateElement("PeriodBegin");
                eltPeriodBegin.InnerText = PeriodBegin;
                eltArchive.AppendChild(eltPeriodBegin);

                XmlElement eltPeriodEnd = doc.CreateElement("PeriodEnd");
                eltPeriodEnd.InnerText = PeriodeEnd;
                eltArchive.AppendChild(eltPeriodEnd);

                XmlElement eltSerialNumber = doc.CreateElement("SerialNumber");
                eltSerialNumber.InnerText = SerialNumber;
                eltArchive.AppendChild(eltSerialNumber);

                XmlElement eltSociete = doc.CreateElement("Societe");
                eltSociete.InnerText = Societe;
                eltArchive.AppendChild(eltSociete);

                XmlElement eltSourceArchive = doc.CreateElement("SourceArchive");
                eltSourceArchive.InnerText = SourceArchive;
                eltArchive.AppendChild(eltSourceArchive);

                XmlElement eltSourceData = doc.CreateElement("SourceData");
                eltSourceData.InnerText = SourceData;
                eltArchive.AppendChild(eltSourceData);

                XmlElement eltStatus = doc.CreateElement("Status");
                // Enum fields are written by their member names via ToString, not by their SQL
                // values.
                eltStatus.InnerText = Status.ToString();
                eltArchive.AppendChild(eltStatus);

                XmlElement eltStatusLabel = doc.CreateElement("StatusLabel");
                eltStatusLabel.InnerText = StatusLabel;
                eltArchive.AppendChild(eltStatusLabel);

                XmlElement eltTargetArchive = doc.CreateElement("TargetArchive");
                eltTargetArchive.InnerText = TargetArchive;
                eltArchive.AppendChild(eltTargetArchive);

                XmlElement eltTypePeriod = doc.CreateElement("TypePeriod");
                eltTypePeriod.InnerText = TypePeriod.ToString();
                eltArchive.AppendChild(eltTypePeriod);

                XmlElement eltVersion = doc.CreateElement("Version");
                eltVersion.InnerText = Version;
                eltArchive.AppendChild(eltVersion);

                // Each summary item appends its own content under this Archive element, with
                // filesContents passed through unchanged.
                foreach (IArchiveSummaryItem summarySummaryItem in ArchiveSummuryItem)
                {
                    summarySummaryItem.BuildItemArchiveInXmlDoc(doc, eltArchive, filesContents);
                }
            }
            catch (Exception exception)
            {
                UbiLog.Debug(exception);
                throw;
            }
        }

        /// <summary>
        /// Builds a ListArchive root holding exactly one Archive element, including file contents,
        /// and saves it to strName. Only then does it change the state, so if building or saving
        /// throws, the status is left unchanged. It returns true on every path that does not throw.
        /// </summary>
        bool TransfererImplementation(string strName)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement eltRoot = doc.CreateElement("ListArchive");
            doc.AppendChild(eltRoot);

            _buildArchiveInXmlDoc(doc, eltRoot, true);
            UbiFile.SaveXmlDocument(strName, doc);
            // The destination path becomes TargetArchive. Because the state is not Done, the mails
            // go out as a failure notice, and neither log switch has a case for Transferred.
            ChangeStateArchiveImplementation(ArchiveState.Transferred, UbiCSharpEnum.Domain.GetSqlValue(ArchiveState.Transferred).ToString(), strName, false);
            return (true);
        }

        void _sendNotification(bool archiveOperationSucceeded)
        {
            // With no SMTP host configured, no subscription is read and no mail is sent.
            string smtpHost = (BrataniaPreferences.MailerSmtpHost);
            if (string.IsNullOrEmpty(smtpHost)) return;

            foreach (IEMailResultat result in MainManager.ArchiveManager.GetAllEMailResultats())
            {
                // A subscription matches only when its ApplicationCode equals CodeApp. ErrorSucces
                // is always mailed, Succes only on success and Error only on failure. A recipient
                // listed in two matching entries receives two mails.
                if ((result.ApplicationCode == CodeApp) && ((result.Type == TypeEmail.ErrorSucces) || ((result.Type == TypeEmail.Succes) && archiveOperationSucceeded) || ((result.Type == TypeEmail.Error) && !archiveOperationSucceeded)))
                    _sendEmail(smtpHost, result.Email, archiveOperationSucceeded);
            }
        }

        void _sendEmail(string smtpHost, string to, bool archiveOperationSucceeded)
        {
            UbiMailMessage mail = new UbiMailMessage();

            mail.From = ("notification@mailer.example");
            mail.Subject = (ServiceCapabilities.Instance.FullApplicationName);
            mail.To = (to);

            // Looks for the display name of the launched application by a filter on
            // CodeApplication. The first match's ApplicationName is used, and when there is no
            // match the raw CodeApp is used.
            UbiList <IApplicationLaunch> appLaunchs = MainManager.ArchiveManager.GetApplicationLaunchs("CodeApplication = " + UbiString.Quote(CodeApp), string.Empty, string.Empty);
            string name = null;
            if (appLaunchs.Count > 0)
            {
                name = appLaunchs[0].ApplicationName;
            }
            else
            {
                name = CodeApp;
            }
            // The body uses the local time at the moment of sending, plus this archive's identity,
            // company and period fields.
            mail.Body = EdiArchiveStrings.SendNotificationMessage(archiveOperationSucceeded, System.DateTime.Now, Identifiant, Societe, name, PeriodBegin, PeriodeEnd, TypePeriod.ToString());

            // The host is set on the shared sender instance before each send, so the most recent
            // host set on that instance applies.
            UbiMailSender.Instance.SmtpServer = (smtpHost);
            UbiMailSender.Instance.Send(mail, false);
        }



        /// <summary>
        /// StatusLabel is always derived from the state's SQL value; the label argument is used
        /// only as text in the event log. The transaction commits before logging and mailing, so a
        /// failure in either leaves the new state saved.
        /// </summary>
        void ChangeStateArchiveImplementation(ArchiveState state, string label, string dest, bool gravure)
        {
            using (UbiTransactionScope utrans = new UbiTransactionScope(MainManager))
            {
                Status = state;
                StatusLabel = UbiCSharpEnum.Domain.GetSqlValue(state).ToString();
                TargetArchive = dest;
                utrans.Commit();
            }

            // gravure picks between two sets of messages. Only Done and Error write an event;
            // every other state writes nothing.
            if (gravure)
            {
                switch (state)
                {
                    case ArchiveState.Done:
                        {
                            MainManager.BrataniaMainManager.SharedManager.LogEvent(EdiArchiveBaseStrings.ArchiveGraver, Identifiant, "Clôture", BrataniaEventLogSeverityEnum.ArchiveInformation, EdiArchiveBaseStrings.ArchiveGraverOk, label, new UbiTimestamp(System.DateTime.Now));
                            break;
                        }
                    case ArchiveState.Error:
                        {
                            MainManager.BrataniaMainManager.SharedManager.LogEvent(EdiArchiveBaseStrings.ArchiveGraver, Identifiant, "Clôture", BrataniaEventLogSeverityEnum.Error, EdiArchiveBaseStrings.ArchiveGravageKo, label, new UbiTimestamp(System.DateTime.Now));
                            break;
                        }
                }
            }
            else
            {
                switch (state)
                {
                    case ArchiveState.Done:
                        {
                            MainManager.BrataniaMainManager.SharedManager.LogEvent(EdiArchiveBaseStrings.ArchiveGraverMedia, Identifiant, "Clôture", BrataniaEventLogSeverityEnum.ArchiveInformation, EdiArchiveBaseStrings.ArchiveGraverOkMedia, label, new UbiTimestamp(System.DateTime.Now));
                            break;
                        }
                    case ArchiveState.Error:
                        {
                            MainManager.BrataniaMainManager.SharedManager.LogEvent(EdiArchiveBaseStrings.ArchiveGraverMedia, Identifiant, "Clôture", BrataniaEventLogSeverityEnum.Error, EdiArchiveBaseStrings.ArchiveGravageKoMedia, label, new UbiTimestamp(System.DateTime.Now));
                            break;
                        }
                }
            }
            // Only Done counts as success. Error, Transferred and every other state notify Error
            // and ErrorSucces subscribers, while Succes subscribers are skipped.
            _sendNotification((state == ArchiveState.Done));
        }


        /// <summary>
        /// Creates a new record with a fresh GUID as Identifiant and copies the other fields,
        /// Status and StatusLabel included, inside one transaction. Summary items are duplicated
        /// after the commit, outside that transaction, and the result is reloaded through the
        /// manager by its new identifier.
        /// </summary>
        IArchive DuplicateImplementation()
        {
            IArchive archiveOut = null;
            using (UbiTransactionScope utrans = new UbiTransactionScope(MainManager))
            {
                archiveOut = MainManager.ArchiveManager.CreateArchive();
                archiveOut.CodeApp = CodeApp;
                archiveOut.Identifiant = Guid.NewGuid().ToString();
                archiveOut.Commentaire = Commentaire;
                archiveOut.CreationStamp = CreationStamp;
                archiveOut.FileSave = FileSave;
                archiveOut.FileTableOfContents = FileTableOfContents;
                archiveOut.IdentifiantModelToc = IdentifiantModelToc;
                archiveOut.IdFromOther = IdFromOther;
                archiveOut.IsArchive = IsArchive;
                archiveOut.PeriodBegin = PeriodBegin;
                if (ModelSummuryHeader != null)
                {
                    // The header is linked only when the manager can still resolve it by
                    // Identifiant; otherwise the copy has no header.
                    if (MainManager.ArchiveManager.GetModelSummaryHeader(ModelSummuryHeader.Identifiant) != null)
                        archiveOut.ModelSummuryHeader = ModelSummuryHeader;
                }
                archiveOut.PeriodeEnd = PeriodeEnd;
                archiveOut.SerialNumber = SerialNumber;
                archiveOut.Societe = Societe;
                archiveOut.SourceArchive = SourceArchive;
                archiveOut.SourceData = SourceData;
                archiveOut.Status = Status;
                archiveOut.StatusLabel = StatusLabel;
                archiveOut.TargetArchive = TargetArchive;
                archiveOut.TypePeriod = TypePeriod;
                archiveOut.Version = Version;
                utrans.Commit();
            }
            if (archiveOut != null)
            {
                // Each item makes its own copy keyed to the new archive's Identifiant; this
                // archive's list is not changed.
                foreach (IArchiveSummaryItem item in ArchiveSummuryItem)
                {
                    item.DuplicateItem(archiveOut.Identifiant);
                }
                return (MainManager.ArchiveManager.GetArchive(archiveOut.Identifiant));
            }
            return (null);
        }

        /// <summary>
        /// Stores the tag in FileSave, commits, and returns this same instance rather than a
        /// reloaded one.
        /// </summary>
        IArchive UpdateArchiveFolderTagImplementation(string tag)
        {
            using (UbiTransactionScope utrans = new UbiTransactionScope(MainManager))
            {
                FileSave = (tag);
                utrans.Commit();
            }
            return (this);
        }

        #endregion
    }
}
