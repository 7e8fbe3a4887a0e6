// Stand-in for SageEdiTvaLib, the CERFA VAT exchange-file COM library, which can't be had here (nor COM on Mono):
// its interfaces with the members 016's VAT mappers call, and plain classes that hold their values. Collections are
// 1-based, as in the library; the 8-bit flags are ints.
using System;
using System.Collections.Generic;

namespace SageEdiTvaLib
{
    public enum EdiTVAPaiementMode { edtvapmDD, edtvapmChq, edtvapmEsp, edtvapmPrel }

    public interface IEdiTVAAdresse
    {
        string Voie { get; set; }
        string Pays { get; set; }
        string Ville { get; set; }
        string Numero { get; set; }
        string CodePostal { get; set; }
    }

    public interface IEdiTVARib3
    {
        string Banque { get; set; }
        string Cle { get; set; }
        string Complement { get; set; }
        string Compte { get; set; }
        string Guichet { get; set; }
        string Titulaire { get; set; }
        string IBAN { get; set; }
        string BIC { get; set; }
    }

    public interface IEdiTVAPrelevement3
    {
        IEdiTVARib3 Rib { get; }
        double Montant { get; set; }
    }

    public interface IEdiTVAPrelevements
    {
        int Count { get; }
        IEdiTVAPrelevement3 this[int index] { get; }
        IEdiTVAPrelevement3 AddNew();
    }

    public interface IEdiTVAPaiement4
    {
        EdiTVAPaiementMode Mode { get; set; }
        int NbVirement { get; set; }
        IEdiTVAPrelevements Prelevements { get; }
    }

    public interface IEdiTVAPaiements
    {
        int PaiementImputation { get; set; }
        int Count { get; }
        IEdiTVAPaiement4 this[int index] { get; }
        void Delete(int index);
        IEdiTVAPaiement4 AddNew();
    }

    public interface IEdiTVARemboursement4
    {
        IEdiTVARib3 Rib { get; }
        string Nom { get; set; }
        string Qualite { get; set; }
        string Ville { get; set; }
        string Titre { get; set; }
        int ModaliteACrediter { get; set; }
        int ModaliteEcheanceFuture { get; set; }
    }

    public interface IEdiTVARedevable2
    {
        IEdiTVAAdresse Adresse { get; }
        DateTime DateRedressement { get; set; }
        string EMail { get; set; }
        string Fonction { get; set; }
        string FRP { get; set; }
        string NomSociete { get; set; }
        string OCFI { get; set; }
        string Representant { get; set; }
        string SIRET { get; set; }
        string Telephone { get; set; }
        string TVAIntracom { get; set; }
    }

    public interface IEdiTVARepresentant
    {
        IEdiTVAAdresse Adresse { get; }
        string EMail { get; set; }
        string FormeJuridique { get; set; }
        string Nom { get; set; }
        string Qualite { get; set; }
        string Telephone { get; set; }
    }

    public interface IEdiTVARedacteur
    {
        IEdiTVAAdresse Adresse { get; }
        string EMail { get; set; }
        string Nom { get; set; }
        string SIRET { get; set; }
        string SMS { get; set; }
        string Telephone { get; set; }
    }

    public interface IEdiEmetteur2
    {
        string Code { get; set; }
        string CodeApplication { get; set; }
        string EMail { get; set; }
        string Nom { get; set; }
        string NomApplication { get; set; }
        string SMS { get; set; }
        string VersionApplication { get; set; }
    }

    public interface IEdiTVADeclaration
    {
        DateTime Debut { get; set; }
        DateTime Fin { get; set; }
    }

    public interface IEdiTVADestinataireOGA
    {
        IEdiTVAAdresse Adresse { get; }
    }

    public interface IEdiTVATaxe
    {
        string ID { get; set; }
        double Valeur { get; set; }
        string Intitule { get; set; }
    }

    public interface IEdiTVAIdentif8
    {
        IEdiTVARemboursement4 Remboursement { get; }
        IEdiTVARepresentant Representant { get; }
        IEdiTVARedevable2 Redevable { get; }
        IEdiTVADeclaration Declaration { get; }
        IEdiTVAPaiements Paiements { get; }
        int Autre { get; set; }
        int HorsCE { get; set; }
        int PremiereDemande { get; set; }
        int SocieteFrancaise { get; set; }
        int Cession { get; set; }
        string Version { get; set; }
        DateTime DateAcompte { get; set; }
        DateTime DateCession { get; set; }
        DateTime DatePremiereDemande { get; set; }
    }

    public interface IEdiTVAPivot12
    {
        IEdiTVAIdentif8 Identif { get; }
    }

    public class EdiTVAAdresse : IEdiTVAAdresse
    {
        public string Voie { get; set; }
        public string Pays { get; set; }
        public string Ville { get; set; }
        public string Numero { get; set; }
        public string CodePostal { get; set; }
    }

    public class EdiTVARib : IEdiTVARib3
    {
        public string Banque { get; set; }
        public string Cle { get; set; }
        public string Complement { get; set; }
        public string Compte { get; set; }
        public string Guichet { get; set; }
        public string Titulaire { get; set; }
        public string IBAN { get; set; }
        public string BIC { get; set; }
    }

