using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Meta.Information;
using Valdera.Kernel.Sql;
using Bratania.Services.Archives.Bizlog.Main;
using Bratania.Services.Archives.Model.Main;
using Bratania.Services.Archives.Model.Archive;

namespace Bratania.Services.Archives.Bizlog.Archive
{
    /// <summary>
    /// Classe métier de la classe métier ModelSummaryItemObject.
    /// La généricité de cet objet est celle de la classe d'implantation ArchivesObject
    /// </summary>
    [Serializable]
    public sealed class ModelSummaryItemObject : ArchivesObject, IModelSummaryItem
    {
        #region Méthodes
        /// <summary>
        /// The constructor is private, so instances come only from Factory.NewInstance.
        /// </summary>
        private ModelSummaryItemObject(ModelSummaryItemModel model, UbiMainManager mainManager)
            : base(model, mainManager)
        {
            ConstructorUserCode();
        }
        #endregion

        #region Propriétés

        // Propriétés exposées - get/set

        /// <summary>
        /// ModelSummary Action pour le sommaire
        /// </summary>
        public string ModelSummary
        {
            get
            {
                // Values are read and written through the factory's property descriptors rather
                // than fields.
                return StringPropertyValue(Model.ModelSummaryProperty);
            }
            set
            {
                SetStringPropertyValue(Model.ModelSummaryProperty, value);
            }
        }
        /// <summary>
        /// Identifiant Identifiant de la ligne
        /// </summary>
        public string Identifiant
        {
            get
            {
                return StringPropertyValue(Model.IdentifiantProperty);
            }
            set
            {
                SetStringPropertyValue(Model.IdentifiantProperty, value);
            }
        }
        /// <summary>
        /// Label Libellé du fichier pdf ou de ses attributs de production dans le modèle de sommaire XSL
        /// </summary>
        public string Label
        {
            get
            {
                return StringPropertyValue(Model.LabelProperty);
            }
            set
            {
                SetStringPropertyValue(Model.LabelProperty, value);
            }
        }
        /// <summary>
        /// FileName Nom du fichier pdf à produire sur l'archive
        /// </summary>
        public string FileName
        {
            get
            {
                return StringPropertyValue(Model.FileNameProperty);
            }
            set
            {
                SetStringPropertyValue(Model.FileNameProperty, value);
            }
        }
        /// <summary>
        /// IdentifiantPere identifiant du père ( groupment ou structure des séquences de productions)
        /// </summary>
        public string IdentifiantPere
        {
            get
            {
                return StringPropertyValue(Model.IdentifiantPereProperty);
            }
            set
            {
                SetStringPropertyValue(Model.IdentifiantPereProperty, value);
            }
        }
        /// <summary>
        /// IsModify Verifier si l'on a une action sur se parametrage
        /// </summary>
        public bool IsModify
        {
            get
            {
                return BooleanPropertyValue(Model.IsModifyProperty);
            }
            set
            {
                SetBooleanPropertyValue(Model.IsModifyProperty, value);
            }
        }
        /// <summary>
        /// ModelSummuryHeader 
        /// </summary>
        public IModelSummaryHeader ModelSummuryHeader
        {
            get
            {
                // This is a reference property. The base object returns it as an object, which is
                // cast to IModelSummaryHeader here. The member keeps the spelling
                // ModelSummuryHeader, so a rename would also have to change the model property.
                return (IModelSummaryHeader)GetPropertyValue(Model.ModelSummuryHeaderProperty);
            }
            set
            {
                SetPropertyValue(Model.ModelSummuryHeaderProperty, value);
            }
        }
        #endregion

        #region Propriétés privées

        /// <summary>
        /// The cast holds because Factory derives from ModelSummaryItemModel and passes itself to
        /// the base constructor.
        /// </summary>
        private ModelSummaryItemModel Model
        {
            get
            {
                return (ModelSummaryItemModel)GetFactory();
            }
        }
        /// <summary>
        /// The cast holds because the Factory constructor always assigns a Factory.FactoryContext
        /// to Context.
        /// </summary>
        private Factory.FactoryContext FactoryContext
        {
            get
            {
                return (Factory.FactoryContext)GetFactory().Context;
            }
        }
        #endregion

