/*
 * Feeds grids of EDI declarations and their status details from two kinds of source. One kind
 * reads live declaration objects through the declaration manager. The other reads an XML purge
 * document of DECLARATION elements with STATUS children. Each data source names its key columns,
 * builds rows keyed by those values, finds an object again from a key, and adds a computed
 * IconIndex column. Declaration and purge rows all get their icon number from
 * BrataniaDeclGridDataSource.ComputeImageIndex, while status details use their own chain; the
 * purge sources share one XmlDocument through the parent's Document property, and EdiDesktop
 * caches one group-bar tag.
 */
#region Using directives

using System;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using System.Reflection;
using Bratania.Shell.Winform;
using Valdera.Kernel.Meta;
using Bratania.Services.Declarations.Bizlog.Declaration;
using Bratania.Services.Declarations.Protocol;
using Bratania.Services.Declarations.Model.Declaration;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.DateTime;
using Bratania.Shell.Model.Shared;
using System.Collections.Generic;
using Janus.Windows.GridEX;

#endregion

namespace Bratania.Services.Declarations.Desktop
{
    /// <summary>
    /// Lists the status details of declarations as flat rows, keyed by the seven columns of
    /// GetIndexNames, and serves as the sub-list under each declaration row.
    /// </summary>
    public class BrataniaStatusGridDataSource : BrataniaGridDataSource
    {
        #region Constructor and overrides
        public BrataniaStatusGridDataSource(IEdiDeclarationManager manager)
            : base(typeof(EdiStatusDetailObject), (UbiManager)manager)
        {
            // IconIndex is not a property of the status object, so the grid gets it from
            // GetIconIndex for each row.
            AddComputedField("IconIndex", typeof(int), new ComputeBrataniaGridPropertyValueDelegate(GetIconIndex));
        }

        /// <summary>
        /// Replaces the rows with every status detail of every declaration in src, in declaration
        /// order and then status order. Each element of src is cast to EdiDeclaration, so any other
        /// element type throws inside the try.
        /// </summary>
        public void SetDeclarations(IList src)
        {
            try
            {
                ArrayList arraylist = new ArrayList();
                // Clearing the key map first keeps keys from a previous call from resolving to
                // rows that are no longer shown.
                _innerList.Clear();
                foreach (EdiDeclaration d in src)
                {
                    UbiList<EdiStatusDetail> statuses = d.StatusDetails;
                    for (int i = 0; i < statuses.Count; i++)
                    {
                        object[] keys = GetIndexValue(statuses[i]);
                        BrataniaGridRow row = CreateRow(keys);
                        arraylist.Add(row);
                        // The same row object goes into both the displayed list and the map under
                        // its hash key, so key lookups and the grid see one row.
                        _innerList.Add(GetHashKey(keys), row);
                    }
                }

                // DataSource is set only after the loop, so the grid is rebound once; a null
                // DataMember binds the list itself.
                DataSource = arraylist;
                DataMember = null;
            }
            catch (Exception e) // Ne pas utiliser UbiCatch
            {
                // A failure is only logged at debug level and not rethrown. _innerList may then
                // hold only the rows added before it, while DataSource keeps its earlier value.
                UbiLog.Debug(e);
            }
        }

        /// <summary>
        /// The first matching test wins, so order matters. A status that is both an EDI portal
        /// status and an error status gets 3 or 4, never the error's 5. A PartlyRejected status
        /// that is neither portal nor error gets 13, and a status matching no test that is not
        /// final gets 0.
        /// </summary>
        private object GetIconIndex(BrataniaGridRow r, string name)
        {
            EdiStatusDetail statusDetail = (EdiStatusDetail)r.UnderlyingObject;
            DeclarationBizlogStatusEnum status = statusDetail.Status;
            bool isFinal = statusDetail.IsFinalStatus;
            IEdiDeclarationManager manager = (IEdiDeclarationManager)_manager;