    public class EdiTVAPrelevement : IEdiTVAPrelevement3
    {
        private readonly EdiTVARib _rib = new EdiTVARib();
        public IEdiTVARib3 Rib { get { return _rib; } }
        public double Montant { get; set; }
    }

    public class EdiTVAPrelevements : IEdiTVAPrelevements
    {
        private readonly List<IEdiTVAPrelevement3> _items = new List<IEdiTVAPrelevement3>();
        public int Count { get { return _items.Count; } }
        public IEdiTVAPrelevement3 this[int index] { get { return _items[index - 1]; } }

        public IEdiTVAPrelevement3 AddNew()
        {
            EdiTVAPrelevement item = new EdiTVAPrelevement();
            _items.Add(item);
            return item;
        }
    }

    public class EdiTVAPaiement : IEdiTVAPaiement4
    {
        private readonly EdiTVAPrelevements _prelevements = new EdiTVAPrelevements();
        public EdiTVAPaiementMode Mode { get; set; }
        public int NbVirement { get; set; }
        public IEdiTVAPrelevements Prelevements { get { return _prelevements; } }
    }

    public class EdiTVAPaiements : IEdiTVAPaiements
    {
        private readonly List<IEdiTVAPaiement4> _items = new List<IEdiTVAPaiement4>();
        public int PaiementImputation { get; set; }
        public int Count { get { return _items.Count; } }
        public IEdiTVAPaiement4 this[int index] { get { return _items[index - 1]; } }
        public void Delete(int index) { _items.RemoveAt(index - 1); }

        public IEdiTVAPaiement4 AddNew()
        {
            EdiTVAPaiement item = new EdiTVAPaiement();
            _items.Add(item);
            return item;
        }
    }

    public class EdiTVARemboursement : IEdiTVARemboursement4
    {
        private readonly EdiTVARib _rib = new EdiTVARib();
        public IEdiTVARib3 Rib { get { return _rib; } }
        public string Nom { get; set; }
        public string Qualite { get; set; }
        public string Ville { get; set; }
        public string Titre { get; set; }
        public int ModaliteACrediter { get; set; }
        public int ModaliteEcheanceFuture { get; set; }
    }

    public class EdiTVARedevable : IEdiTVARedevable2
    {
        private readonly EdiTVAAdresse _adresse = new EdiTVAAdresse();
        public IEdiTVAAdresse Adresse { get { return _adresse; } }
        public DateTime DateRedressement { get; set; }
        public string EMail { get; set; }
        public string Fonction { get; set; }
        public string FRP { get; set; }
        public string NomSociete { get; set; }
        public string OCFI { get; set; }
        public string Representant { get; set; }
        public string SIRET { get; set; }
        public string Telephone { get; set; }
        public string TVAIntracom { get; set; }
    }

    public class EdiTVARepresentant : IEdiTVARepresentant
    {
        private readonly EdiTVAAdresse _adresse = new EdiTVAAdresse();
        public IEdiTVAAdresse Adresse { get { return _adresse; } }
        public string EMail { get; set; }
        public string FormeJuridique { get; set; }
        public string Nom { get; set; }
        public string Qualite { get; set; }
        public string Telephone { get; set; }
    }

    public class EdiTVADeclaration : IEdiTVADeclaration
    {
        public DateTime Debut { get; set; }
        public DateTime Fin { get; set; }
    }

    public class EdiTVAIdentif : IEdiTVAIdentif8
    {
        private readonly EdiTVARemboursement _remboursement = new EdiTVARemboursement();
        private readonly EdiTVARepresentant _representant = new EdiTVARepresentant();
        private readonly EdiTVARedevable _redevable = new EdiTVARedevable();
        private readonly EdiTVADeclaration _declaration = new EdiTVADeclaration();
        private readonly EdiTVAPaiements _paiements = new EdiTVAPaiements();

        public IEdiTVARemboursement4 Remboursement { get { return _remboursement; } }
        public IEdiTVARepresentant Representant { get { return _representant; } }
        public IEdiTVARedevable2 Redevable { get { return _redevable; } }
        public IEdiTVADeclaration Declaration { get { return _declaration; } }
        public IEdiTVAPaiements Paiements { get { return _paiements; } }
        public int Autre { get; set; }
        public int HorsCE { get; set; }
        public int PremiereDemande { get; set; }
        public int SocieteFrancaise { get; set; }
        public int Cession { get; set; }
        public string Version { get; set; }
        public DateTime DateAcompte { get; set; }
        public DateTime DateCession { get; set; }
        public DateTime DatePremiereDemande { get; set; }
    }

    /// <summary>The exchange file of one declaration, as the library loads it.</summary>
    public class EdiTVAPivot : IEdiTVAPivot12
    {
        private readonly EdiTVAIdentif _identif = new EdiTVAIdentif();
        public IEdiTVAIdentif8 Identif { get { return _identif; } }
    }
}