        #region Méthodes privées
        /// <summary>
        /// Code utilisateur (constructeur)
        /// </summary>
        private void ConstructorUserCode()
        {
        }
        #endregion
        #region Classe Factory
        /// <summary>
        /// Cette classe modélise la "Factory" d'instance de l'objet métier Object.
        /// La généricité de cet objet est celle de la classe d'implantation ModelSummaryItemModel
        /// </summary>
        [Serializable]
        public sealed class Factory : ModelSummaryItemModel
        {
            /// <summary>
            /// Context is built after the base constructor, so the context receives an initialised
            /// model.
            /// </summary>
            internal Factory(ArchivesModel model)
                : base(model, typeof(ModelSummaryItemObject), "IModelSummaryItem")
            {
                Context = new FactoryContext(this);
            }
            /// Cette méthode est appelée par la métaModèle lorsqu'elle crée une instance BIZLOG de côté serveur
            /// Elle est liée à la propriété d'introspection NewInstanceProcedure fixée à ArchivesObject.NewInstance
            /// Il peuvent y avoir plusieurs méthodes définies qu'il suffit alors de positionner dans la propriété
            /// d'introspection restreinte à cette métaclasse ModelSummaryItem
            /// Ce lien vers l'outil d'introspection a pour but de permettre à un développeur de concevoir sous outil
            /// un modèle de données similaire à un modèle de données déjà existant et donc de disposer du
            /// helper adéquat !
            public override UbiBaseObject NewInstance(UbiMainManager mainManager)
            {
                // Each call returns a new object bound to this factory and to the given manager.
                return new ModelSummaryItemObject(this, mainManager);
            }

            /// Cette méthode permet de définir côté serveur des actions de patches univers / dossier destinées à intervenir
            /// pendant le processus de patch dossier/univers
            /// Le flag renvoyé true / false permet de savoir si l'on souhaite traiter (true) soi-même la méthode construction de la requête de patch,
            /// cas où l'on renvoit true.
            protected override bool DefinesUserDefinedSchemaPatch(IUbiInformation fromInfo)
            {
                // This returns true below version 4. From version 2 both blocks run; from version
                // 3 only the ModelSummary rename runs.
                return (fromInfo.BizlogMetaModelVersion < 4);
            }
            /// A définir uniquement si DefinesUserDefinedSchemaPatch retourne true. On construit la requête de patch.
            protected override void UserDefinedSchemaPatch(IUbiInformation fromInfo, UbiSqlConnection cnx, UbiCache cache, string tableName, IList<string> sqlCommands)
            {
                // No rows are deleted here. Every existing row only gets a new InstanceId.
                if (fromInfo.BizlogMetaModelVersion < 3)
                {
                    // The identifiants are read now. The UPDATEs are only queued and run later.
                    using (UbiSqlResultSet data = cnx.ExecuteQuery("Select Identifiant from [" + tableName + "]"))
                    {
                        while (data.MoveNext())
                        {
                            string id = data.GetString(0);
                            // A new Guid per row keeps InstanceId unique. Quotes are doubled to
                            // keep the identifiant inside the literal, and a null identifiant
                            // becomes ''.
                            sqlCommands.Add("UPDATE " + tableName + " SET InstanceId = " + cnx.Dialect.FormatGuid(Guid.NewGuid()) + " WHERE Identifiant = '" + (id ?? string.Empty).Replace("'", "''") + "'");
                        }
                    }
                }
                // This renames the same label as the other factories, here in the ModelSummary
                // column.
                if (fromInfo.BizlogMetaModelVersion < 4)
                {
                    // The ModelSummaryItem table is named directly instead of using tableName.
                    // Only an exact match of the old label is changed.
                    sqlCommands.Add("UPDATE ModelSummaryItem SET ModelSummary='Northwind 30 Start' WHERE ModelSummary='Northwind Start Comptabilité Facture'");
                }
            }
            /// <summary>
            /// Contexte de Factory à étendre.
            /// </summary>
            public sealed class FactoryContext : ArchivesObject.Factory.FactoryContext
            {
                /// <summary>
                /// Constructeur du contexte.
                /// </summary>
                /// <param name="model">Modèle d'archives.</param>
                internal FactoryContext(ModelSummaryItemModel model)
                    : base(model)
                {
                    FactoryContextConstructorUserCode();
                }
                #region Propriétés helper.
                /// <summary>
                /// Modèle d'archives.
                /// </summary>
                public ModelSummaryItemModel Model
                {
                    get
                    {
                        // The cast holds because the Factory constructor passes itself, a
                        // ModelSummaryItemModel, as the model.
                        return (ModelSummaryItemModel)(base.Model);
                    }
                }
                #endregion
                #region Méthodes privées.
                /// <summary>
                /// Code utilisateur (constructeur du contexte).
                /// </summary>
                private void FactoryContextConstructorUserCode()
                {
                }
                #endregion
            }
        }
        #endregion
    }
}
