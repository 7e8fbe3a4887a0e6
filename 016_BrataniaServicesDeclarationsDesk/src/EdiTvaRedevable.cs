/*
 * Mirrors the taxpayer block of the pivot object. The constructor copies the address, the
 * correction date and the contact and identity strings, the properties let callers edit them, and
 * CreateToTva pushes them back into a pivot taxpayer object. On write-back the address and
 * DateRedressement are always set, while each string is written only when non-null. Setting a
 * property to null therefore keeps the pivot's previous value instead of blanking it.
 */
using System;
using SageEdiTvaLib;

namespace Bratania.Services.Declarations.Desktop
{
	/// <summary>
	/// EdiTvaRedevable.
	/// </summary>
	public class EdiTvaRedevable
	{
		/// <summary>
		/// Built from the pivot address and replaceable through the Adresse setter. CreateToTva
		/// dereferences it, so it must not be null when writing back.
		/// </summary>
		private EdiTvaAdresse _adresse;
		private DateTime _dateRedressement;
		private string _eMail;
		private string _fonction;
		private string _frp;
		private string _nomSociete;
		private string _ocfi;
		private string _representant;
		private string _siret;
		private string _telephone;
		private string _tvaIntracom;

		public EdiTvaAdresse Adresse
		{
			get { return _adresse; }
			set { _adresse = value; }
		}

		public DateTime DateRedressement
		{
			get { return _dateRedressement; }
			set { _dateRedressement = value; }
		}

		public string EMail
		{
			get { return _eMail; }
			set { _eMail = value; }
		}

		public string Fonction
		{
			get { return _fonction; }
			set { _fonction = value; }
		}

		public string FRP
		{
			get { return _frp; }
			set { _frp = value; }
		}

		public string NomSociete
		{
			get { return _nomSociete; }
			set { _nomSociete = value; }
		}

		public string OCFI
		{
			get { return _ocfi; }
			set { _ocfi = value; }
		}

		public string Representant
		{
			get { return _representant; }
			set { _representant = value; }
		}

		public string SIRET
		{
			get { return _siret; }
			set { _siret = value; }
		}

		public string Telephone
		{
			get { return _telephone; }
			set { _telephone = value; }
		}

		public string TVAIntracom
		{
			get { return _tvaIntracom; }
			set { _tvaIntracom = value; }
		}

		public EdiTvaRedevable(IEdiTVARedevable2 redevable)
		{
			_adresse 			= new EdiTvaAdresse(redevable.Adresse);
			_dateRedressement	= redevable.DateRedressement;
			_eMail 				= redevable.EMail;
			_fonction 			= redevable.Fonction;
			_frp 				= redevable.FRP;
			_nomSociete 		= redevable.NomSociete;
			_ocfi				= redevable.OCFI;
			_representant		= redevable.Representant;
			_siret				= redevable.SIRET;
			_telephone			= redevable.Telephone;
			_tvaIntracom		= redevable.TVAIntracom;
		}

		public void CreateToTva(IEdiTVARedevable2 redevable)
		{
			_adresse.CreateToTva(redevable.Adresse);
			// DateTime is a value type, so unlike the strings it has no null guard and is written
			// every time.
			redevable.DateRedressement = _dateRedressement;
			if(_eMail != null)
			{
				redevable.EMail = _eMail;
			}
			if(_fonction != null)
			{
				redevable.Fonction = _fonction;
			}
			if(_frp != null)
			{
				redevable.FRP = _frp;
			}
			if(_nomSociete != null)
			{
				redevable.NomSociete = _nomSociete;
			}
			if(_ocfi != null)
			{
				redevable.OCFI = _ocfi;
			}
			if(_representant != null)
			{
				redevable.Representant = _representant;
			}
			if(_siret != null)
			{
				redevable.SIRET = _siret;
			}
			if(_telephone != null)
			{
				redevable.Telephone = _telephone;
			}
			if(_tvaIntracom != null)
			{
				redevable.TVAIntracom = _tvaIntracom;
			}
		}
	}
}
