/*
 * Represents one file entry of an archive summary, with typed properties over its model and the
 * operations on that entry. These operations point an XML file at a stylesheet, write the entry
 * into an XML header, change its state and copy it to another archive. Each public operation
 * checks the layer: in the Bizlog layer it runs the private Implementation method directly, and
 * otherwise it passes this item and the same arguments to the archives relay, so both paths must
 * stay in step. The state change and the copy each run inside a transaction scope that is
 * committed at the end. The nested Factory creates instances and, for databases below meta model
 * version 3, queues SQL that gives each row a new InstanceId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Xml.Xsl;
using System.Xml.XPath;

using Bratania.Services.Archives.Bizlog.Main;
using Bratania.Services.Archives.Model.Archive;
using Bratania.Services.Archives.Model.Main;
using Bratania.Shell.Model;
using Bratania.Shell.Model.EvleRa;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.IO;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Meta.Information;
using Valdera.Kernel.Sql;
using Bratania.Shell.Model.Shared;
using Bratania.Shell.Kernel;

namespace Bratania.Services.Archives.Bizlog.Archive
{
    /// <summary>
    /// Summary description for ArchiveSummaryItemObject.
    /// </summary>
    [Serializable]
    public sealed class ArchiveSummaryItemObject : ArchivesObject, IArchiveSummaryItem
    {
        /// <summary>
        /// Private, so instances come only from Factory.NewInstance. The model given here is the
        /// one every property later reaches through GetFactory.
        /// </summary>
        private ArchiveSummaryItemObject(ArchiveSummaryItemModel model, UbiMainManager mainManager)
            : base(model, mainManager)
        {
            ConstructorUserCode();
        }

        #region IArchiveSummaryItem Members

        /// <summary>
        /// The string properties are read and written through the matching property descriptor of
        /// the model, not through fields of this class.
        /// </summary>
        public string Identifiant
        {
            get { return StringPropertyValue(Model.IdentifiantProperty); }
            set { SetStringPropertyValue(Model.IdentifiantProperty, value); }
        }
        public string CheckFile
        {
            get { return StringPropertyValue(Model.CheckFileProperty); }
            set { SetStringPropertyValue(Model.CheckFileProperty, value); }
        }
        public string FileName
        {
            get { return StringPropertyValue(Model.FileNameProperty); }
            set { SetStringPropertyValue(Model.FileNameProperty, value); }
        }
        public string IdentifiantArchive
        {
            get { return StringPropertyValue(Model.IdentifiantArchiveProperty); }
            set { SetStringPropertyValue(Model.IdentifiantArchiveProperty, value); }
        }
        public string Label
        {
            get { return StringPropertyValue(Model.LabelProperty); }
            set { SetStringPropertyValue(Model.LabelProperty, value); }
        }
        public string ModelSummary
        {
            get { return StringPropertyValue(Model.ModelSummaryProperty); }
            set { SetStringPropertyValue(Model.ModelSummaryProperty, value); }
        }
        public string IdentifiantModelItemToc
        {
            get { return StringPropertyValue(Model.IdentifiantModelItemTocProperty); }
            set { SetStringPropertyValue(Model.IdentifiantModelItemTocProperty, value); }
        }
        /// <summary>
        /// Stored as an enum property. The cast turns the stored value back into an ArchiveItem.
        /// </summary>
        public ArchiveItem ItemState
        {
            get { return (ArchiveItem) EnumPropertyValue(Model.ItemStateProperty); }
            set { SetEnumPropertyValue(Model.ItemStateProperty, value); }
        }
        /// <summary>
        /// Reference to the owning archive, held as an object property rather than a string.
        /// </summary>
        public IArchive Archive
        {
            get { return (IArchive) GetPropertyValue(Model.ArchiveProperty); }
            set { SetPropertyValue(Model.ArchiveProperty, value); }
        }

        private ArchiveSummaryItemModel Model
        {
            get { return (ArchiveSummaryItemModel)GetFactory(); }
        }

        private Factory.FactoryContext FactoryContext
        {
            get { return (Factory.FactoryContext)GetFactory().Context; }
        }

        private void ConstructorUserCode()
        {
        }

        /// <summary>
        /// Returns the part of FileName after the last backslash, or the whole name when there is
        /// no backslash, or null when FileName is null. For example, C:\Data\a.xml gives a.xml, and
        /// a name ending in a backslash gives an empty string.
        /// </summary>
        public string fileWithoutPath
        {
            get
            {
                if (this.FileName != null)
                {
                    int pos = this.FileName.LastIndexOf('\\');
                    if (pos != -1)
                        return this.FileName.Substring(pos + 1);
                    else
                        return this.FileName;
                }

                return null;
            }
        }
        #endregion
        /// <summary>
        /// Modifie le document pour référencer le fichier xmlStyleSheetFile
        /// </summary>
        public void ModifyXmlFileWithStyleSheetFile(string xmlFile, string xmlStyleSheetFile, string xmlStyleSheetPath)
        {
            // In the Bizlog layer the file is edited here. In any other layer, this item and the
            // three arguments go to the archives relay instead.
            if (Layer == LayerEnum.Bizlog)
            {
                ModifyXmlFileWithStyleSheetFileImplementation(xmlFile, xmlStyleSheetFile, xmlStyleSheetPath);
            }
            else
            {
                ProxyContext.Relay.GetSubRelay<ArchivesRelay>().ArchiveSummaryItemModifyXmlFileWithStyleSheetFile(this, xmlFile, xmlStyleSheetFile, xmlStyleSheetPath);
            }
        }
        /// <summary>
        /// Loads the XML file and looks among the document's top-level nodes for an xml-stylesheet
        /// instruction whose text contains xmlStyleSheetFile. The first match has its value
        /// rewritten to the reference built from the path and the file name, and no later
        /// instruction is touched. If nothing matches, a new instruction is added. The file is
        /// saved over itself in every case, even when nothing changed.
        /// </summary>
        private void ModifyXmlFileWithStyleSheetFileImplementation(string xmlFile, string xmlStyleSheetFile, string xmlStyleSheetPath)
        {
            XmlDocument xdoc = Valdera.Kernel.IO.UbiFile.LoadXmlDocument(xmlFile);
            bool found = false;
            // Only direct children of the document are scanned, which is where processing
            // instructions placed before the root element sit. Instructions inside elements are
            // not seen.
            foreach (XmlNode xn in xdoc.ChildNodes)
            {
                XmlProcessingInstruction xpi = xn as XmlProcessingInstruction;
                if (xpi != null)
                {
                    if (xpi.Name == "xml-stylesheet")
                    {
                        // A substring test using the current culture's default comparison. A sheet
                        // named b.xsl therefore also matches an instruction that refers to ab.xsl.
                        if (CultureInfo.CurrentCulture.CompareInfo.IndexOf(xpi.Value, xmlStyleSheetFile) != -1)
                        {
                            found = true;
                            xpi.Value = EdiArchiveStrings.RefXslStyleSheetFile(xmlStyleSheetPath, xmlStyleSheetFile);
                            break;
                        }
                    }
                }
            }
            if (!found)
            {
                try
                {
                    // The value is given to CreateNode and set again on the next line. Both come
                    // from the same RefXslStyleSheetFile call with the same arguments.
                    XmlProcessingInstruction pi = (XmlProcessingInstruction)xdoc.CreateNode(XmlNodeType.ProcessingInstruction, "xml-stylesheet", EdiArchiveStrings.RefXslStyleSheetFile(xmlStyleSheetPath, xmlStyleSheetFile));
                    pi.Value = EdiArchiveStrings.RefXslStyleSheetFile(xmlStyleSheetPath, xmlStyleSheetFile);
                    // The instruction goes after an XML declaration when there is one, and at the
                    // start of the document otherwise. A failure here is only logged at debug
                    // level, and the document is then saved without the instruction.
                    if (xdoc.FirstChild is XmlDeclaration)
                        xdoc.InsertAfter(pi, xdoc.FirstChild);
                    else
                        xdoc.PrependChild(pi);
                }
                catch (Exception e)
                {
                    UbiLog.Debug(e);
                }
            }
            Valdera.Kernel.IO.UbiFile.SaveXmlDocument(xmlFile, xdoc);
        }


        /// <summary>
        /// création des éléments de l'header dans l'xml
        /// chaque appel de cette méthode va créer un objet > ItemArchive
        /// </summary>
        public void BuildItemArchiveInXmlDoc(XmlDocument document, XmlElement eltHead, bool filesContents)
        {
            // In the Bizlog layer the element is built here. Other layers pass the document, the
            // header element and the flag to the archives relay.
            if (Layer == LayerEnum.Bizlog)
            {
                BuildItemArchiveInXmlDocImplementation(document, eltHead, filesContents);
            }
            else
            {
                ProxyContext.Relay.GetSubRelay<ArchivesRelay>().ArchiveSummaryItemBuildItemArchiveInXmlDoc(this, document, eltHead, filesContents);
            }
        }
        /// <summary>
        /// Appends one ItemArchive element under eltHead with six children in a fixed order:
        /// Identifiant, FileName, IdentifiantArchive, IdentifiantModelItemToc, ItemState and Label.
        /// When filesContents is true and the file exists, a seventh FileContents child holds the
        /// text that ZipBytesDocumentToString returns for the file's bytes. When the file is
        /// missing, the method returns with the six children already appended.
        /// </summary>
        private void BuildItemArchiveInXmlDocImplementation(XmlDocument document, XmlElement eltHead, bool filesContents)
        {
            XmlElement eltItemArchive = document.CreateElement("ItemArchive");
            eltHead.AppendChild(eltItemArchive);

            XmlElement elt = document.CreateElement("Identifiant");
            elt.InnerText = this.Identifiant;
            eltItemArchive.AppendChild(elt);

            elt = document.CreateElement("FileName");
            elt.InnerText = this.FileName;
            eltItemArchive.AppendChild(elt);

            elt = document.CreateElement("IdentifiantArchive");
            elt.InnerText = this.IdentifiantArchive;
            eltItemArchive.AppendChild(elt);

            elt = document.CreateElement("IdentifiantModelItemToc");
            elt.InnerText = this.IdentifiantModelItemToc;
            eltItemArchive.AppendChild(elt);

            elt = document.CreateElement("ItemState");
            // Enum ToString gives the member name, or the number when the stored value matches no
            // defined member.
            elt.InnerText = this.ItemState.ToString();
            eltItemArchive.AppendChild(elt);

            elt = document.CreateElement("Label");
            elt.InnerText = this.Label;
            eltItemArchive.AppendChild(elt);

            ///
            /// On intègre au document le contenu des fichiers
            /// 
            if (filesContents)
            {
                // File.Exists also returns false for a null or empty FileName, so such an entry
                // keeps its six elements and gets no FileContents.
                if (!File.Exists(this.FileName))
                    return;

                string b64FileContents;
                using (System.IO.FileStream stream = new System.IO.FileStream(this.FileName, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is sized to the full file length, and it is this buffer, not
                    // tempStream, that is handed on for encoding.
                    byte[] buffer = new byte[stream.Length];
                    using (System.IO.MemoryStream tempStream = new System.IO.MemoryStream())
                    {
                        int bytesRead;

                        while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            tempStream.Write(buffer, 0, bytesRead);
                        }
                    }

                    // The shared manager turns the bytes into the string that becomes the
                    // FileContents text.
                    b64FileContents = MainManager.BrataniaMainManager.SharedManager.ZipBytesDocumentToString(buffer);
                }

                elt = document.CreateElement("FileContents");
                elt.InnerText = b64FileContents;
                eltItemArchive.AppendChild(elt);
            }
        }

        public void ChangeState(ArchiveItem state)
        {
            // In the Bizlog layer the state is set here inside a committed transaction. Other
            // layers send this item and the state through the relay.
            if (Layer == LayerEnum.Bizlog)
            {
                ChangeStateImplementation(state);
            }
            else
            {
                ProxyContext.Relay.GetSubRelay<ArchivesRelay>().ArchiveSummaryItemChangeState(this, state);
            }
        }
        public IArchiveSummaryItem DuplicateItem(string identifiant)
        {
            // In the Bizlog layer the copy is made locally. Other layers get the copy back from
            // the relay.
            if (Layer == LayerEnum.Bizlog)
            {
                return DuplicateItemImplementation(identifiant);
            }
            else
            {
                return ProxyContext.Relay.GetSubRelay<ArchivesRelay>().ArchiveSummaryItemDuplicateItem(this, identifiant);
            }
        }
        /// <summary>
        /// The single assignment is wrapped in a transaction scope on MainManager. If an exception
        /// escapes before Commit, the scope is disposed without committing.
        /// </summary>
        private void ChangeStateImplementation(ArchiveItem state)
        {
            using (UbiTransactionScope scope = new UbiTransactionScope(MainManager))
            {
                this.ItemState = state;
                scope.Commit();
            }
        }
        /// <summary>
        /// Creates a new summary item through the archive manager and copies CheckFile, FileName,
        /// IdentifiantModelItemToc, ItemState and Label into it. IdentifiantArchive takes the given
        /// identifiant, and ModelSummary and Archive are not copied. The source item is left
        /// unchanged. The new item is returned only after the scope commits.
        /// </summary>
        private IArchiveSummaryItem DuplicateItemImplementation(string identifiant)
        {
            IArchiveSummaryItem item = null;
            using (UbiTransactionScope scope = new UbiTransactionScope(MainManager))
            {
                item = this.MainManager.ArchiveManager.CreateArchiveSummaryItem();
                item.CheckFile = this.CheckFile;
                item.FileName = this.FileName;
                item.IdentifiantArchive = identifiant;
                item.IdentifiantModelItemToc = this.IdentifiantModelItemToc;
                item.ItemState = this.ItemState;
                item.Label = this.Label;
                // A fresh Guid string gives the copy its own Identifiant, distinct from the source
                // item's.
                item.Identifiant = Guid.NewGuid().ToString();
                scope.Commit();
            }
            return item;
        }

        #region Factory Helpers

        /// <summary>
        /// Model and factory in one for summary items. It creates its own context at construction
        /// and builds instances through NewInstance.
        /// </summary>
        [Serializable]
        public sealed class Factory : ArchiveSummaryItemModel
        {
            internal Factory(ArchivesModel model)
                : base(model, typeof(ArchiveSummaryItemObject), "IArchiveSummaryItem")
            {
                base.Context = new FactoryContext(this);
            }

            public override UbiBaseObject NewInstance(UbiMainManager mainManager)
            {
                return new ArchiveSummaryItemObject(this, mainManager);
            }

            protected override bool DefinesUserDefinedSchemaPatch(IUbiInformation fromInfo)
            {
                // True below meta model version 3, matching the single test inside
                // UserDefinedSchemaPatch.
                return fromInfo.BizlogMetaModelVersion < 3;

            }

            /// <summary>
            /// Queues one UPDATE per existing row, matched on Identifiant, each setting a new
            /// InstanceId. A null Identifiant is matched as an empty string and single quotes are
            /// doubled, so X'1 becomes 'X''1'. Rows sharing an Identifiant are all hit by each of
            /// their statements, so they end with the last value queued.
            /// </summary>
            protected override void UserDefinedSchemaPatch(IUbiInformation fromInfo, UbiSqlConnection cnx, UbiCache cache, string tableName, IList<string> sqlCommands)
            {
                if (fromInfo.BizlogMetaModelVersion < 3)
                {
                    using (UbiSqlResultSet rs = cnx.ExecuteQuery("Select Identifiant from [" + tableName + "]"))
                    {
                        while (rs.MoveNext())
                        {
                            string identifiant = rs.GetString(0);
                            sqlCommands.Add("UPDATE " + tableName + " SET " + "InstanceId" + String.Format(" = {0}", cnx.Dialect.FormatGuid(Guid.NewGuid())) + " WHERE " + "Identifiant" + " = '" + String.Format("{0}", (identifiant ?? string.Empty).Replace("'", "''")) + "'");
                        }
                    }
                }
            }

            /// <summary>
            /// Context type for this factory. It only narrows the base Model to
            /// ArchiveSummaryItemModel.
            /// </summary>
            public sealed class FactoryContext : ArchivesObject.Factory.FactoryContext
            {
                internal FactoryContext(ArchiveSummaryItemModel model)
                    : base(model)
                {
                    FactoryContextConstructorUserCode();
                }

                public ArchiveSummaryItemModel Model { get { return (ArchiveSummaryItemModel)base.Model; } }

                private void FactoryContextConstructorUserCode()
                {
                }
            }
        }

        #endregion
    }
}