            int result = 0;
            if (status == DeclarationBizlogStatusEnum.ReceivedBySBM)
            {
                result = 1;
            }
            else if (status == DeclarationBizlogStatusEnum.RejectedBySage)
            {
                result = 5;
            }
            else if (statusDetail.Status == DeclarationBizlogStatusEnum.ReceivedByEdiPartner || status == DeclarationBizlogStatusEnum.InProgress)
            {
                result = 3;
            }
            else if (statusDetail.IsEdiPortalStatus)
            {
                if (isFinal)
                {
                    result = 4;
                }
                else
                {
                    result = 3;
                }
            }
            else if (statusDetail.IsErrorStatus)
            {
                result = 5;
            }
            else if (statusDetail.Status == DeclarationBizlogStatusEnum.PartlyRejected)
            {
                result = 13;
            }
            else if (statusDetail.Status == DeclarationBizlogStatusEnum.EdiPartnerSendError)
            {
                result = 5;
            }
            else if (statusDetail.Status == DeclarationBizlogStatusEnum.PostedThenClosed)
            {
                result = 12;
            }
            else if (statusDetail.Status == DeclarationBizlogStatusEnum.InProgressWithErrors)
            {
                result = 14;
            }
            else if (statusDetail.Status == DeclarationBizlogStatusEnum.InProgressWithAcceptance || statusDetail.Status == DeclarationBizlogStatusEnum.PartnerConformant)
            {
                result = 11;
            }
            else if (statusDetail.Status == DeclarationBizlogStatusEnum.RejectOrAnomaly)
            {
                result = 15;
            }
            else if (isFinal)
            {
                result = 4;
            }

            return result;
        }

        /// <summary>
        /// Status details have no child list, so rows of this source never expand.
        /// </summary>
        public override BrataniaGridDataSource CreateSubList(BrataniaGridRow row, PropertyInfo pi)
        {
            return null;
        }

        /// <summary>
        /// FindObject reads the key by position in this order: the two periods as UbiDate and the
        /// rest as strings.
        /// </summary>
        public override string[] GetIndexNames()
        {
            return new string[] {
                "DeclarationId",
                "TaxDebtorId",
                "RecipientId",
                "FacilityId",
                "PeriodBegin",
                "PeriodEnd",
                "StatusId"
            };
        }

        /// <summary>
        /// A key element of any other type makes its cast throw InvalidCastException.
        /// </summary>
        public override object FindObject(object[] key)
        {
            return ((IEdiDeclarationManager)_manager).GetStatusDetail(
                (string)key[0],
                (string)key[1],
                (string)key[2],
                (string)key[3],
                (UbiDate)key[4],
                (UbiDate)key[5],
                (string)key[6]);
        }
        #endregion

    }

    /// <summary>
    /// Lists declarations keyed by SBMId alone, with two computed columns: IconIndex and the portal
    /// Login.
    /// </summary>
    public class BrataniaDeclGridDataSource : BrataniaGridDataSource
    {
        #region Constructor and overrides
        /// <summary>
        /// Used only to look up a declaration's login in GetLogin.
        /// </summary>
        private IBrataniaSharedManager _sharedManager;
        public BrataniaDeclGridDataSource(IEdiDeclarationManager manager, IBrataniaSharedManager sharedManager) : base(typeof(EdiDeclarationObject), (UbiManager)manager)
        {
            _sharedManager = sharedManager;
            AddComputedField("IconIndex", typeof(int), new Bratania.Shell.Winform.ComputeBrataniaGridPropertyValueDelegate(GetIconIndex));
            AddComputedField("Login", typeof(string), new Bratania.Shell.Winform.ComputeBrataniaGridPropertyValueDelegate(GetLogin));
        }

        /// <summary>
        /// The service name is the portal name from DeclarationCapabilities followed by the
        /// declaration's SBMId. A missing declaration, a missing login or an empty login value all
        /// give an empty string, so the cell is never null.
        /// </summary>
        private object GetLogin(BrataniaGridRow r, string name)
        {
            EdiDeclaration decl = (EdiDeclaration)r.UnderlyingObject;
            if (decl != null)
            {
                BrataniaLogin login = _sharedManager.GetLoginByServiceName(DeclarationCapabilities.Instance.AuthorizationPortalName + decl.SBMId);
                if (login != null && !string.IsNullOrEmpty(login.Login))
                {
                    return login.Login;
                }
            }
            return string.Empty;
        }

        private object GetIconIndex(BrataniaGridRow r, string name)
        {
            EdiDeclaration d = (EdiDeclaration)r.UnderlyingObject;
            return ComputeImageIndex(d);
        }

