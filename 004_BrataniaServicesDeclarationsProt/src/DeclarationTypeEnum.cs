/*
 * Enumerates declaration kinds; Unknown is 0, so it is the default of an unset field, and each
 * later kind's number follows its position.
 */
using System.Xml.Serialization;


namespace Bratania.Services.Declarations.Protocol
{
    public enum DeclarationTypeEnum
    {
        Unknown,
        EdiTva,
        EdiTdfc,
        EdiDucs,
        EdiTds,
        EdiDads,
        EdiAffacturage,
        EdiDue,
        EdiDna,
        EdiIjss,
        Dadsu_Assur,
        EdiIjssInscription,
        EdiRibToIban,
        EdiDadsBTP,
        EdiPaiement,
        EdiAttestationEmployeur,
        EdiRequete,
        EdiDsn
    }
}
