// Stand-in for the Bratania application's EBICS agent and the banks behind it (see Program.cs).
// The bank wizard registers a bank (by BIC) and a session named after it; an order is refused unless
// the agent was initialized and the order names what it needs (a readable file, a known session or
// bank); an accepted order is recorded as a transfer in the history.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Bratania.Services.BankEbics.Adaptor;
using Bratania.Services.BankEbics.Protocol;
using Bratania.Shell.Adaptor;

namespace EbicsAgentServer
{
    public class EbicsAgent : MarshalByRefObject, IEbicsAdaptorAgent
    {
        private readonly TcpServerChannel _channel;
        private readonly object _sync = new object();
        private readonly Dictionary<string, BankInfo> _banksByBic = new Dictionary<string, BankInfo>();
        private readonly List<SessionInfo> _sessions = new List<SessionInfo>();
        private readonly List<HistoriqueInfo> _history = new List<HistoriqueInfo>();
        private BrataniaApplicationInfo _applicationInfo;

        public readonly ManualResetEvent Closed = new ManualResetEvent(false);

        public EbicsAgent(TcpServerChannel channel)
        {
            _channel = channel;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Initialize(BrataniaApplicationInfo applicationInfo, BrataniaPortalInfo portalInfo)
        {
            lock (_sync)
            {
                CheckOpen();
                _applicationInfo = applicationInfo;
            }
        }

        public void TestAlive(string name)
        {
            CheckOpen();
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The agent serves a named user only.", "name");
            }
        }

        public Guid WizardBankEbics(BankEbicsInfo info)
        {
            lock (_sync)
            {
                CheckInitialized();
                if (info == null || String.IsNullOrEmpty(info.CodeBic))
                {
                    throw new InvalidOperationException("A bank is set up from its BIC.");
                }
                BankInfo bank;
                if (!_banksByBic.TryGetValue(info.CodeBic, out bank))
                {
                    bank = new BankInfo { InstanceId = Guid.NewGuid().ToString() };
                    _banksByBic[info.CodeBic] = bank;
                }
                bank.Nom = info.NomBanque;
                bank.CodeBank = info.CodeBanque;
                Guid session = Guid.NewGuid();
                _sessions.Add(new SessionInfo { InstanceId = session.ToString(), NomSession = info.NomBanque, NombreEssais = "0", ListeService = new ServiceInfo[0] });
                return session;
            }
        }

        public Guid ExecuteTransfert(BankEbicsOrder order)
        {
            lock (_sync)
            {
                CheckInitialized();
                HistoriqueInfo transfer = new HistoriqueInfo { Test = order.IsTest, LibelleConnexion = order.OrderType.ToString() };
                switch (order.OrderType)
                {
                    case BkEBankEbicsOrderType.Fichier:
                        transfer.FileName = CheckFile(order.Parameter);
                        break;
                    case BkEBankEbicsOrderType.Session:
                        SessionInfo session = _sessions.FirstOrDefault(s => s.InstanceId == order.Parameter || s.NomSession == order.Parameter);
                        if (session == null)
                        {
                            throw new InvalidOperationException("No session " + order.Parameter + ".");
                        }
                        transfer.NomSession = session.NomSession;
                        break;
                    case BkEBankEbicsOrderType.ServiceName:
                    case BkEBankEbicsOrderType.ServiceType:
                        if (String.IsNullOrEmpty(order.Parameter))
                        {
                            throw new InvalidOperationException("An order names its service.");
                        }
                        transfer.NomService = order.Parameter;
                        break;
                    default:
                        throw new InvalidOperationException("Unknown order type " + order.OrderType + ".");
                }
                return Record(transfer);
            }
        }

        public Guid ExecuteTransfertDontClose(BankEbicsOrder order)
        {
            return ExecuteTransfert(order);
        }

        public Guid ExecuteTransfertPaie(BankEbicsOrderPaie order)
        {
            lock (_sync)
            {
                CheckInitialized();
                BankInfo bank;
                if (order.CodeBic == null || !_banksByBic.TryGetValue(order.CodeBic, out bank))
                {
                    throw new InvalidOperationException("No bank of BIC " + order.CodeBic + ".");
                }
                return Record(new HistoriqueInfo
                {
                    Test = order.IsTest,
                    FileName = CheckFile(order.FileName),
                    NomBanque = bank.Nom,
                    NomService = order.ServiceType,
                    LibelleConnexion = order.Comment
                });
            }
        }

        public SessionsInfo GetSessionsInfo()
        {
            lock (_sync)
            {
                CheckInitialized();
                return new SessionsInfo { TabSession = _sessions.ToArray() };
            }
        }

        /// <summary>
        /// The transfer of this id, or the whole history when no id is given.
        /// </summary>
        public HistoriquesInfo GetHistoriquesInfo(string guid)
        {
            lock (_sync)
            {
                CheckInitialized();
                return new HistoriquesInfo { ListHistorique = _history.Where(h => String.IsNullOrEmpty(guid) || h.InstanceId == guid).ToArray() };
            }
        }

        public BanksInfo GetBanques()
        {
            lock (_sync)
            {
                CheckInitialized();
                return new BanksInfo { ListBankInfo = _banksByBic.Values.ToArray() };
            }
        }

        public BankInfo GetBanque(string codeBic)
        {
            lock (_sync)
            {
                CheckInitialized();
                BankInfo bank;
                return codeBic != null && _banksByBic.TryGetValue(codeBic, out bank) ? bank : null;
            }
        }

        /// <summary>
        /// Stops listening at once, so the next call finds the application closed, and lets the
        /// program end.
        /// </summary>
        public void CloseApplication()
        {
            try
            {
                // Mono's channel stops its listener, then aborts the threads serving calls, this one
                // too: it stays to send its answer.
                _channel.StopListening(null);
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            Closed.Set();
        }

        /// <summary>
        /// A client still connected to a closed application ends it at once: its connection then
        /// fails, and no later call of that client comes back here.
        /// </summary>
        private void CheckOpen()
        {
            if (Closed.WaitOne(0))
            {
                Process.GetCurrentProcess().Kill();
            }
        }

        private void CheckInitialized()
        {
            if (_applicationInfo == null)
            {
                throw new InvalidOperationException("The agent is not initialized.");
            }
        }

        private static string CheckFile(string fileName)
        {
            if (String.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                throw new InvalidOperationException("No file " + fileName + " to send.");
            }
            return fileName;
        }

        private Guid Record(HistoriqueInfo transfer)
        {
            Guid id = Guid.NewGuid();
            transfer.InstanceId = id.ToString();
            transfer.OrderId = (_history.Count + 1).ToString(CultureInfo.InvariantCulture);
            transfer.EtatTransfert = "Transmis";
            transfer.DateModification = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            _history.Add(transfer);
            return id;
        }
    }
}
