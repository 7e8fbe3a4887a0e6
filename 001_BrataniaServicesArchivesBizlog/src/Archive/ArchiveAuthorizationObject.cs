/*
 * Exposes an archive authorization record as typed string properties that read and write the
 * fields of its model, and supplies the factory that builds these objects and patches their table
 * during a database upgrade. The nested Factory is itself the model. It attaches a FactoryContext
 * to itself when constructed, and NewInstance is the only way to build the object because the
 * constructor is private. Every property goes through the factory returned by GetFactory, so an
 * instance works only while bound to a Factory. DefinesUserDefinedSchemaPatch and
 * UserDefinedSchemaPatch apply the same test, a meta model version below 3, so a patch is declared
 * exactly when statements are queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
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
    /// Summary description for ArchiveAuthorizationObject.
    /// </summary>
    [Serializable]
    public sealed class ArchiveAuthorizationObject : ArchivesObject, IArchiveAuthorization
    {
        /// <summary>
        /// Private, so instances come only from Factory.NewInstance. The base class keeps the
        /// model, and every property later reaches it through GetFactory.
        /// </summary>
        private ArchiveAuthorizationObject(ArchiveAuthorizationModel model, UbiMainManager mainManager)
            : base(model, mainManager)
        {
            ConstructorUserCode();
        }

        #region IArchiveAuthorization Members

        /// <summary>
        /// All nine string properties follow one pattern: each value is read and written through
        /// the matching property descriptor of the model, never through a field of this class.
        /// </summary>
        public string AuthorizationInfo
        {
            get { return StringPropertyValue(Model.AuthorizationInfoProperty); }
            set { SetStringPropertyValue(Model.AuthorizationInfoProperty, value); }
        }
        public string PortalLogin
        {
            get { return StringPropertyValue(Model.PortalLoginProperty); }
            set { SetStringPropertyValue(Model.PortalLoginProperty, value); }
        }
        public string OperationKey
        {
            get { return StringPropertyValue(Model.OperationKeyProperty); }
            set { SetStringPropertyValue(Model.OperationKeyProperty, value); }
        }
        public string Seed
        {
            get { return StringPropertyValue(Model.SeedProperty); }
            set { SetStringPropertyValue(Model.SeedProperty, value); }
        }
        public string AuthorizationStamp
        {
            get { return StringPropertyValue(Model.AuthorizationStampProperty); }
            set { SetStringPropertyValue(Model.AuthorizationStampProperty, value); }
        }
        public string ArchiveId
        {
            get { return StringPropertyValue(Model.ArchiveIdProperty); }
            set { SetStringPropertyValue(Model.ArchiveIdProperty, value); }
        }
        public string PortalName
        {
            get { return StringPropertyValue(Model.PortalNameProperty); }
            set { SetStringPropertyValue(Model.PortalNameProperty, value); }
        }
        public string ArchiveKey
        {
            get { return StringPropertyValue(Model.ArchiveKeyProperty); }
            set { SetStringPropertyValue(Model.ArchiveKeyProperty, value); }
        }
        public string Status
        {
            get { return StringPropertyValue(Model.StatusProperty); }
            set { SetStringPropertyValue(Model.StatusProperty, value); }
        }

        /// <summary>
        /// The cast holds because Factory, the only creator of this object, derives from
        /// ArchiveAuthorizationModel.
        /// </summary>
        private ArchiveAuthorizationModel Model
        {
            get { return (ArchiveAuthorizationModel)GetFactory(); }
        }

        /// <summary>
        /// Returns the context assigned in the Factory constructor, cast to the nested
        /// FactoryContext type.
        /// </summary>
        private Factory.FactoryContext FactoryContext
        {
            get { return (Factory.FactoryContext)GetFactory().Context; }
        }

        /// <summary>
        /// Hook called at the end of the constructor. It does nothing here.
        /// </summary>
        private void ConstructorUserCode()
        {
        }
        #endregion

        #region Factory Helpers

        /// <summary>
        /// Serves both as the model describing this object's table and as the factory producing its
        /// instances. It passes its own object type and the interface name to the base model.
        /// </summary>
        [Serializable]
        public sealed class Factory : ArchiveAuthorizationModel
        {
            internal Factory(ArchivesModel model)
                : base(model, typeof(ArchiveAuthorizationObject), "IArchiveAuthorization")
            {
                // The context is assigned right after base construction, so FactoryContext
                // receives an already built model.
                base.Context = new FactoryContext(this);
            }

            public override UbiBaseObject NewInstance(UbiMainManager mainManager)
            {
                return new ArchiveAuthorizationObject(this, mainManager);
            }

            protected override bool DefinesUserDefinedSchemaPatch(IUbiInformation fromInfo)
            {
                // True for databases whose bizlog meta model version is below 3, the same test
                // UserDefinedSchemaPatch applies before queuing anything.
                return fromInfo.BizlogMetaModelVersion < 3;

            }

            /// <summary>
            /// Reads each row of the table and appends one UPDATE per row to sqlCommands, giving
            /// that row a new InstanceId. Statements are only collected here and are run by the
            /// caller. For example, ArchiveId A'1 with portal P yields WHERE ArchiveId = 'A''1' AND
            /// PortalName = 'P'.
            /// </summary>
            protected override void UserDefinedSchemaPatch(IUbiInformation fromInfo, UbiSqlConnection cnx, UbiCache cache, string tableName, IList<string> sqlCommands)
            {
                if (fromInfo.BizlogMetaModelVersion < 3)
                {
                    // Here the key is ArchiveId, not Identifiant as in the other archive objects.
                    // Rows are matched on ArchiveId and PortalName, so rows of one archive for
                    // different portals get their own InstanceId. Single quotes are doubled, a null
                    // ArchiveId is matched as an empty string, and a null PortalName with IS NULL.
                    using (UbiSqlResultSet rs = cnx.ExecuteQuery("Select ArchiveId, PortalName from [" + tableName + "]"))
                    {
                        while (rs.MoveNext())
                        {
                            string archiveId = rs.GetString(0);
                            string portalName = rs.GetString(1);
                            // A new Guid is drawn for every row and formatted by the connection's
                            // dialect. If two rows share both ArchiveId and PortalName, each
                            // statement matches both rows, so both end with the value of the last
                            // statement queued.
                            sqlCommands.Add("UPDATE " + tableName + " SET " + "InstanceId" + String.Format(" = {0}", cnx.Dialect.FormatGuid(Guid.NewGuid())) + " WHERE " + "ArchiveId" + " = '" + String.Format("{0}", (archiveId ?? string.Empty).Replace("'", "''")) + "'" + " AND " + (portalName == null ? "PortalName IS NULL" : "PortalName = '" + portalName.Replace("'", "''") + "'"));
                        }
                    }
                }
            }

            /// <summary>
            /// Context type for this factory. It only narrows the base Model to
            /// ArchiveAuthorizationModel.
            /// </summary>
            public sealed class FactoryContext : ArchivesObject.Factory.FactoryContext
            {
                internal FactoryContext(ArchiveAuthorizationModel model)
                    : base(model)
                {
                    FactoryContextConstructorUserCode();
                }

                /// <summary>
                /// The cast holds because the constructor accepts only an
                /// ArchiveAuthorizationModel.
                /// </summary>
                public ArchiveAuthorizationModel Model { get { return (ArchiveAuthorizationModel)base.Model; } }

                private void FactoryContextConstructorUserCode()
                {
                }
            }
        }

        #endregion
    }
}