        /// <summary>
        /// Shared by the declaration grid and both purge grids. Tests run in order and the first
        /// match wins: a rescue status gives 1 whatever its other flags, and a composite status in
        /// error gives 5 before the plain error test is reached. With no match the result is 0.
        /// </summary>
        public static int ComputeImageIndex(EdiDeclaration declaration)
        {
            int result = 0;
            if (declaration.Status == DeclarationBizlogStatusEnum.ReceivedBySBM || declaration.IsRescueStatus || declaration.IsRedirectTransfertStatus)
            {
                result = 1;
            }
            else if (declaration.Status == DeclarationBizlogStatusEnum.RejectedBySage)
            {
                result = 5;
            }
            else if (declaration.IsRedirectTransfertStatus)
            {
                result = 4;
            }
            else if (declaration.IsEvleRaStatus)
            {
                result = 10;
            }
            else if (declaration.IsEdiPortalStatus)
            {
                if (declaration.IsFinalStatus)
                {
                    result = 4;
                }
                else
                {
                    result = 3;
                }
            }
            else if (declaration.IsCompositeStatus)
            {
                // Composite statuses take only two values: 5 when in error, otherwise 3.
                if (declaration.IsErrorStatus)
                {
                    result = 5;
                }
                else
                {
                    result = 3;
                }
            }
            else if (declaration.IsErrorStatus || declaration.IsSendErrorStatus)
            {
                result = 5;
            }
            else if (declaration.IsFinalStatusOther)
            {
                // IsFinalStatusOther is tested before the explicit values below, so a status
                // matching it gets 4 even when it is PartlyRejected or PostedThenClosed.
                result = 4;
            }
            else if (declaration.Status == DeclarationBizlogStatusEnum.PartlyRejected)
            {
                result = 13;
            }
            else if (declaration.Status == DeclarationBizlogStatusEnum.EdiPartnerSendError)
            {
                result = 5;
            }
            else if (declaration.Status == DeclarationBizlogStatusEnum.PostedThenClosed)
            {
                result = 12;
            }
            else if (declaration.Status == DeclarationBizlogStatusEnum.InProgressWithErrors)
            {
                result = 14;
            }
            else if (declaration.Status == DeclarationBizlogStatusEnum.InProgressWithAcceptance || declaration.Status == DeclarationBizlogStatusEnum.PartnerConformant)
            {
                result = 11;
            }
            else if (declaration.Status == DeclarationBizlogStatusEnum.RejectOrAnomaly)
            {
                result = 15;
            }
            return result;
        }

        /// <summary>
        /// Each expanded declaration gets a fresh status source over its own StatusDetails. When it
        /// has none, the source is returned empty rather than null.
        /// </summary>
        public override BrataniaGridDataSource CreateSubList(BrataniaGridRow row, PropertyInfo pi)
        {
            BrataniaStatusGridDataSource ds = new BrataniaStatusGridDataSource((IEdiDeclarationManager)_manager);
            EdiDeclarationObject ob = (EdiDeclarationObject)row.UnderlyingObject;
            if (ob.HasStatusDetails)
            {
                ds.SetDataSource(ob.StatusDetails);
            }
            return ds;
        }

        public override string[] GetIndexNames()
        {
            // A single-column key, because GetDeclaration in FindObject takes only the SBMId.
            return new string[] { "SBMId" };
        }

        public override object FindObject(object[] key)
        {
            return ((IEdiDeclarationManager)_manager).GetDeclaration((string)key[0]);
        }
        #endregion

    }


