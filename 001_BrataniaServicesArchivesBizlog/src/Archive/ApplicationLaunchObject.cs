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
    /// Classe métier de la classe métier ApplicationLaunchObject.
    /// La généricité de cet objet est celle de la classe d'implantation ArchivesObject
    /// </summary>
    [Serializable]
    public sealed class ApplicationLaunchObject : ArchivesObject, IApplicationLaunch
    {
        #region Méthodes
        /// <summary>
        /// The constructor is private, so instances come only from Factory.NewInstance, which the
        /// meta-model calls. ConstructorUserCode runs after the base constructor has bound the
        /// model and the manager.
        /// </summary>
        private ApplicationLaunchObject(ApplicationLaunchModel model, UbiMainManager mainManager)
            : base(model, mainManager)
        {
            ConstructorUserCode();
        }
        #endregion

        #region Propriétés

        // Propriétés exposées - get/set

        /// <summary>
        /// Identifiant identifiant de la ligne
        /// </summary>
        public string Identifiant
        {
            get
            {
                // Values are not kept in fields. Each accessor reads and writes through the
                // factory's property descriptor, so storage and change tracking stay in the base
                // object.
                return StringPropertyValue(Model.IdentifiantProperty);
            }
            set
            {
                SetStringPropertyValue(Model.IdentifiantProperty, value);
            }
        }
        /// <summary>
        /// ApplicationName le nom de l'application
        /// </summary>
        public string ApplicationName
        {
            get
            {
                return StringPropertyValue(Model.ApplicationNameProperty);
            }
            set
            {
                SetStringPropertyValue(Model.ApplicationNameProperty, value);
            }
        }
        /// <summary>
        /// ArchiveFolder nom du repertoire d'archives
        /// </summary>
        public string ArchiveFolder
        {
            get
            {
                return StringPropertyValue(Model.ArchiveFolderProperty);
            }
            set
            {
                SetStringPropertyValue(Model.ArchiveFolderProperty, value);
            }
        }
        /// <summary>
        /// ArchiveGraveur nom du repertoire de gravure
        /// </summary>
        public string ArchiveGraveur
        {
            get
            {
                return StringPropertyValue(Model.ArchiveGraveurProperty);
            }
            set
            {
                SetStringPropertyValue(Model.ArchiveGraveurProperty, value);
            }
        }
        /// <summary>
        /// CodeApplication code de l'application de l'archive
        /// </summary>
        public string CodeApplication
        {
            get
            {
                return StringPropertyValue(Model.CodeApplicationProperty);
            }
            set
            {
                SetStringPropertyValue(Model.CodeApplicationProperty, value);
            }
        }
        /// <summary>
        /// Version version du produit
        /// </summary>
        public string Version
        {
            get
            {
                return StringPropertyValue(Model.VersionProperty);
            }
            set
            {
                SetStringPropertyValue(Model.VersionProperty, value);
            }
        }
        /// <summary>
        /// IsVisible Visibilité de l'application dans le portail
        /// </summary>
        public bool IsVisible
        {
            get
            {
                // The value goes through the boolean accessors, so it can be set inside the
                // transaction in UpdateApplicationLaunchVisibleStateImplementation.
                return BooleanPropertyValue(Model.IsVisibleProperty);
            }
            set
            {
                SetBooleanPropertyValue(Model.IsVisibleProperty, value);
            }
        }
        #endregion

        #region Méthodes

        // Méthodes exposées
        /// <summary>
        /// Met à jour la visibilité de l'application dans la base BIZLOG
        /// </summary>
        /// <param name="state">true : visible, false : invisible</param>
        public void UpdateApplicationLaunchVisibleState(bool state)
        {
            // In the Bizlog layer this delegates to the private implementation, which wraps the
            // change in its own transaction; in the proxy layer the agent makes it.
            if (Layer == LayerEnum.Bizlog)
            {
                UpdateApplicationLaunchVisibleStateImplementation(state);
            }
            else
            {
                ProxyContext.Relay.GetSubRelay<ArchivesRelay>().ApplicationLaunchUpdateApplicationLaunchVisibleState(this, state);
            }
        }
        #endregion

        #region Propriétés privées

        /// <summary>
        /// The cast holds because Factory derives from ApplicationLaunchModel and passes itself to
        /// the base constructor.
        /// </summary>
        private ApplicationLaunchModel Model
        {
            get
            {
                return (ApplicationLaunchModel)GetFactory();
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
        private void UpdateApplicationLaunchVisibleStateImplementation(bool state)
        {
            // The scope takes the main manager cast to UbiMainManager. Commit is reached only if
            // setting IsVisible does not throw; otherwise the scope is disposed without it.
            using (UbiTransactionScope scope = new UbiTransactionScope((UbiMainManager)MainManager))
            {
                this.IsVisible = state;
                scope.Commit();
            }
        }
        #endregion

        #region Classe Factory
        /// <summary>
        /// Cette classe modélise la "Factory" d'instance de l'objet métier Object.
        /// La généricité de cet objet est celle de la classe d'implantation ApplicationLaunchModel
        /// </summary>
        [Serializable]
        public sealed class Factory : ApplicationLaunchModel
        {
            /// <summary>
            /// Context is built after the base constructor has run, so the context receives a model
            /// that is already initialised.
            /// </summary>
            internal Factory(ArchivesModel model)
                : base(model, typeof(ApplicationLaunchObject), "IApplicationLaunch")
            {
                Context = new FactoryContext(this);
            }
            /// Cette méthode est appelée par la métaModèle lorsqu'elle crée une instance BIZLOG de côté serveur
            /// Elle est liée à la propriété d'introspection NewInstanceProcedure fixée à ArchivesObject.NewInstance
            /// Il peuvent y avoir plusieurs méthodes définies qu'il suffit alors de positionner dans la propriété
            /// d'introspection restreinte à cette métaclasse ApplicationLaunch
            /// Ce lien vers l'outil d'introspection a pour but de permettre à un développeur de concevoir sous outil
            /// un modèle de données similaire à un modèle de données déjà existant et donc de disposer du
            /// helper adéquat !
            public override UbiBaseObject NewInstance(UbiMainManager mainManager)
            {
                // Each call returns a new object bound to this factory and to the given manager.
                return new ApplicationLaunchObject(this, mainManager);
            }

            /// Cette méthode permet de définir côté serveur des actions de patches univers / dossier destinées à intervenir
            /// pendant le processus de patch dossier/univers
            /// Le flag renvoyé true / false permet de savoir si l'on souhaite traiter (true) soi-même la méthode construction de la requête de patch,
            /// cas où l'on renvoit true.
            protected override bool DefinesUserDefinedSchemaPatch(IUbiInformation fromInfo)
            {
                // This returns true for any source version below 4, so UserDefinedSchemaPatch runs
                // for those sources. The checks inside it pick the steps: from version 2 both
                // blocks run, from version 3 only the rename runs.
                return (fromInfo.BizlogMetaModelVersion < 4);
            }
            /// A définir uniquement si DefinesUserDefinedSchemaPatch retourne true. On construit la requête de patch.
            protected override void UserDefinedSchemaPatch(IUbiInformation fromInfo, UbiSqlConnection cnx, UbiCache cache, string tableName, IList<string> sqlCommands)
            {
                // For sources below version 3, the rows with Version '15' are deleted and every
                // row is given a new InstanceId. The commands are only queued here and are not
                // executed.
                if (fromInfo.BizlogMetaModelVersion < 3)
                {
                    // 19/04/2017 - suppression de la ligne contenant la version 15
                    sqlCommands.Add("DELETE FROM " + tableName + " WHERE Version = '" + "15" + "'");

                    // The select runs now, before the queued DELETE. Rows with Version '15' are
                    // still read here, and they also get an UPDATE queued.
                    using (UbiSqlResultSet data = cnx.ExecuteQuery("Select Identifiant from [" + tableName + "]"))
                    {
                        while (data.MoveNext())
                        {
                            string id = data.GetString(0);
                            // A new Guid is drawn for each row, so no two rows share an
                            // InstanceId. FormatGuid writes it in the connection's dialect. Quotes
                            // are doubled so that an identifiant containing ' stays inside the
                            // literal. A null identifiant becomes ''.
                            sqlCommands.Add("UPDATE " + tableName + " SET InstanceId = " + cnx.Dialect.FormatGuid(Guid.NewGuid()) + " WHERE Identifiant = '" + (id ?? string.Empty).Replace("'", "''") + "'");
                        }
                    }
                }
                // For sources below version 4, one exact application label is renamed. This
                // statement names the ApplicationLaunch table directly instead of using tableName.
                if (fromInfo.BizlogMetaModelVersion < 4)
                {
                    sqlCommands.Add("UPDATE ApplicationLaunch SET ApplicationName='Northwind 30 Start' WHERE ApplicationName='Northwind Start Comptabilité Facture'");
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
                internal FactoryContext(ApplicationLaunchModel model)
                    : base(model)
                {
                    // The hook runs after the base context constructor has received the model.
                    FactoryContextConstructorUserCode();
                }
                #region Propriétés helper.
                /// <summary>
                /// Modèle d'archives.
                /// </summary>
                public ApplicationLaunchModel Model
                {
                    get
                    {
                        // The cast holds because the Factory constructor passes itself, an
                        // ApplicationLaunchModel, as the model.
                        return (ApplicationLaunchModel)(base.Model);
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
