/*
 * Wraps the representative block of the pivot object: an address plus name, capacity, phone,
 * e-mail and legal form. The constructor copies only the address from the pivot; the other strings
 * start null and get values only through the setters. CreateToTva always writes the address back
 * and writes each string only when non-null, so strings that were never set leave the pivot's
 * values untouched.
 */
using SageEdiTvaLib;

namespace Bratania.Services.Declarations.Desktop
{
	/// <summary>
	/// Description résumée de EdiTvaRepresentant.
	/// </summary>
	public class EdiTvaRepresentant 
	{
		private EdiTvaAdresse	_adresse;
		private  string			_nom;
		private  string			_qualite;
		private  string			_telephone;
		private  string			_eMail;
		private  string			_formeJuridique;

		#region Constructor
		public EdiTvaRepresentant(IEdiTVARepresentant representant) 
		{
			_adresse = new EdiTvaAdresse(representant.Adresse);
		}
		#endregion
		#region Public API
		public void CreateToTva(IEdiTVARepresentant representant)
		{
			_adresse.CreateToTva(representant.Adresse);
			if(_eMail != null)
			{
				representant.EMail = _eMail;
			}
			if(_formeJuridique != null)
			{
				representant.FormeJuridique = _formeJuridique;
			}
			if(_nom != null)
			{
				representant.Nom = _nom;
			}
			if(_qualite != null)
			{
				representant.Qualite = _qualite;
			}
			if(_telephone != null)
			{
				representant.Telephone = _telephone;
			}
		}
		#endregion
		#region Properties
		public string Nom
		{
			get	{ return _nom; }	
			set {_nom = value;}
		}
		public string Qualite
		{
			get{ return _qualite; }
			set{ _qualite = value; }
		}
		public string Telephone
		{
			get {return _telephone;}
			set {_telephone = value;}
		}
		public string EMail
		{
			get {return _eMail;}
			set {_eMail = value;}
		}
		public string FormeJuridique
		{
			get {return _formeJuridique;}
			set {_formeJuridique = value;}
		}
		public EdiTvaAdresse Adresse
		{
			get { return _adresse;	}
			set {_adresse = value;}
		}
		/// <summary>
		/// Voie, Pays, Ville, NumeroVoie and CodePostal read and write the wrapped address
		/// directly. They act on whatever object Adresse currently holds and throw if it is null.
		/// </summary>
		public string Voie
		{
			get 
			{
				return _adresse.Voie;
			}
			set
			{
				_adresse.Voie = value;
			}
		}
		public string Pays
		{
			get 
			{
				return _adresse.Pays;
			}
			set
			{
				_adresse.Pays = value;
			}
		}
		public string Ville
		{
			get 
			{
				return _adresse.Ville;
			}
			set
			{
				_adresse.Ville = value;
			}
		}
		public string NumeroVoie
		{
			get
			{
				return _adresse.Numero;
			}
			set
			{
				_adresse.Numero = value;
			}
		}
		public string CodePostal
		{
			get
			{
				return _adresse.CodePostal;
			}
			set
			{
				_adresse.CodePostal = value;
			}
		}
		#endregion
	}
}
