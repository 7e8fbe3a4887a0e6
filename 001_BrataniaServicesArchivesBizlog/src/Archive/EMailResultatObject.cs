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
    /// Classe métier de la classe métier EMailResultatObject.
    /// La généricité de cet objet est celle de la classe d'implantation ArchivesObject
    /// </summary>
    [Serializable]
    public sealed class EMailResultatObject : ArchivesObject, IEMailResultat
    {
        #region Méthodes
        /// <summary>
        /// The constructor is private, so instances come only from Factory.NewInstance.
        /// </summary>
        private EMailResultatObject(EMailResultatModel model, UbiMainManager mainManager)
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
                return StringPropertyValue(Model.IdentifiantProperty);
            }
            set
            {
                SetStringPropertyValue(Model.IdentifiantProperty, value);
            }
        }
        /// <summary>
        /// Email Addresse email du destinataire du mail
        /// </summary>
        public string Email
        {
            get
            {
                return StringPropertyValue(Model.EmailProperty);
            }
            set
            {
                SetStringPropertyValue(Model.EmailProperty, value);
            }
        }
        /// <summary>
        /// Type Type d'envoi du message 
        /// </summary>
        public TypeEmail Type
        {
            get
            {
                // The property is stored as an enum by the base object and cast back to TypeEmail
                // here.
                return (TypeEmail)EnumPropertyValue(Model.TypeProperty);
            }
            set
            {
                SetEnumPropertyValue(Model.TypeProperty, value);
            }
        }
        /// <summary>
        /// ApplicationCode Code de l'application choisi pour l'alerte mail
        /// </summary>
        public string ApplicationCode
        {
            get
            {
                return StringPropertyValue(Model.ApplicationCodeProperty);
            }
            set
            {
                SetStringPropertyValue(Model.ApplicationCodeProperty, value);
            }
        }
        /// <summary>
        /// LibelleApplication Libelle de l'application choisie pour l'alerte mail
        /// </summary>
        public string LibelleApplication
        {
            get
            {
                return StringPropertyValue(Model.LibelleApplicationProperty);
            }
            set
            {
                SetStringPropertyValue(Model.LibelleApplicationProperty, value);
            }
        }
        #endregion

        #region Propriétés privées

        /// <summary>
        /// The cast holds because Factory derives from EMailResultatModel and passes itself to the
        /// base constructor.
        /// </summary>
        private EMailResultatModel Model
        {
            get
            {
                return (EMailResultatModel)GetFactory();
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
        /// <summary>
        /// Mails sur erreur
        /// </summary>
        /// <value>vrai si le type de mail est : Erreur</value>
        public bool OnError
        {
            get
            {
                // ErrorSucces counts as both error and success, so such a recipient is mailed in
                // either case.
                if (Type == TypeEmail.Error || Type == TypeEmail.ErrorSucces)
                    return true;
                return false;
            }
            set
            {
                // The type keeps the success flag and takes the error flag.
                Type = value ? (OnSucces ? TypeEmail.ErrorSucces : TypeEmail.Error) : (OnSucces ? TypeEmail.Succes : TypeEmail.Aucun);
            }
        }
        /// <summary>
        /// Mails sur succes
        /// </summary>
        /// <value>vrai si le type de mail est Succes</value>
        public bool OnSucces
        {
            get
            {
                // This mirrors OnError: Succes and ErrorSucces give true, and every other
                // TypeEmail value gives false.
                if (Type == TypeEmail.Succes || Type == TypeEmail.ErrorSucces)
                    return true;
                return false;
            }
            set
            {
                // The type keeps the error flag and takes the success flag.
                Type = value ? (OnError ? TypeEmail.ErrorSucces : TypeEmail.Succes) : (OnError ? TypeEmail.Error : TypeEmail.Aucun);
            }
        }
        /// <summary>
        /// Actives notifications
        /// </summary>
        /// <value>vrai si les messages de notification sont envoyés</value>
        public bool NotificationActivated
        {
            get
            {
                // Any Type other than Aucun counts as active, so Error, Succes and ErrorSucces all
                // turn notifications on.
                if(this.Type != TypeEmail.Aucun)
                    return true;
                return false;
            }
        }
        #region Classe Factory
        /// <summary>
        /// Cette classe modélise la "Factory" d'instance de l'objet métier Object.
        /// La généricité de cet objet est celle de la classe d'implantation EMailResultatModel
        /// </summary>
        [Serializable]
        public sealed class Factory : EMailResultatModel
        {
            /// <summary>
            /// Context is built after the base constructor, so the context receives an initialised
            /// model.
            /// </summary>
            internal Factory(ArchivesModel model)
                : base(model, typeof(EMailResultatObject), "IEMailResultat")
            {
                Context = new FactoryContext(this);
            }
            /// Cette méthode est appelée par la métaModèle lorsqu'elle crée une instance BIZLOG de côté serveur
            /// Elle est liée à la propriété d'introspection NewInstanceProcedure fixée à ArchivesObject.NewInstance
            /// Il peuvent y avoir plusieurs méthodes définies qu'il suffit alors de positionner dans la propriété
            /// d'introspection restreinte à cette métaclasse EMailResultat
            /// Ce lien vers l'outil d'introspection a pour but de permettre à un développeur de concevoir sous outil
            /// un modèle de données similaire à un modèle de données déjà existant et donc de disposer du
            /// helper adéquat !
            public override UbiBaseObject NewInstance(UbiMainManager mainManager)
            {
                // Each call returns a new object bound to this factory and to the given manager.
                return new EMailResultatObject(this, mainManager);
            }

            /// Cette méthode permet de définir côté serveur des actions de patches univers / dossier destinées à intervenir
            /// pendant le processus de patch dossier/univers
            /// Le flag renvoyé true / false permet de savoir si l'on souhaite traiter (true) soi-même la méthode construction de la requête de patch,
            /// cas où l'on renvoit true.
            protected override bool DefinesUserDefinedSchemaPatch(IUbiInformation fromInfo)
            {
                // This returns true below version 4. From version 2 both blocks of
                // UserDefinedSchemaPatch run; from version 3 only the label rename runs.
                return (fromInfo.BizlogMetaModelVersion < 4);
            }
            /// A définir uniquement si DefinesUserDefinedSchemaPatch retourne true. On construit la requête de patch.
            protected override void UserDefinedSchemaPatch(IUbiInformation fromInfo, UbiSqlConnection cnx, UbiCache cache, string tableName, IList<string> sqlCommands)
            {
                // Unlike ApplicationLaunch, no rows are deleted here. Every existing row only gets
                // a new InstanceId.
                if (fromInfo.BizlogMetaModelVersion < 3)
                {
                    // The identifiants are read now, and the resulting UPDATEs are queued in
                    // sqlCommands for later execution.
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
                // This renames the same label as the ApplicationLaunch patch, but in the
                // LibelleApplication column.
                if (fromInfo.BizlogMetaModelVersion < 4)
                {
                    // The EMailResultat table is named directly instead of using tableName. Only
                    // an exact match of the old label is changed.
                    sqlCommands.Add("UPDATE EMailResultat SET LibelleApplication='Northwind 30 Start' WHERE LibelleApplication='Northwind Start Comptabilité Facture'");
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
                internal FactoryContext(EMailResultatModel model)
                    : base(model)
                {
                    FactoryContextConstructorUserCode();
                }
                #region Propriétés helper.
                /// <summary>
                /// Modèle d'archives.
                /// </summary>
                public EMailResultatModel Model
                {
                    get
                    {
                        // The cast holds because the Factory constructor passes itself, an
                        // EMailResultatModel, as the model.
                        return (EMailResultatModel)(base.Model);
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
