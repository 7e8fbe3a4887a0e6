/*
 * Holds the details of an OGA recipient. Only the address is loaded from the component in the
 * constructor and written back by CreateToTva. The SIREN, number, name and internal reference are
 * plain properties that this code never reads from or writes to the component.
 */
namespace Bratania.Services.Declarations.Desktop
{
	/// <summary>
	/// Summary description for EdiTvaOgaRens.
	/// </summary>
	public class EdiTvaOgaRens
	{
		private string _sirenClient;
		private string _sirenOga;
		private string _numeroOga;
		private string _nom;
		private string _referenceInterne;
		private EdiTvaAdresse _adresse;

		public string SirenClient
		{
			get { return _sirenClient; }
			set { _sirenClient = value; }
		}

		public string SirenOga
		{
			get { return _sirenOga; }
			set { _sirenOga = value; }
		}

		public string ReferenceInterne
		{
			get { return _referenceInterne; }
			set { _referenceInterne = value; }
		}

		public string NumeroOga
		{
			get { return _numeroOga; }
			set { _numeroOga = value; }
		}

		public string Nom
		{
			get { return _nom; }
			set { _nom = value; }
		}

		public EdiTvaAdresse Adresse
		{
			get { return _adresse; }
			set { _adresse = value; }
		}
		internal EdiTvaOgaRens(SageEdiTvaLib.IEdiTVADestinataireOGA oga)
		{
			if (oga != null)
			{
				_adresse = new EdiTvaAdresse(oga.Adresse);
			}
			else
			{
				// A null source still gets an address object, so _adresse is never null.
				// CreateToTva, however, reads oga.Adresse and so needs a non-null oga.
				_adresse = new EdiTvaAdresse(null);
			}
		}

		internal void CreateToTva(SageEdiTvaLib.IEdiTVADestinataireOGA oga)
		{
			_adresse.CreateToTva(oga.Adresse);
		}


	}
}
