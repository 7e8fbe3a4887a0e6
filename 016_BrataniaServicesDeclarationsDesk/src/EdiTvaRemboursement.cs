/*
 * Holds the refund request of the pivot object: bank details, the requester's name, title,
 * capacity and town, and two mode flags. The pivot stores the flags as integers, so the
 * constructor turns any nonzero value into true and CreateToTva writes them back as 1 or 0; a
 * stored 2 comes back as 1. CreateToTva assigns every string without a null check, so a null
 * property is passed to the pivot as null.
 */
using SageEdiTvaLib;

namespace Bratania.Services.Declarations.Desktop
{
	public class EdiTvaRemboursement
	{
		#region Private variable
		private EdiTvaRib _rib;
		private string _nom;
		private string _qualite;
		private string _titre;
		private string _ville;
		private bool _modaliteACrediter;
		private bool _modaliteEcheanceFuture;
		#endregion

		#region Constructor
		public EdiTvaRemboursement(IEdiTVARemboursement4 ediRemboursement)
		{
			// The bank details are copied into their own EdiTvaRib and written back through it, so
			// edits to them go through the Rib property.
			_rib = new EdiTvaRib(ediRemboursement.Rib);
			_nom = ediRemboursement.Nom;
			_qualite = ediRemboursement.Qualite;
			_ville = ediRemboursement.Ville;
			_titre = ediRemboursement.Titre;
			_modaliteACrediter = ediRemboursement.ModaliteACrediter != 0 ? true : false;
			_modaliteEcheanceFuture = ediRemboursement.ModaliteEcheanceFuture != 0 ? true : false;
		}
		#endregion
		#region Public API
		public void CreateToTva(IEdiTVARemboursement4 ediRemboursement)
		{
			_rib.CreateToTva(ediRemboursement.Rib);
			ediRemboursement.Nom = _nom ;
			ediRemboursement.Qualite = _qualite;
			ediRemboursement.Ville = _ville;
            ediRemboursement.ModaliteACrediter = _modaliteACrediter ? 1 : 0;
            ediRemboursement.ModaliteEcheanceFuture = _modaliteEcheanceFuture ? 1 : 0;
			ediRemboursement.Titre = _titre;
		}
		#endregion
		#region Propriétés
		public string Nom
		{
			get {return _nom;}
			set {_nom = value;}
		}
		public string Qualite
		{
			get {return _qualite;}
			set {_qualite = value;}
		}
		public string Titre
		{
			get {return _titre;}
			set {_titre = value;}
		}
		public string Ville		{
			get {return _ville;}
			set {_ville = value;}
		}
		public bool ModaliteACrediter
		{
			get {return _modaliteACrediter;}
			set {_modaliteACrediter = value;}
		}
		public bool ModaliteEcheanceFuture
		{
			get {return _modaliteEcheanceFuture;}
			set {_modaliteEcheanceFuture = value;}
		}
		public EdiTvaRib Rib
		{
			get {return _rib;}
			set {_rib = value;}
		}
		#endregion
	}
}
