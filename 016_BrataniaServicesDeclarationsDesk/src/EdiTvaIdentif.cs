/*
 * Mirrors a TVA identification record from the component into managed fields and writes it back.
 * The constructor builds the sub-objects (refund, representative, payer, declaration period) from
 * the component. It turns the integer flags, where 1 means true, into bools and the dates into
 * dd/MM/yyyy strings. Callers then edit values through the properties. CreateToTva pushes each
 * sub-object back through its own CreateToTva, writes the flags as 1 or 0, and parses the date
 * strings back to DateTime. The period setters record bad input in Errors instead of throwing.
 */
using System;
using System.Globalization;
using Valdera.Kernel.Core;

namespace Bratania.Services.Declarations.Desktop
{

	/// <summary>
	/// Summary description for EdiTvaIdentif.
	/// </summary>
	public class EdiTvaIdentif
	{
		#region Attributs de classe

		private EdiTvaRemboursement _remboursement;
		private EdiTvaRepresentant _representant;
		private EdiTvaDeclarationPeriode _declarationPeriode;
		private string _datePremiereDemande;
		private bool _paiementImputation;
		private string _dateCession;
		private bool _autre;
		private bool _cession;
		private bool _horsCE;
		private bool _premiereDemande;
		private bool _societeFrancaise;
		private string _version;
		private EdiTvaRedevable _redevable;
		/// <summary>
		/// Filled only by the PeriodeDebut and PeriodeFin setters; CreateToTva never reads it.
		/// </summary>
		private UbiErrorContainer _errors;

		private string _dateAcompte;

		internal EdiTvaIdentif(SageEdiTvaLib.IEdiTVAIdentif8 ediIdentif)
		{
			DateTime dateRef;

			_remboursement = new EdiTvaRemboursement(ediIdentif.Remboursement);
			_errors = new UbiErrorContainer();			
			_representant = new EdiTvaRepresentant(ediIdentif.Representant);
			_paiementImputation = ediIdentif.Paiements.PaiementImputation == 1;
			_autre = ediIdentif.Autre == 1;
			_declarationPeriode = new EdiTvaDeclarationPeriode(ediIdentif.Declaration);
			_horsCE = ediIdentif.HorsCE == 1;
			_premiereDemande = ediIdentif.PremiereDemande == 1;
			_societeFrancaise = ediIdentif.SocieteFrancaise == 1;
			_version = ediIdentif.Version;
			_redevable = new EdiTvaRedevable(ediIdentif.Redevable);

			// Dates are kept as dd/MM/yyyy strings and parsed back in that format when
			// written to the component.
			_dateAcompte = ediIdentif.DateAcompte.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

			//la propriété est issue d'un champ date, donc renvoie toujours une date
			dateRef = new DateTime(2000, 1, 1);
			// A cession date before 1 Jan 2000 counts as unset: _cession then comes from the
			// Cession flag and _dateCession stays null. A real date such as 15/03/2010 is stored
			// as "15/03/2010" and forces _cession to true whatever the flag says.
			if (ediIdentif.DateCession < dateRef)
			{
				_cession = ediIdentif.Cession == 1;
			}
			else
			{
				_dateCession = ediIdentif.DateCession.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
				_cession = true;
			}

			//attention premiereDemande,societeFrancaise,horsCE,PaiementImputation sont sur 8 bits pas on booleen(Janus)
			if (_premiereDemande)
			{
				DateTime date = ediIdentif.DatePremiereDemande;
				if (date < dateRef)
				{
					// An unset date becomes an empty string here, but the field stays null when
					// PremiereDemande is off.
					_datePremiereDemande = "";
				}
				else
				{
					_datePremiereDemande = date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
				}
			}
		}

		public void CreateToTva(SageEdiTvaLib.IEdiTVAIdentif8 ediIdentif)
		{
			_remboursement.CreateToTva(ediIdentif.Remboursement);
			_representant.CreateToTva(ediIdentif.Representant);
			_redevable.CreateToTva(ediIdentif.Redevable);

			ediIdentif.Paiements.PaiementImputation = _paiementImputation ? 1 : 0;
			ediIdentif.Autre = _autre ? 1 : 0;
			ediIdentif.HorsCE = _horsCE ? 1 : 0;
			ediIdentif.Cession = _cession ? 1 : 0;
			ediIdentif.PremiereDemande = _premiereDemande ? 1 : 0;
			ediIdentif.SocieteFrancaise = _societeFrancaise ? 1 : 0;

			DateTime date;

			// The date is written only when the cession flag is on. If Cession was set from the
			// flag alone, _dateCession is null, fails to parse, and the date is written as
			// DateTime.MinValue.
			if (_cession)
			{
				if (TryParseDate(_dateCession, out date))
				{
					ediIdentif.DateCession = date;
				}
				else
				{
					ediIdentif.DateCession = DateTime.MinValue;
				}
			}

			if (_premiereDemande)
			{
				if (TryParseDate(_datePremiereDemande, out date))
				{
					ediIdentif.DatePremiereDemande = date;
				}
				else
				{
					ediIdentif.DatePremiereDemande = DateTime.MinValue;
				}
			}

			_declarationPeriode.CreateToTva(ediIdentif.Declaration);


			// Unlike the other two dates, this one is written every time, and an empty or bad
			// string becomes DateTime.MinValue.
			if (TryParseDate(_dateAcompte, out date))
			{
				ediIdentif.DateAcompte = date;
			}
			else
			{
				ediIdentif.DateAcompte = DateTime.MinValue;
			}
		}

