/*
 * Holds one payment line of a VAT declaration: its mode, a French bank identity split into bank,
 * branch, account and key, plus IBAN, BIC, a transfer count and an amount. The constructor sets
 * every string to empty rather than null and the mode to Aucun, so a fresh slot reads as blank.
 * IsValidRibCode reads only the four split RIB fields and ignores IBAN and BIC.
 */
namespace Bratania.Services.Declarations.Desktop
{
    public class EdiTvaPaiement
    {
        #region Member Variables
        EdiTvaModePaiement mModePaiement;
        string mRibBanque;
        string mRibGuichet;
        string mRibCompte;
        string mRibCle;
        string mRibIban;
        string mRibCodeBic;
        /// <summary>
        /// Set by the pivot reader only for Virement slots; other modes leave it at 0.
        /// </summary>
        int mNbVirements;
        double mMontant;
        #endregion
        #region Constructor
        public EdiTvaPaiement()
        {
            mModePaiement = EdiTvaModePaiement.Aucun;
            mRibBanque = "";
            mRibGuichet = "";
            mRibCompte = "";
            mRibCle = "";
            mNbVirements = 0;
            mMontant = 0.0;
            mRibIban = "";
            mRibCodeBic = "";
        }
        #endregion
        #region Properties
        public EdiTvaModePaiement ModePaiement
        {
            get
            {
                return mModePaiement;
            }
            set
            {
                mModePaiement = value;
            }
        }
        public string RibBanque
        {
            get
            {
                return mRibBanque;
            }
            set
            {
                mRibBanque = value;
            }
        }
        public string RibGuichet
        {
            get
            {
                return mRibGuichet;
            }
            set
            {
                mRibGuichet = value;
            }
        }
        public string RibCompte
        {
            get
            {
                return mRibCompte;
            }
            set
            {
                mRibCompte = value;
            }
        }
        public string RibCle
        {
            get
            {
                return mRibCle;
            }
            set
            {
                mRibCle = value;
            }
        }
        public int NbVirements
        {
            get
            {
                return mNbVirements;
            }
            set
            {
                mNbVirements = value;
            }
        }
        public double Montant
        {
            get
            {
                return mMontant;
            }
            set
            {
                mMontant = value;
            }
        }
        public string RibIban
        {
            get
            {
                return mRibIban;
            }
            set
            {
                mRibIban = value;
            }
        }
        public string RibCodeBic
        {
            get
            {
                return mRibCodeBic;
            }
            set
            {
                mRibCodeBic = value;
            }
        }
        #endregion
        #region Private API
        /// <summary>
        /// Returns true only when all four parts are non-empty, fit their fixed width after
        /// left-padding with zeros, and together pass VerifyFrenchRIB. Padding lets short entries
        /// through, so a bank code of "123" becomes "00123". Anything longer than its width fails
        /// the length test.
        /// </summary>
        internal bool IsValidRibCode()
        {
            string _banque = mRibBanque;
            string _guichet = mRibGuichet;
            string _compte = mRibCompte;
            string _cle = mRibCle;

            // A null or empty part is rejected before padding, because padding an empty string
            // would turn it into all zeros.
            if (string.IsNullOrEmpty(_banque))
                return false;

            _banque = _banque.PadLeft(5, '0');
            if (_banque.Length != 5 || !Valdera.Kernel.Core.UbiString.IsDigitsOnly(_banque))
                return false;

            if (string.IsNullOrEmpty(_guichet))
                return false;

            _guichet = _guichet.PadLeft(5, '0');
            if (_guichet.Length != 5 || !Valdera.Kernel.Core.UbiString.IsDigitsOnly(_guichet))
                return false;

            if (string.IsNullOrEmpty(_compte))
                return false;

            // The account is padded to 11 and its length checked, but unlike the other three parts
            // it is not limited to digits, so letters reach VerifyFrenchRIB.
            _compte = _compte.PadLeft(11, '0');
            if (_compte.Length != 11)
                return false;

            if (string.IsNullOrEmpty(_cle))
                return false;

            _cle = _cle.PadLeft(2, '0');
            if (_cle.Length != 2 || !Valdera.Kernel.Core.UbiString.IsDigitsOnly(_cle))
                return false;

            // The check runs on the padded local copies, and the stored fields stay as they were
            // entered.
            if (!Valdera.Kernel.Core.UbiString.VerifyFrenchRIB(_banque, _guichet, _compte, _cle))
                return false;

            return true;
        }
        #endregion
    }
}
