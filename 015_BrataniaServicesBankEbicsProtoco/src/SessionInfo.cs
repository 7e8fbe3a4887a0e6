/*
 * Describes scheduled sessions. SessionInfo names a session and holds its start and end times, an
 * attempt count, and the ServiceInfo array run in it. SessionsInfo wraps an array of sessions. The
 * times and the count are strings, so callers must convert and validate them.
 */
using System;

namespace Bratania.Services.BankEbics.Protocol
{
    [Serializable()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("2B25174A-E6ED-47f7-999A-938DFF34C6CD")]
    public class SessionInfo
    {
        private string _nomSession;
        /// <summary>
        /// HeureDebut and HeureFin are free strings, and no check keeps the start before the end.
        /// </summary>
        private string _heureDebut;
        private string _heureFin;
        /// <summary>
        /// Stored as a string, so a caller needing a numeric attempt count must parse it, which can
        /// fail on bad text.
        /// </summary>
        private string _nombreEssais;
        private ServiceInfo[] _listeService;
        private string _instanceId;

        public string InstanceId
        {
            get { return _instanceId; }
            set { _instanceId = value; }
        }


        public string NomSession
        {
            get { return _nomSession; }
            set { _nomSession = value; }
        }

        public string HeureDebut
        {
            get { return _heureDebut; }
            set { _heureDebut = value; }
        }

        public string HeureFin
        {
            get { return _heureFin; }
            set { _heureFin = value; }
        }

        public string NombreEssais
        {
            get { return _nombreEssais; }
            set { _nombreEssais = value; }
        }

        public ServiceInfo[] ListeService
        {
            get { return _listeService; }
            set { _listeService = value; }
        }
    }


    [Serializable()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("FC596241-E8B5-45b5-B5F1-2EB92823DDB7")]    
    public class SessionsInfo
    {
        /// <summary>
        /// Null until assigned, the same as the default for an array field.
        /// </summary>
        private SessionInfo[] _tabSession = null;

        public SessionInfo[] TabSession
        {
            get { return _tabSession; }
            set { _tabSession = value;}
        }
    }
}
