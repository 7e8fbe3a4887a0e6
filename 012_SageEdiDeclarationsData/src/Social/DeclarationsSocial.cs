/*
 * Social declaration types built on Common.Declaration. N4DS is an abstract middle layer that adds
 * a period, a version, a Mode and a type string. EdiAttestationEmployeur, EdiDads and EdiDsn
 * derive from it, while EdiDrp, EdiDue and EdiDucs derive straight from Declaration and declare
 * their own period fields under differing names. The two byte-backed enums serialize by name
 * through StringEnumConverter.
 */
using System;
using System.Collections.Generic;

namespace Sage.Edi.Declarations.Data.Social
{
    public class EdiAttestationEmployeur : N4DS
    {
        public Common.Salarie Salarie { get; set; }
    }

    public class EdiDads : N4DS
    {
        public IList<Common.Destinataire> Destinataires { get; set; }
    }

    public class EdiDrp : Common.Declaration
    {
        public string MotDePasse { get; set; }
        public string Identifiant { get; set; }
        public Common.Periode PeriodeDeclaration { get; set; }
        public IList<Common.Destinataire> Destinataires { get; set; }
    }

    public class EdiDue : Common.Declaration
    {
        public Common.Salarie Salarie { get; set; }
        public DateTime DateEmbauche { get; set; }
    }

    public class EdiDucs : Common.Declaration
    {
        public string Version { get; set; }
        /// <summary>
        /// Named PeriodeDucs rather than PeriodeDeclaration, so code that reads periods across
        /// declaration types must handle this class separately.
        /// </summary>
        public Common.Periode PeriodeDucs { get; set; }
        public Format FormatType { get; set; }
        public IList<Common.Destinataire> Destinataires { get; set; }

    }

    /// <summary>
    /// Carries two separate company objects: EntrepriseDeclarant, declared here as Enterprise, and
    /// the inherited EntrepriseDeclare.
    /// </summary>
    public class EdiDsn : N4DS
    {
        public InscriptionDeclarant InscriptionDeclarantDsn { get; set; }
        public Common.Enterprise EntrepriseDeclarant { get; set; }
        public Common.Salarie Salarie { get; set; }
        public IList<Common.Destinataire> Destinataires { get; set; }
    }

    public sealed class InscriptionDeclarant
    {
        public string Nom { get; set; }
        public string Prenom { get; set; }
        public string Siret { get; set; }
    }

    /// <summary>
    /// Neither Format nor Mode has a zero member, so a property of either type left unset holds 0,
    /// which matches no name.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Conception", "CA1028:Les types d'énumération doivent avoir comme type de base Int32", Justification = "<En attente>")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum Format : byte
    {
        Coplat = 1,
        Copaym = 2,
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Conception", "CA1028:Les types d'énumération doivent avoir comme type de base Int32", Justification = "<En attente>")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum Mode : byte
    {
        Test = 1,
        Reel = 2
    }

    public abstract class N4DS : Common.Declaration
    {
        public Common.Periode PeriodeDeclaration { get; set; }
        public string Version { get; set; }
        public Mode Mode { get; set; }
        public string TypeN4DS { get; set; }
    }
}
