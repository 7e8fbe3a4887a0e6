/*
 * Keeps a fixed table of six payment slots for a VAT declaration. The slots are filled from the
 * pivot object at construction and written back by CreateEdiPayments. On reading, each pivot
 * payment becomes one slot, except a Prel payment, which takes one slot per prelevement it
 * contains. Writing back erases every pivot payment and rebuilds them as a single Prel payment, so
 * it belongs after the slots hold their final amounts. Paiement addresses slots from 1, while the
 * other members walk the array from 0.
 */
using Bratania.Services.Declarations.Model;
using SageEdiTvaLib;

namespace Bratania.Services.Declarations.Desktop
{
	public class EdiTvaPaiements
	{
		#region Member variables
		private const int NBMAX_VIREMENT = 9; 
		private const int NBMAX_PAIEMENT = 6; 

		private const int TRANSFERT_NONE = 0;

		private EdiTvaPaiement[] _paiments;
		#endregion

		#region Constructor
		public EdiTvaPaiements(IEdiTVAPivot12 pivot) 
		{
			// Every slot gets a fresh object before Init runs, so Init and later lookups never
			// meet a null slot.
			_paiments = new EdiTvaPaiement[NBMAX_PAIEMENT];

			for(int indice = 0; indice < NBMAX_PAIEMENT; indice++)
			{
				_paiments[indice] = new EdiTvaPaiement();
			}

			this.Init(pivot);
		}
		#endregion

		#region Public API

		/// <summary>
		/// Takes a 1-based index: 1 returns slot 0 and 6 returns slot 5. An index outside 1..6
		/// calls FailOSErr with BadPaymentId before the array is read.
		/// </summary>
		public EdiTvaPaiement Paiement(int indice)
		{
			if(indice < 1 || indice > NBMAX_PAIEMENT)
			{
				EdiTvaErrManager.FailOSErr(EdiTvaResourceErr.BadPaymentId);
			}
			return this._paiments[indice-1];
		}

		#endregion
		
		#region Private API
		/// <summary>
		/// Replaces each slot with a new object rather than resetting its fields, so objects handed
		/// out earlier by Paiement keep their old values.
		/// </summary>
		internal void Clear()
		{
			for(int indice = 0; indice < NBMAX_PAIEMENT; indice++)
			{
				_paiments[indice] = new EdiTvaPaiement();
			}
		}

		internal bool Contains(EdiTvaModePaiement mode)
		{
			for(int indice = 0; indice < NBMAX_PAIEMENT; indice++)
			{
				if(_paiments[indice].ModePaiement == mode) return true;
			}
			return false;
		}

		/// <summary>
		/// Always returns the table size of 6, however many slots hold data.
		/// </summary>
		internal int Count()
		{
			return NBMAX_PAIEMENT;
		}

		/// <summary>
		/// Sums Montant over all six slots, and empty slots add 0.
		/// </summary>
		public double Total
		{
			get
			{
				double total = 0;
				for(int i = 0;i < NBMAX_PAIEMENT;i++)
				{
					total += _paiments[i].Montant;
				}
				return total;
			}
		}

		/// <summary>
		/// Returns the 1-based position of the first Virement slot, or 0 when there is none. A
		/// Virement at array index 2 gives 3.
		/// </summary>
		public int IndiceVirement
		{
			get
			{
				for(int i = 0; i < NBMAX_PAIEMENT; i++)
				{
					if(_paiments[i].ModePaiement == EdiTvaModePaiement.Virement)
					{
						return (i+1);
					}
				}
				return 0;   // Pas trouvé
			}
		}

		public bool HasVirement 
		{
			get { return this.IndiceVirement > 0; }
		}

		internal int NbMaxVirements
		{
			get { return EdiTvaPaiements.NBMAX_VIREMENT; }
		}

		#endregion

		#region Private API
		/// <summary>
		/// Fills slots in order with a running counter that advances only when a slot is used, so a
		/// pivot payment whose mode matches no case here takes no slot.
		/// </summary>
		private void Init(IEdiTVAPivot12 pivot)
		{
			IEdiTVAPaiement4 p;
			IEdiTVAPrelevement3 r;

			int _paiementsCount = 0;

			// The pivot collection is 1-based, hence the loop from 1 to Count inclusive.
			for(int i = 1;i <= pivot.Identif.Paiements.Count;i++)
			{
				p = pivot.Identif.Paiements[i];
				switch(p.Mode) 
				{
					case EdiTVAPaiementMode.edtvapmDD :
                        EdiTvaPaiement _paiement = _paiments[_paiementsCount];
                        _paiement.ModePaiement = EdiTvaModePaiement.Virement;
                        _paiement.NbVirements = p.NbVirement;
						_paiementsCount++;
						break;
					case EdiTVAPaiementMode.edtvapmChq :
						_paiments[_paiementsCount].ModePaiement = EdiTvaModePaiement.Cheque;
						_paiementsCount++;
						break;
					case EdiTVAPaiementMode.edtvapmEsp :
						_paiments[_paiementsCount].ModePaiement = EdiTvaModePaiement.Espece;
						_paiementsCount++;
						break;
					case EdiTVAPaiementMode.edtvapmPrel :
					
						// Each prelevement gets its own slot with its RIB parts, IBAN, BIC and
						// amount, so two prelevements fill two consecutive slots.
						for(int j = 1;j <= p.Prelevements.Count;j++)
						{
							EdiTvaPaiement pv = _paiments[_paiementsCount];
							r = p.Prelevements[j];
							pv.ModePaiement = EdiTvaModePaiement.Prelevement;
							pv.RibBanque = r.Rib.Banque;
							pv.RibGuichet = r.Rib.Guichet;
							pv.RibCompte = r.Rib.Compte;
							pv.RibCle = r.Rib.Cle;
							pv.RibIban = r.Rib.IBAN;
							pv.RibCodeBic = r.Rib.BIC;
							pv.Montant = r.Montant;
							_paiementsCount++;
						}
						break;
				}
			}
		}

		internal void CreateEdiPayments(IEdiTVAPivot12 pivot)
		{
			IEdiTVAPaiement4 ediPayment = null;

			// Deletes from the last index downward, so each index still exists when its turn
			// comes.
			for(int i = pivot.Identif.Paiements.Count; i > 0;i--)
			{
				pivot.Identif.Paiements.Delete(i);
			}

            // A slot qualifies when it has a positive amount or a non-empty IBAN or BIC, and its
            // mode is not checked. All qualifying slots become prelevements under one shared
            // payment, created when first needed. If slots 2 and 5 qualify, the result is one
            // payment with two prelevements; if none qualify, the pivot is left with no payments.
            for (int i = 0;i < NBMAX_PAIEMENT;i++)
			{
				if(_paiments[i].Montant > 0 ||
					!string.IsNullOrEmpty(_paiments[i].RibIban) ||
					!string.IsNullOrEmpty(_paiments[i].RibCodeBic))
				{
					if(ediPayment == null)
					{
						ediPayment = pivot.Identif.Paiements.AddNew();
						ediPayment.Mode = EdiTVAPaiementMode.edtvapmPrel;
					}

					// Only amount, IBAN and BIC are written here, not the split RIB parts.
					IEdiTVAPrelevement3 ediPrelevement = ediPayment.Prelevements.AddNew();
					ediPrelevement.Montant = _paiments[i].Montant;
					ediPrelevement.Rib.IBAN = _paiments[i].RibIban;
					ediPrelevement.Rib.BIC = _paiments[i].RibCodeBic;
				}
			}
		}

		#endregion
	}
}