    /// <summary>
    /// A row over an XmlElement from the purge document, whose values come from the element's
    /// attributes instead of object properties.
    /// </summary>
    public class BrataniaPurgeGridRow : BrataniaGridRow
    {
        #region Constructor and overrides
        public BrataniaPurgeGridRow(BrataniaGridDataSource ds, object[] key)
            : base(ds, key)
        {
        }
        /// <summary>
        /// IconIndex is handed to the data source's computed field. Other names are read from an
        /// attribute of the same name and converted by name; when no such attribute exists, they
        /// are mapped to another attribute or derived. Any other name, or a null element, gives
        /// null.
        /// </summary>
        public override object GetField(string propName)
        {
            XmlElement e = (XmlElement)UnderlyingObject;
            // Checked before the element, so the icon is computed even when the row's element is
            // null.
            if (propName == "IconIndex")
            {
                return _ds.ComputeField(this, propName);
            }

            if (e != null)
            {
                if (e.HasAttribute(propName))
                {
                    string val = e.GetAttribute(propName);
                    if (propName == "IsFinalStatus" ||
                        propName == "IsTest" ||
                        propName == "IsXmlFormat" ||
                        propName == "FileResponse")
                    {
                        // bool.Parse accepts only "True" or "False" in any case, so any other
                        // attribute text throws FormatException.
                        return bool.Parse(val);
                    }
                    else if (propName == "Type")
                    {
                        // Parsing ignores case, but a name not in the enum throws
                        // ArgumentException.
                        return Enum.Parse(typeof(EdiDeclarationDeclarationTypeEnum), val, true);
                    }
                    else if (propName == "Status")
                    {
                        return Enum.Parse(typeof(DeclarationBizlogStatusEnum), val, true);
                    }
                    else if (propName == "PeriodBegin" || propName == "PeriodEnd")
                    {
                        // Dates are strings in the XML and become UbiDate through its edit-string
                        // parser.
                        return UbiDate.FromEditString(val);
                    }
                    // Attributes without a conversion rule are returned as the raw string.
                    return val;
                }
                else
                {
                    // Quelques renommages de propriétés
                    if (propName == "CreationDeclaration")
                    {
                        // The creation stamp sits on the parent element: for a STATUS row that is
                        // its DECLARATION, and for a DECLARATION row it is the document's root
                        // element.
                        return ((XmlElement)e.ParentNode).GetAttribute("CreationStamp");
                    }
                    else if (propName == "DeclarationId")
                    {
                        // These grid column names differ from the XML attribute names only in
                        // case. The recursive call reads, for example, attribute DeclarationID for
                        // column DeclarationId, and returns null when that is missing too.
                        return GetField("DeclarationID");
                    }
                    if (propName == "TaxDebtorId")
                    {
                        return GetField("TaxDebtorID");
                    }
                    if (propName == "RecipientId")
                    {
                        return GetField("RecipientID");
                    }
                    if (propName == "LastModificationStamp")
                    {
                        return GetField("LastModification");
                    }
                    if (propName == "NotificationEmail")
                    {
                        return GetField("NotificationEMail");
                    }
                    if (propName == "TypeLabel")
                    {
                        object type = GetField("Type");
                        if (type == null)
                        {
                            return EdiDeclarationDeclarationTypeEnum.Unknown;
                        }
                        // Type comes back as the parsed enum from the recursive call, and the
                        // manager turns it into the displayed label.
                        return ((IEdiDeclarationManager)(_ds.UbiManager)).ConvertStringDeclarationTypeEnumToLabel((EdiDeclarationDeclarationTypeEnum)type);
                    }
                    if (propName == "HasStatusDetails")
                    {
                        // Purge rows report no status details, so the grid offers no detail list
                        // through this column.
                        return false;
                    }
                    if (propName == "PeriodCalcule")
                    {
                        // Gives "begin au end" with each date as dd/MM/yyyy in the current
                        // culture. With no PeriodEnd the begin date appears on both sides, and
                        // with no PeriodBegin the result is an empty string.
                        UbiDate begin = (UbiDate)GetField("PeriodBegin");
                        if (begin != null)
                        {
                            UbiDate end = ((UbiDate)GetField("PeriodEnd"));
                            if (end != null)
                            {
                                return begin.ToDateTime(DateTimeFormatInfo.CurrentInfo).ToString("dd/MM/yyyy", DateTimeFormatInfo.CurrentInfo) +
                                    " au " + end.ToDateTime(DateTimeFormatInfo.CurrentInfo).ToString("dd/MM/yyyy", DateTimeFormatInfo.CurrentInfo);
                            }
                            return begin.ToDateTime(DateTimeFormatInfo.CurrentInfo).ToString("dd/MM/yyyy", DateTimeFormatInfo.CurrentInfo) +
                                " au " + begin.ToDateTime(DateTimeFormatInfo.CurrentInfo).ToString("dd/MM/yyyy", DateTimeFormatInfo.CurrentInfo);
                        }
                        return string.Empty;
                    }
                    if (propName == "IsTestLabel")
                    {
                        // A missing or false IsTest attribute shows "Réel"; only a parsed true
                        // shows "Test".
                        object isTest = GetField("IsTest");
                        if (isTest == null || !((bool)isTest))
                        {
                            return "Réel";
                        }
                        return "Test";
                    }
                }


            }
            return null;
        }

