using SageEdiTvaLib;

namespace Bratania.Services.Declarations.Desktop
{
	/// <summary>
	/// An address of a VAT return (taxpayer, representative, writer, OGA).
	/// </summary>
	public class EdiTvaAdresse
	{
		private string _voie;
		private string _pays;
		private string _ville;
		private string _numero;
		private string _codePostal;

		/// <summary>
		/// Copies the address of the file; with none, every field starts null.
		/// </summary>
		public EdiTvaAdresse(IEdiTVAAdresse adresse)
		{
			if (adresse != null)
			{
				_voie = adresse.Voie;
				_pays = adresse.Pays;
				_ville = adresse.Ville;
				_numero = adresse.Numero;
				_codePostal = adresse.CodePostal;
			}
		}

		/// <summary>
		/// Writes the fields that are not null back to the file's address.
		/// </summary>
		public void CreateToTva(IEdiTVAAdresse adresse)
		{
			if (_voie != null)
			{
				adresse.Voie = _voie;
			}
			if (_pays != null)
			{
				adresse.Pays = _pays;
			}
			if (_ville != null)
			{
				adresse.Ville = _ville;
			}
			if (_numero != null)
			{
				adresse.Numero = _numero;
			}
			if (_codePostal != null)
			{
				adresse.CodePostal = _codePostal;
			}
		}

		public string Voie
		{
			get { return _voie; }
			set { _voie = value; }
		}

		public string Pays
		{
			get { return _pays; }
			set { _pays = value; }
		}

		public string Ville
		{
			get { return _ville; }
			set { _ville = value; }
		}

		public string Numero
		{
			get { return _numero; }
			set { _numero = value; }
		}

		public string CodePostal
		{
			get { return _codePostal; }
			set { _codePostal = value; }
		}
	}
}
