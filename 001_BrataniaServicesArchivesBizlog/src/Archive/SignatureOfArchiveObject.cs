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
    /// Classe métier de la classe métier SignatureOfArchiveObject.
    /// La généricité de cet objet est celle de la classe d'implantation ArchivesObject
    /// </summary>
    [Serializable]
    public sealed class SignatureOfArchiveObject : ArchivesObject, ISignatureOfArchive
    {
        #region Méthodes
        /// <summary>
        /// The constructor is private, so instances come only from Factory.NewInstance.
        /// </summary>
        private SignatureOfArchiveObject(SignatureOfArchiveModel model, UbiMainManager mainManager)
            : base(model, mainManager)
        {
            ConstructorUserCode();
        }
        #endregion

        #region Propriétés

        // Propriétés exposées - get/set

        /// <summary>
        /// Identifiant Identifiant de la ligne
        /// </summary>
        public string Identifiant
        {
            get
            {
                // Values are read and written through the factory's property descriptors rather
                // than fields.
                return StringPropertyValue(Model.IdentifiantProperty);
            }
            set
            {
                SetStringPropertyValue(Model.IdentifiantProperty, value);
            }
        }
        /// <summary>
        /// IdentifiantArchive Référence à l'archive
        /// </summary>
        public string IdentifiantArchive
        {
            get
            {
                return StringPropertyValue(Model.IdentifiantArchiveProperty);
            }
            set
            {
                SetStringPropertyValue(Model.IdentifiantArchiveProperty, value);
            }
        }
        /// <summary>
        /// Signature Signature de l'archive
        /// </summary>
        public string Signature
        {
            get
            {
                return StringPropertyValue(Model.SignatureProperty);
            }
            set
            {
                SetStringPropertyValue(Model.SignatureProperty, value);
            }
        }
        #endregion

        #region Propriétés privées

        /// <summary>
        /// The cast holds because Factory derives from SignatureOfArchiveModel and passes itself to
        /// the base constructor.
        /// </summary>
        private SignatureOfArchiveModel Model
        {
            get
            {
                return (SignatureOfArchiveModel)GetFactory();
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
        /// La généricité de cet objet est celle de la classe d'implantation SignatureOfArchiveModel
        /// </summary>
        [Serializable]
        public sealed class Factory : SignatureOfArchiveModel
        {
            /// <summary>
            /// Context is built after the base constructor, so the context receives an initialised
            /// model.
            /// </summary>
            internal Factory(ArchivesModel model)
                : base(model, typeof(SignatureOfArchiveObject), "ISignatureOfArchive")
            {
                Context = new FactoryContext(this);
            }
            /// Cette méthode est appelée par la métaModèle lorsqu'elle crée une instance BIZLOG de côté serveur
            /// Elle est liée à la propriété d'introspection NewInstanceProcedure fixée à ArchivesObject.NewInstance
            /// Il peuvent y avoir plusieurs méthodes définies qu'il suffit alors de positionner dans la propriété
            /// d'introspection restreinte à cette métaclasse SignatureOfArchive
            /// Ce lien vers l'outil d'introspection a pour but de permettre à un développeur de concevoir sous outil
            /// un modèle de données similaire à un modèle de données déjà existant et donc de disposer du
            /// helper adéquat !
            public override UbiBaseObject NewInstance(UbiMainManager mainManager)
            {
                // Each call returns a new object bound to this factory and to the given manager.
                return new SignatureOfArchiveObject(this, mainManager);
            }

            /// Cette méthode permet de définir côté serveur des actions de patches univers / dossier destinées à intervenir
            /// pendant le processus de patch dossier/univers
            /// Le flag renvoyé true / false permet de savoir si l'on souhaite traiter (true) soi-même la méthode construction de la requête de patch,
            /// cas où l'on renvoit true.
            protected override bool DefinesUserDefinedSchemaPatch(IUbiInformation fromInfo)
            {
                // Unlike the other factories, this one patches only below version 3. There is no
                // rename step, so a source at version 3 needs nothing here.
                return (fromInfo.BizlogMetaModelVersion < 3);
            }
            /// A définir uniquement si DefinesUserDefinedSchemaPatch retourne true. On construit la requête de patch.
            protected override void UserDefinedSchemaPatch(IUbiInformation fromInfo, UbiSqlConnection cnx, UbiCache cache, string tableName, IList<string> sqlCommands)
            {
                // This repeats the gate in DefinesUserDefinedSchemaPatch, so every call reaches
                // the InstanceId step.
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
                internal FactoryContext(SignatureOfArchiveModel model)
                    : base(model)
                {
                    FactoryContextConstructorUserCode();
                }
                #region Propriétés helper.
                /// <summary>
                /// Modèle d'archives.
                /// </summary>
                public SignatureOfArchiveModel Model
                {
                    get
                    {
                        // The cast holds because the Factory constructor passes itself, a
                        // SignatureOfArchiveModel, as the model.
                        return (SignatureOfArchiveModel)(base.Model);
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
