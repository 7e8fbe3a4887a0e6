/*
 * Copies the author's contact details and address out of a pivot author object at construction and
 * writes them back with CreateToTva. The address is always written back. Each string is written
 * only when it is non-null, so a null leaves the pivot's existing value in place.
 */
using SageEdiTvaLib;

namespace Bratania.Services.Declarations.Desktop
{
	/// <summary>
	/// EdiTvaRedacteur.
	/// </summary>
	public class EdiTvaRedacteur 
	{
		private EdiTvaAdresse	_adresse;
		private string			_eMail;
		private string			_nom;
		private string			_sIRET; 
		private string			_sMS; 
		private string			_telephone; 

		public EdiTvaRedacteur(IEdiTVARedacteur redacteur) 
		{
			_adresse	= new EdiTvaAdresse(redacteur.Adresse);
			_eMail		= redacteur.EMail;
			_nom		= redacteur.Nom;
			_sIRET		= redacteur.SIRET;
			_sMS		= redacteur.SMS;
			_telephone	= redacteur.Telephone;
		}

		public void CreateToTva(IEdiTVARedacteur redacteur)
		{
			_adresse.CreateToTva(redacteur.Adresse);
			if(_eMail != null)
			{
				redacteur.EMail = _eMail;
			}
			if(_nom != null)
			{
				redacteur.Nom = _nom;
			}
			if(_sIRET != null)
			{
				redacteur.SIRET = _sIRET;
			}
			if(_sMS != null)
			{
				redacteur.SMS = _sMS;
			}
			if(_telephone != null)
			{
				redacteur.Telephone = _telephone;
			}
		}
	}
}