		/// <summary>
		/// The exact invariant dd/MM/yyyy form that the constructor produces is tried first.
		/// Current-culture parsing is the fallback, so a user-entered value like "2010-03-15" is
		/// still accepted.
		/// </summary>
		private static bool TryParseDate(string value, out DateTime date)
		{
			return DateTime.TryParseExact(value, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
				|| DateTime.TryParse(value, out date);
		}


		#endregion

		#region Proprietes (publiques) de classe

		public bool Cession
		{
			set { _cession = value; }
			get { return _cession; }
		}

		public UbiErrorContainer Errors
		{
			get { return _errors; }
		}

		public EdiTvaRedevable Redevable
		{
			get { return _redevable; }
		}

		public EdiTvaDeclarationPeriode Periode
		{
			get { return _declarationPeriode; }
		}

		public EdiTvaRemboursement Remboursement
		{
			get { return _remboursement; }
		}

		public bool PaiementImputation
		{
			get { return _paiementImputation; }
			set { _paiementImputation = value; }
		}

		public EdiTvaRepresentant Representant
		{
			get { return _representant; }
		}

		public string DatePremiereDemande
		{
			get { return _datePremiereDemande; }
			set { _datePremiereDemande = value; }
		}

		public string DateCession
		{
			get { return _dateCession; }
			set { _dateCession = value; }
		}

		public bool HorsCE
		{
			get
			{
				// Reads false for a French company whatever _horsCE holds; the setter still stores
				// the value given.
				if (SocieteFrancaise)
				{
					Console.WriteLine("Societe francaise");
					return false;
				}
				return _horsCE;
			}
			set { _horsCE = value; }

		}

		/// <summary>
		/// Shares _horsCE with HorsCE as its inverse. For a French company both getters return
		/// false, so the two are not complements in that case.
		/// </summary>
		public bool DansCE
		{
			get
			{
				if (SocieteFrancaise)
				{
					return false;
				}
				Console.WriteLine("mEdiIdentif.DansCE:" + (!_horsCE).ToString());
				return !_horsCE;
			}
			set { _horsCE = !value; }
		}

		public bool SocieteFrancaise
		{
			get { return _societeFrancaise; }
			set { _societeFrancaise = value; }

		}

		public bool PremiereDemande
		{
			get { return _premiereDemande; }
			set { _premiereDemande = value; }

		}

		public bool Autre
		{
			get { return _autre; }
			set { _autre = value; }
		}

		public string PeriodeDebut
		{
			// Formatted with the current culture's short date pattern, not the dd/MM/yyyy used for
			// the other dates.
			get { return _declarationPeriode.Debut.ToShortDateString(); }
			set
			{
				DateTime d;
				// Current-culture parse. On failure Debut keeps its old value and a message is
				// added to Errors, so callers must check Errors rather than expect an exception.
				if (DateTime.TryParse(value, out d))
				{
					_declarationPeriode.Debut = d;
				}
				else
				{
					_errors.AddError(null, string.Empty, "Date de début de période (" + value + "): Format de date incorrect (JJ/MM/AAAA).");
				}
			}
		}

		public string PeriodeFin
		{
			get { return _declarationPeriode.Fin.ToShortDateString(); }
			set
			{
				DateTime d;
				if (DateTime.TryParse(value, out d))
				{
					// Same rule as PeriodeDebut: a bad value leaves Fin unchanged and only adds an
					// error.
					_declarationPeriode.Fin = d;
				}
				else
				{
					_errors.AddError(null, string.Empty, "Date de fin de période (" + value + "): Format de date incorrect (JJ/MM/AAAA).");
				}
			}
		}

		public string DateAcompte
		{
			get { return _dateAcompte; }
			// Not checked on set; a value that parses neither way is written as DateTime.MinValue
			// by CreateToTva.
			set { _dateAcompte = value; }
		}



		#endregion
	}
}
