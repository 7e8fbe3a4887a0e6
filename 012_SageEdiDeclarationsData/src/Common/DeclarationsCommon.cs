/*
 * Defines the shared data shapes for EDI declarations as plain property bags with no behaviour or
 * validation. Declaration is the common base for fiscal and social declarations and meets IFlux
 * through its Id, DateReception, IdEnvoi, DeclarationLocation, DeclarationEmetteur and User
 * properties. EdiRibToIban meets the same interface on its own, without deriving from Declaration.
 * The byte-backed enums carry a JSON converter, so they serialize by member name rather than by
 * number.
 */
using Sage.Edi.Declarations.Data.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Sage.Edi.Declarations.Data.Common
{
    public sealed class CertificateAuthorizationCredential
    {
        public TypeFlux TypeFlux { get; set; }
        public string TokenCertificate { get; set; }
    }

    public class Salarie
    {
        public string Nom { get; set; }
        public string Prenom { get; set; }
    }

    public sealed class Coordonnees
    {
        public string Telephone { get; set; }

        public string Email { get; set; }

        public string AdresseNumero { get; set; }

        public string AdresseVoie { get; set; }

        public string AdresseCodePostal { get; set; }

        public string AdresseVille { get; set; }
    }

    /// <summary>
    /// Beyond what IFlux requires, it adds Logiciel, EntrepriseDeclare and InformationsFichier; all
    /// reference properties start as null, so readers must allow for unset parts.
    /// </summary>
    public class Declaration : IFlux
    {
        public long Id { get; set; }
        
        public string DeclarationLocation { get; set; }

        public Logiciel Logiciel { get; set; }
        public EntrepriseDeclare EntrepriseDeclare { get; set; }
        public Emetteur DeclarationEmetteur { get; set; }
        public string IdEnvoi { get; set; }
        public DateTime DateReception { get; set; }
        public User User { get; set; }

        public InformationsFichier InformationsFichier { get; set; }
    }

    /// <summary>
    /// One entry of UserRights.DeclarationsRight; IsGranted and AllowedByContracts are stored as
    /// separate flags, and nothing here combines them.
    /// </summary>
    public sealed class DeclarationRight
    {
        public TypeFlux TypeFlux { get; set; }
        public bool IsGranted { get; set; }
        public bool AllowedByContracts { get; set; }
    }

    /// <summary>
    /// Inherits Siret and RaisonSociale from Societe and adds the recipient kind, a code and
    /// contact details.
    /// </summary>
    public sealed class Destinataire : Societe
    {
        public TypeDestinataire DestinataireType { get; set; }

        public string CodeDestinataire { get; set; }

        public Coordonnees Coordonnees { get; set; }
    }

    public class EdiAuthorization
    {
        public string DeclarationPath { get; set; }
    }

    public sealed class EdiAuthorizationCredential
    {
        public string CodeOctave { get; set; }
        public TypeFlux TypeFlux { get; set; }
        public string TokenSSO { get; set; }
    }

    public class EdiPostResult
    {
        public string IdEnvoi { get; set; }
    }

    public sealed class Emetteur
    {
        public string Email { get; set; }
        public string CodeOctave { get; set; }
        public Site Site { get; set; }
        public string Siret { get; set; }
    }

    public sealed class Enterprise : Societe
    {
    }

    public sealed class EntrepriseDeclare : Societe
    {
        public string EmailsNotification { get; set; }

        public string CodeDossier { get; set; }
    }

    public sealed class InformationsFichier
    {
        public string Chemin { get; set; }
        public string Nom { get; set; }
        public string Nature { get; set; }
        public DateTime DatePublication { get; set; }
        public string ExternalId { get; set; }
        public string Collaborateur { get; set; }

        public string EmailCollaborateur { get; set; }
    }

    public sealed class Logiciel
    {
        public string CodeApplication { get; set; }
        public string NomApplication { get; set; }
        public string VersionApplication { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>
        /// A Declaration reaches its OpCoCode through Logiciel, whereas EdiRibToIban holds one
        /// directly.
        /// </summary>
        public OpCoCode OpCoCode { get; set; }
    }

    /// <summary>
    /// Nothing enforces DebutPeriode &lt;= FinPeriode; both default to DateTime.MinValue when
    /// unset.
    /// </summary>
    public sealed class Periode
    {
        public DateTime DebutPeriode { get; set; }

        public DateTime FinPeriode { get; set; }
    }

    /// <summary>
    /// Abstract base giving Siret and RaisonSociale to Destinataire, Enterprise, EntrepriseDeclare
    /// and EdiRibToIban.
    /// </summary>
    public abstract class Societe
    {
        public string Siret { get; set; }

        public string RaisonSociale { get; set; }
    }

    /// <summary>
    /// Values are not contiguous (1 to 4, then 8, 9, 14, 17, 21), so codes must not be assumed
    /// sequential; Description holds a display label, while the JSON text comes from the member
    /// name.
    /// </summary>
    [SuppressMessage("Conception", "CA1028:Les types d'énumération doivent avoir comme type de base Int32", Justification = "<En attente>")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum TypeDestinataire : byte
    {
        [Description("DGFIP")]
        Dgfip = 1,

        [Description("OGA")]
        Oga = 2,

        [Description("BANQUE")]
        Banque = 3,

        [Description("Banque de France")]
        Bdf = 4,

        [Description("Urssaf")]
        DucsUrssaf = 8,

        [Description("Portail EDI XBE IBAN")]
        PortailEdi_Xbe_Iban = 9,

        [Description("Régime Social des Indépendants")]
        Rsi = 14,

        [Description("DucsAgirc")]
        DucsAgirc = 17,
        [Description("DucsAgirc")]
        DrpMsa = 21
    }

    /// <summary>
    /// Byte-backed, so values run from 0 to 255 and Bancaire takes the top value; EdiTva is 0, so a
    /// TypeFlux property left unset reads as EdiTva rather than as no value.
    /// </summary>
    [SuppressMessage("Conception", "CA1028:Les types d'énumération doivent avoir comme type de base Int32", Justification = "<En attente>")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum TypeFlux : byte
    {
        EdiAttestationEmployeur = 15,

        EdiDads = 11,

        EdiDucs = 2,

        EdiDue = 6,

        EdiPaiement = 16,

        EdiRequete = 17,

        EdiRibToIban = 12,

        EdiTdfc = 1,

        EdiTva = 0,

        EdiDsn = 18,

        EdiDsi = 20,
        
        EdiIR = 21,

        EdiAuth_RD = 22,

        Fpoc = 23,

        Bancaire = 255
    }

    public sealed class User
    {
        public string Email { get; set; }
    }

    public sealed class UserRights
    {
        public string Email { get; set; }
        public string CodeOctave { get; set; }
        public Guid SageId { get; set; }
        /// <summary>
        /// May be null when unset, and nothing prevents two entries for the same TypeFlux.
        /// </summary>
        public IList<DeclarationRight> DeclarationsRight { get; set; }
        public Guid Id { get; set; }
        public DateTime LastModification { get; set; }
        public bool Activated { get; set; }
        public bool Active { get; set; }
    }

    [SuppressMessage("Conception", "CA1028:Les types d'énumération doivent avoir comme type de base Int32", Justification = "<En attente>")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum OpCoCode : byte
    {
        Ciel = 1,

        PaieSaas = 2,

        SageFrance = 3,

        SageExpert = 4,

        OgaExterne = 5,

        /// <summary>
        /// An explicit member with value 6; an OpCoCode left unset holds 0, which matches no
        /// member.
        /// </summary>
        Unknown = 6,

        SageLive = 7
    }
}

namespace Sage.Edi.Declarations.Data.Bancaire
{
    /// <summary>
    /// Meets IFlux without Declaration: it takes Siret and RaisonSociale from Societe and declares
    /// the identity, emitter and user members itself, plus a period and an OpCoCode.
    /// </summary>
    public class EdiRibToIban : Common.Societe, IFlux
    {
        public Common.Periode Periode { get; set; }
        public long Id { get; set; }
        public string DeclarationLocation { get; set; }
        public Common.Emetteur DeclarationEmetteur { get; set; }
        public string IdEnvoi { get; set; }
        public DateTime DateReception { get; set; }
        public Common.OpCoCode OpCoCode { get; set; }
        public Common.User User { get; set; }
    }
}
