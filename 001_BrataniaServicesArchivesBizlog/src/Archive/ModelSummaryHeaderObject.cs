/*
 * Represents a summary model header. It offers typed properties over its model, the collection of
 * its items, and a lookup of an item through a secondary index. The nested Factory builds
 * instances and, during a database upgrade, queues SQL by version. Below version 3, each row gets
 * a new InstanceId keyed on Identifiant. Below version 4, three fixed statements rename header
 * names and subnames. DefinesUserDefinedSchemaPatch tests for below 4, so it covers both steps,
 * and a database already at version 3 receives only the renaming statements.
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
    /// Summary description for ModelSumaryHeaderObject.
    /// </summary>
    [Serializable]
    public sealed class ModelSummaryHeaderObject : ArchivesObject, IModelSummaryHeader
    {
        /// <summary>
        /// Private, so instances come only from Factory.NewInstance.
        /// </summary>
        private ModelSummaryHeaderObject(ModelSummaryHeaderModel model, UbiMainManager mainManager)
            : base(model, mainManager)
        {
            ConstructorUserCode();
        }

        #region IModelSummaryHeader Members

        public string Identifiant
        {
            get { return StringPropertyValue(Model.IdentifiantProperty); }
            set { SetStringPropertyValue(Model.IdentifiantProperty, value); }
        }
        public string Name
        {
            get { return StringPropertyValue(Model.NameProperty); }
            set { SetStringPropertyValue(Model.NameProperty, value); }
        }
        /// <summary>
        /// Enum properties such as TypeHeader and TypePeriod are stored through the model's enum
        /// descriptors and cast back to their enum type on read.
        /// </summary>
        public SummaryHeaderType TypeHeader
        {
            get { return (SummaryHeaderType)EnumPropertyValue(Model.TypeHeaderProperty); }
            set { SetEnumPropertyValue(Model.TypeHeaderProperty, value); }
        }
        public string CodeApplication
        {
            get { return StringPropertyValue(Model.CodeApplicationProperty); }
            set { SetStringPropertyValue(Model.CodeApplicationProperty, value); }
        }
        public string Version
        {
            get { return StringPropertyValue(Model.VersionProperty); }
            set { SetStringPropertyValue(Model.VersionProperty, value); }
        }
        public string DateCreation
        {
            get { return StringPropertyValue(Model.DateCreationProperty); }
            set { SetStringPropertyValue(Model.DateCreationProperty, value); }
        }
        public string SubName
        {
            get { return StringPropertyValue(Model.SubNameProperty); }
            set { SetStringPropertyValue(Model.SubNameProperty, value); }
        }
        public TypePeriode TypePeriod
        {
            get { return (TypePeriode)EnumPropertyValue(Model.TypePeriodProperty); }
            set { SetEnumPropertyValue(Model.TypePeriodProperty, value); }
        }
        /// <summary>
        /// Has no setter. The list is obtained from the base class through the model's collection
        /// property.
        /// </summary>
        public UbiList<IModelSummaryItem> ModelSummuryItem { get { return (UbiList<IModelSummaryItem>)CollectionPropertyValue(Model.ModelSummuryItemProperty); } }

        /// <summary>
        /// Searches the secondary index of ModelSummaryItemModel for the first entry matching
        /// identifiantPere, passing MainManagerObject. Nothing in the call refers to this header,
        /// so the search is not narrowed to ModelSummuryItem.
        /// </summary>
        public IModelSummaryItem GetFromModelSummuryItem(string identifiantPere)
        {
            return (IModelSummaryItem)World.ArchiveModel.ModelSummaryItemModel.IdxSecondarySummuryItemIndex.GetFirstThat(MainManagerObject, identifiantPere);
        }

        private ModelSummaryHeaderModel Model
        {
            get { return (ModelSummaryHeaderModel)GetFactory(); }
        }

        private Factory.FactoryContext FactoryContext
        {
            get { return (Factory.FactoryContext)GetFactory().Context; }
        }

        private void ConstructorUserCode()
        {
        }
        #endregion

        #region Factory Helpers

        [Serializable]
        public sealed class Factory : ModelSummaryHeaderModel
        {
            internal Factory(ArchivesModel model)
                : base(model, typeof(ModelSummaryHeaderObject), "IModelSummaryHeader")
            {
                base.Context = new FactoryContext(this);
            }

            public override UbiBaseObject NewInstance(UbiMainManager mainManager)
            {
                return new ModelSummaryHeaderObject(this, mainManager);
            }

            protected override bool DefinesUserDefinedSchemaPatch(IUbiInformation fromInfo)
            {
                // Uses below 4 rather than below 3 because the second step of
                // UserDefinedSchemaPatch also applies to databases at version 3.
                return fromInfo.BizlogMetaModelVersion < 4;
            }

            protected override void UserDefinedSchemaPatch(IUbiInformation fromInfo, UbiSqlConnection cnx, UbiCache cache, string tableName, IList<string> sqlCommands)
            {
                // One UPDATE per row, matched on Identifiant, sets a new InstanceId. Single quotes
                // are doubled and a null Identifiant is matched as an empty string.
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

                // These statements name the ModelSummaryHeader table directly instead of using
                // tableName, and they match exact old SubName values. Each sets Name and a new
                // SubName together, so running them again changes nothing because the old SubName
                // no longer matches.
                if (fromInfo.BizlogMetaModelVersion < 4)
                {
                    sqlCommands.Add("UPDATE ModelSummaryHeader SET Name='Contoso 30 Start', SubName = 'Contoso 30 Start - Archive annuelle' WHERE SubName='Contoso Ligne Start - Archive annuelle'");
                    sqlCommands.Add("UPDATE ModelSummaryHeader SET Name='Contoso 30 Start', SubName = 'Contoso 30 Start - Archive mensuelle' WHERE SubName='Contoso Ligne Start - Archive mensuelle'");
                    sqlCommands.Add("UPDATE ModelSummaryHeader SET Name='Contoso 30 Start', SubName = 'Contoso 30 Start - Archive périodique' WHERE SubName='Contoso Ligne Start - Archive périodique'");
                }
            }

            /// <summary>
            /// Context type for this factory. It only narrows the base Model to
            /// ModelSummaryHeaderModel.
            /// </summary>
            public sealed class FactoryContext : ArchivesObject.Factory.FactoryContext
            {
                internal FactoryContext(ModelSummaryHeaderModel model)
                    : base(model)
                {
                    FactoryContextConstructorUserCode();
                }

                public ModelSummaryHeaderModel Model { get { return (ModelSummaryHeaderModel)base.Model; } }

                private void FactoryContextConstructorUserCode()
                {
                }
            }
        }

        #endregion
    }
}
