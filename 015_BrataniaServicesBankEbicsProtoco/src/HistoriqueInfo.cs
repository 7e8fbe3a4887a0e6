/*
 * Records transfer history. HistoriqueInfo holds one entry with its transfer state, file name,
 * connection and error labels, bank, service and session names, test flag, modification date,
 * order id and instance id. HistoriquesInfo wraps an array of such entries. Every value is stored
 * as given, and the state and date stay strings, so any parsing, filtering or ordering is left to
 * callers.
 */
using System;

namespace Bratania.Services.BankEbics.Protocol
{
    [Serializable()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("41727B97-6F62-4534-99BA-928EC5FDB284")]
    public class HistoriqueInfo
    {
        private string _etatTransfert;
        private string _fileName;
        private string _libelleConnexion;
        /// <summary>
        /// LibelleErreur and LibelleConnexion are free text, and nothing here ties them to
        /// EtatTransfert.
        /// </summary>
        private string _libelleErreur;
        private string _nomBanque;
        private string _nomService;
        private string _nomSession;
        private bool _test;
        /// <summary>
        /// Kept as a string, so comparing or sorting entries by it compares text, not time values.
        /// </summary>
        private string _dateModification;
        private string _orderId;
        private string _instanceId;

        public string InstanceId
        {
            get { return _instanceId; }
            set { _instanceId = value; }
        }

        public string EtatTransfert
        {
            get { return _etatTransfert; }
            set { _etatTransfert = value;}
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value ;}
        }

        public string LibelleConnexion
        {
            get { return _libelleConnexion; }
            set { _libelleConnexion = value;}
        }

        public string LibelleErreur
        {
            get { return _libelleErreur; }
            set { _libelleErreur = value;}
        }

        public string NomBanque
        {
            get { return _nomBanque; }
            set { _nomBanque = value;}
        }
        public string NomService
        {
            get { return _nomService; }
            set { _nomService = value;}
        }
        public string NomSession
        {
            get { return _nomSession; }
            set { _nomSession= value;}
        }
        public bool  Test
        {
            get { return _test; }
            set { _test = value;}
        }
        public string DateModification
        {
            get { return _dateModification; }
            set { _dateModification = value;}
        }

        public string OrderId
        {
            get { return _orderId; }
            set { _orderId = value;}
        }

    }

    [Serializable()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("873F8027-73CD-458a-9A11-4A2C99FD18A3")]    
    public class HistoriquesInfo
    {
        /// <summary>
        /// Has no initializer, so ListHistorique is null until assigned; an empty history needs an
        /// explicitly set empty array to be told apart from an unset one.
        /// </summary>
        private HistoriqueInfo[] _listHistorique;
                
        public HistoriqueInfo[] ListHistorique
        {
            get { return _listHistorique; }
            set { _listHistorique = value;}
        }
    }
}
