/*
 * Represents one box of a declaration form by its id, a numeric value and a label; a label equal
 * to "X" also means the box is ticked. Setting Coche rewrites the label to "X" or empty, but
 * setting Intitule does not update Coche. The two stay in agreement only when changes go through
 * Coche.
 */
using SageEdiTvaLib;

namespace Bratania.Services.Declarations.Desktop
{
	/// <summary>
	/// EdiTvaTaxe.
	/// </summary>
	public class EdiTvaTaxe
	{
		#region Member variables
		private const string COCHE = "X";

		private EdiTvaForm _form;
		private string _id;
		private string _intitule;
		private double _doubleValeur;
		private bool _boolValeur;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates an empty box with value 0, a null label, and the box unticked.
		/// </summary>
		internal EdiTvaTaxe(EdiTvaForm form, string id)
		{	
			this._form = form;
			this._id = id;
		}	

		internal EdiTvaTaxe(EdiTvaForm form, IEdiTVATaxe ediTaxe)
		{
			this._form = form;
			this._id = ediTaxe.ID;
			this._doubleValeur = ediTaxe.Valeur;
			this._intitule = ediTaxe.Intitule;
			this._boolValeur = (ediTaxe.Intitule == COCHE);
		}
		#endregion
		#region Properties
		public string Id
		{
			get { return _id; }
		}
		public double Valeur
		{
			get {return _doubleValeur;}
			set 
			{
				_doubleValeur = value;
			}
		}
		public string Intitule
		{
            get {return _intitule;}
            set {this._intitule = value; }
        }
        public bool Coche
        {
            get { return _boolValeur; }
            set
            {
                _boolValeur = value;
                if (_boolValeur)
                    _intitule = COCHE;
                else
                    _intitule = string.Empty;
            }
		}
		#endregion
	}
}