        /// <summary>
        /// Purge rows are read-only, and any write throws.
        /// </summary>
        public override void SetField(string name, object value)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// A declaration, stored nowhere, with the status of a purge row, on which the icon rules
        /// of the declarations apply.
        /// </summary>
        internal static EdiDeclaration ToDeclaration(BrataniaGridRow row)
        {
            // The factory of the row's manager creates the instance, so ComputeImageIndex applies
            // the same rules to purge rows as to stored declarations.
            EdiDeclarationManagerModel model = (EdiDeclarationManagerModel)((UbiBaseObject)row.DataSource.UbiManager).GetFactory();
            EdiDeclaration declaration = (EdiDeclaration)model.DeclarationModel.NewInstance();
            // A missing attribute leaves the instance's default status and finality in place.
            object status = row.GetField("Status");
            if (status != null)
            {
                declaration.Status = (DeclarationBizlogStatusEnum)status;
            }
            object isFinalStatus = row.GetField("IsFinalStatus");
            if (isFinalStatus != null)
            {
                declaration.IsFinalStatus = (bool)isFinalStatus;
            }
            return declaration;
        }
        #endregion

    }

    /// <summary>
    /// Lists the STATUS elements of chosen declarations from the parent purge document, keyed by
    /// six attributes.
    /// </summary>
    public class BrataniaPurgeStatusGridDataSource : BrataniaGridDataSource
    {

        #region Constructor and overrides
        /// <summary>
        /// The parent owns the XmlDocument, and this source reads it only through the parent.
        /// </summary>
        private BrataniaPurgeGridDataSource _parent;

        /// <summary>
        /// ids are SBMId values. Statuses are collected in the order of ids, then in document
        /// order, and an id with no matching DECLARATION is skipped. A document without a root
        /// element leaves no data source set.
        /// </summary>
        public BrataniaPurgeStatusGridDataSource(IEdiDeclarationManager manager, BrataniaPurgeGridDataSource parent, IList ids)
            : base(typeof(EdiStatusDetailObject), (UbiManager)manager)
        {
            _parent = parent;

            AddComputedField("IconIndex", typeof(int), new Bratania.Shell.Winform.ComputeBrataniaGridPropertyValueDelegate(GetIconIndex));

            ArrayList arraylist = new ArrayList();
            if (_parent.Document.DocumentElement != null)
            {
                foreach (string id in ids)
                {
                    // The query is relative to the root element, so it finds only DECLARATION
                    // elements directly under it.
                    XmlNode decl = _parent.Document.DocumentElement.SelectSingleNode("DECLARATION[@SBMId='" + id + "']");
                    if (decl != null)
                    {
                        XmlNodeList list = decl.SelectNodes("STATUS");
                        for (int i = 0; i < list.Count; i++)
                        {
                            arraylist.Add(list[i]);
                        }
                    }
                }

                SetDataSource(arraylist);
            }
        }

        public XmlDocument Document
        {
            get
            {
                return _parent.Document;
            }
        }

        /// <summary>
        /// These rows wrap XmlElements: the icon is computed on a declaration holding the row's
        /// status (BrataniaPurgeGridRow.ToDeclaration).
        /// </summary>
        private object GetIconIndex(BrataniaGridRow row, string name)
        {
            return BrataniaDeclGridDataSource.ComputeImageIndex(BrataniaPurgeGridRow.ToDeclaration(row));
        }

        /// <summary>
        /// Rows must be BrataniaPurgeGridRow so that GetField reads the attributes of the wrapped
        /// element.
        /// </summary>
        protected override BrataniaGridRow CreateRow(object[] key)
        {
            return new BrataniaPurgeGridRow(this, key);
        }

        public override BrataniaGridDataSource CreateSubList(BrataniaGridRow row, PropertyInfo pi)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Six-part key, the STATUS element's DeclarationID first; FindObject reads it the same way.
        /// </summary>
        public override object[] GetIndexValue(object o)
        {
            if (o is BrataniaGridRow)
            {
                // A row already carries its key, so a row and its element produce the same key.
                return ((BrataniaGridRow)o).Key;
            }
            else
            {
                // A missing attribute contributes an empty string, not null.
                XmlElement e = (XmlElement)o;
                return new object[] {
                    e.GetAttribute("DeclarationID"),
                    e.GetAttribute("TaxDebtorID"),
                    e.GetAttribute("RecipientID"),
                    e.GetAttribute("FacilityId"),
                    e.GetAttribute("PeriodBegin"),
                    e.GetAttribute("PeriodEnd") };
            }
        }

