/*
 * Keeps an editable copy of a pivot bank-details object: French RIB parts (bank, branch, account,
 * key and complement), the holder, IBAN and BIC. The constructor reads all eight fields, and
 * CreateToTva writes all eight back without null checks, so a null property overwrites the pivot
 * value with null. No field is validated here.
 */
using SageEdiTvaLib;

namespace Bratania.Services.Declarations.Desktop
{
	/// <summary>
	/// EdiTvaRib.
	/// </summary>
	public class EdiTvaRib
	{
		#region Member variables
		private string _banque;
		private string _cle;
		private string _complement;
		private string _compte;
		private string _guichet;
		private string _titulaire;
		private string _iban;
		private string _codebic;
		#endregion
		#region Constructor
		public EdiTvaRib(IEdiTVARib3 rib)
		{
			_banque = rib.Banque;
			_cle = rib.Cle;
			_complement = rib.Complement;
			_compte = rib.Compte;
			_guichet = rib.Guichet;
			_titulaire = rib.Titulaire;
			_iban = rib.IBAN;
			_codebic = rib.BIC;
		}
		#endregion
		#region Public API
		public void CreateToTva(IEdiTVARib3 rib)
		{
			rib.Banque = _banque;
			rib.Cle = _cle;
			rib.Complement = _complement;
			rib.Compte = _compte;
			rib.Guichet = _guichet;
			rib.Titulaire = _titulaire;
			rib.IBAN = _iban;
			rib.BIC = _codebic;
		}
		#endregion
		#region Properties
		public string Banque
		{
			get {return _banque;}
			set {_banque = value;}
		}
		public string Cle
		{
			get {return _cle;}
			set {_cle = value;}
		}
		public string Complement
		{
			get {return _complement;}
			set {_complement = value;}
		}
		public string Compte
		{
			get {return _compte;}
			set {_compte = value;}
		}
		public string Guichet
		{
			get {return _guichet;}
			set {_guichet= value;}
		}
		public string Titulaire
		{
			get {return _titulaire;}
			set {_titulaire = value;}
		}
		public string Iban
		{
			get { return _iban; }
			set { _iban = value;}
		}
		public string CodeBic
		{
			get { return _codebic; }
			set { _codebic = value; }
		}
		#endregion
	}
}