        public override object FindObject(object[] key)
        {
            string id = (string)key[0];
            // First finds the DECLARATION owning any STATUS with that DeclarationID, then the
            // STATUS inside it that matches the other five parts; either lookup failing gives
            // null. This path starts at the document, so the root must be named DECLARATIONS,
            // whereas the constructor accepts any root name.
            XmlNode decl = _parent.Document.SelectSingleNode(string.Format("DECLARATIONS/DECLARATION[STATUS/@DeclarationID ='{0}']", id));
            if (decl == null)
            {
                return null;
            }
            string xpath = string.Format(
                "STATUS[@TaxDebtorID='{0}' and @RecipientID='{1}' and @FacilityId='{2}' and @PeriodBegin='{3}' and @PeriodEnd='{4}']",
                key[1],
                key[2],
                key[3],
                key[4],
                key[5]);
            decl = decl.SelectSingleNode(xpath);
            return decl;
        }

        /// <summary>
        /// Same names and order as the keys built by GetIndexValue.
        /// </summary>
        public override string[] GetIndexNames()
        {
            return new string[] {
                "DeclarationID",
                "TaxDebtorID",
                "RecipientID",
                "FacilityId",
                "PeriodBegin",
                "PeriodEnd"
            };
        }
        #endregion

    }

    /// <summary>
    /// Lists the DECLARATION elements of a purge XmlDocument keyed by SBMId, and their statuses are
    /// shown by BrataniaPurgeStatusGridDataSource over the same document.
    /// </summary>
    public class BrataniaPurgeGridDataSource : BrataniaGridDataSource
    {

        #region Constructor and overrides
        /// <summary>
        /// Kept for the life of this source and shared with status sources through Document.
        /// </summary>
        private XmlDocument _doc;
        public BrataniaPurgeGridDataSource(IEdiDeclarationManager manager, XmlDocument doc)
            : base(typeof(EdiDeclarationObject), (UbiManager)manager)
        {
            _doc = doc;
            AddComputedField("IconIndex", typeof(int), new Bratania.Shell.Winform.ComputeBrataniaGridPropertyValueDelegate(GetIconIndex));

            ArrayList arraylist = new ArrayList();
            // A document without a root element gets no data source set.
            if (doc.DocumentElement != null)
            {
                XmlNodeList list = doc.DocumentElement.SelectNodes("DECLARATION");
                for (int i = 0; i < list.Count; i++)
                {
                    arraylist.Add(list[i]);
                }

                SetDataSource(arraylist);
            }
        }

        public XmlDocument Document
        {
            get
            {
                return _doc;
            }
        }

        private object GetIconIndex(BrataniaGridRow row, string name)
        {
            return BrataniaDeclGridDataSource.ComputeImageIndex(BrataniaPurgeGridRow.ToDeclaration(row));
        }

        protected override BrataniaGridRow CreateRow(object[] key)
        {
            return new BrataniaPurgeGridRow(this, key);
        }

        public override BrataniaGridDataSource CreateSubList(BrataniaGridRow row, PropertyInfo pi)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// As in the status source, a row returns its stored key, while an element gives its SBMId,
        /// empty when the attribute is absent.
        /// </summary>
        public override object[] GetIndexValue(object o)
        {
            if (o is BrataniaGridRow)
            {
                return ((BrataniaGridRow)o).Key;
            }
            else
            {
                XmlElement e = (XmlElement)o;
                return new object[] { e.GetAttribute("SBMId") };
            }
        }

        public override object FindObject(object[] key)
        {
            string id = (string)key[0];
            // An unmatched SBMId yields null, and casting null does not throw.
            return (XmlElement)_doc.SelectSingleNode(string.Format("DECLARATIONS/DECLARATION[@SBMId ='{0}']", id));
        }

        public override string[] GetIndexNames()
        {
            return new string[] { "SBMId" };
        }
        #endregion

    }

    /// <summary>
    /// Holds the declarations group-bar tag for the whole process.
    /// </summary>
    internal static class EdiDesktop
    {
        #region Accesseurs

        /// <summary>
        /// Adds the group bar item only on the first call, with -1 marking that it is not yet
        /// added. Later calls return the cached tag and ignore the desktopManager passed in.
        /// </summary>
        public static int GetDeclarationsTag(Bratania.Shell.Desktop.Services.BrataniaDesktopManager desktopManager)
        {
            if (_declarationsTag == -1)
            {
                Bratania.Shell.Desktop.Main.BrataniaGroupBarItemInfo info = new Bratania.Shell.Desktop.Main.BrataniaGroupBarItemInfo(EdiDesktopStrings.DeclarationTitle);
                _declarationsTag = desktopManager.AddGroupBarItem(info, false, 0);
            }
            return _declarationsTag;
        }

        #endregion

        #region Private members
        private static int _declarationsTag = -1;
        #endregion
    }
}
