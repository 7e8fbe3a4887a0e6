/*
 * Runs the EBICS adaptor against a separate agent process and reads back what the agent did. Each
 * test gets an adaptor from the adaptor manager, registers a bank through the wizard, sends file
 * or payroll orders, and reads back sessions, banks and history. The fixture sets the executable
 * path before any adaptor is created and closes the agent once the class's tests are done. The
 * tests therefore share one running agent and the banks registered in it. Refused orders come back
 * as UbiException, and a call made after closing finds none of the banks registered before. A
 * command-line entry point is checked to leave the same kind of history entry as a file order.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Bratania.Products.Welvirix;
using Bratania.Services.BankEbics.Adaptor;
using Bratania.Services.BankEbics.Protocol;
using Bratania.Shell.Adaptor;
using Bratania.Shell.Kernel;
using Valdera.Kernel.Core;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Points the adaptors at the agent stand-in, and closes the agent they started once the tests are done.</summary>
    public class EbicsAgentFixture : IDisposable
    {
        public EbicsAgentFixture()
        {
            // Set in the constructor so the value is in place before any test asks the manager for
            // an adaptor; the path is relative, so it depends on the directory the tests run from.
            Environment.SetEnvironmentVariable(BrataniaAdaptorManager.ApplicationPathSetting, "../../../../stubs/EbicsAgentServer/bin/Debug/net48/EbicsAgentServer.exe");
        }

        public void Dispose()
        {
            // A fresh adaptor is used only to close the agent, since the fixture keeps no adaptor
            // of its own.
            EbicsTests.NewAdaptor().CloseApplication();
        }
    }

    public class EbicsTests : IClassFixture<EbicsAgentFixture>
    {
        internal static EbicsAdaptor NewAdaptor()
        {
            // Casts the manager's result for the interface's GUID to the concrete EbicsAdaptor; a
            // result of another type throws InvalidCastException.
            return (EbicsAdaptor)new BrataniaAdaptorManager().GetAdaptor(typeof(IEbicsAdaptor).GUID);
        }

        private static string NewFile()
        {
            // GetTempFileName creates an empty file with a unique name; the text written next
            // gives orders a file that exists and is not empty.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "virements");
            return path;
        }

        [Fact]
        public void BankWizard_GivesASessionAndTheBankListedByBic()
        {
            EbicsAdaptor adaptor = NewAdaptor();
            BankEbicsInfo info = adaptor.CreateBankEbicsInfo();
            info.NomBanque = "Banque du Nord";
            info.CodeBanque = "30004";
            info.CodeBic = "BNORFRPP";

            // The returned Guid is the session's instance id, matched below through its string
            // form.
            Guid session = adaptor.WizardBank(info);

            // Name, code and BIC round-trip: the session and the bank list are found by name, and
            // the lookup by BIC gives back the bank code.
            Assert.Contains(adaptor.GetSessionsInfo().TabSession, s => s.InstanceId == session.ToString() && s.NomSession == "Banque du Nord");
            Assert.Contains(adaptor.GetBanques().ListBankInfo, b => b.Nom == "Banque du Nord");
            Assert.Equal("30004", adaptor.GetBanque("BNORFRPP").CodeBank);
        }

        [Fact]
        public void FileAndPayrollOrders_GiveTheirHistoryIds()
        {
            EbicsAdaptor adaptor = NewAdaptor();
            BankEbicsInfo info = adaptor.CreateBankEbicsInfo();
            info.NomBanque = "Banque Paie";
            info.CodeBic = "BPAIFRPP";
            // Registering the bank lets the payroll order's CodeBic resolve to "Banque Paie" in
            // its history entry.
            adaptor.WizardBank(info);
            string file = NewFile();

            BankEbicsOrder order = adaptor.CreateBankEbicsOrder();
            order.OrderType = BkEBankEbicsOrderType.Fichier;
            order.Parameter = file;
            Guid fileTransfer = adaptor.ExecuteTransfert(order);
            BankEbicsOrderPaie paie = adaptor.CreateBankEbicsOrderPaie();
            paie.CodeBic = "BPAIFRPP";
            paie.FileName = file;
            paie.ServiceType = "Salaires";
            Guid payrollTransfer = adaptor.ExecuteTransfertPaie(paie);

            // Each transfer id selects exactly one history entry; Single fails if there are none
            // or several.
            Assert.Equal(file, adaptor.GetHistoriquesInfo(fileTransfer.ToString()).ListHistorique.Single().FileName);
            HistoriqueInfo payroll = adaptor.GetHistoriquesInfo(payrollTransfer.ToString()).ListHistorique.Single();
            Assert.Equal("Banque Paie", payroll.NomBanque);
            Assert.Equal("Salaires", payroll.NomService);
        }

        [Fact]
        public void RefusedOrders_ComeBackAsUbiException()
        {
            EbicsAdaptor adaptor = NewAdaptor();
            BankEbicsOrder order = adaptor.CreateBankEbicsOrder();
            order.OrderType = BkEBankEbicsOrderType.Fichier;
            // A unique name in the temp folder that is never created, so the file order is refused
            // and its inner exception carries the "No file" message.
            order.Parameter = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            BankEbicsOrderPaie paie = adaptor.CreateBankEbicsOrderPaie();
            // This test registers no bank with this BIC, so the payroll order fails even though
            // its file exists.
            paie.CodeBic = "UNKNFRPP";
            paie.FileName = NewFile();

            UbiException refused = Assert.Throws<UbiException>(() => adaptor.ExecuteTransfert(order));
            Assert.Contains("No file", refused.InnerException.Message);
            Assert.Throws<UbiException>(() => adaptor.ExecuteTransfertPaie(paie));
        }

        [Fact]
        public void CloseApplication_ClosesTheAgentAndTheNextCallStartsItAgain()
        {
            // Another client channel of the process holds the name "tcp": the adaptor's own is then never registered.
            IChannel tcp = ChannelServices.GetChannel("tcp");
            if (tcp != null)
            {
                ChannelServices.UnregisterChannel(tcp);
            }
            ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            EbicsAdaptor adaptor = NewAdaptor();
            BankEbicsInfo info = adaptor.CreateBankEbicsInfo();
            info.NomBanque = "Banque Close";
            info.CodeBic = "BCLOFRPP";
            adaptor.WizardBank(info);

            adaptor.CloseApplication();

            // Once the agent is closed, nothing listens on the remoting host and port, so Connect
            // throws SocketException.
            Assert.Throws<SocketException>(() => new TcpClient().Connect(BrataniaRemoting.Host, BrataniaRemoting.Port));
            // This call reaches a newly started agent, which knows none of the banks registered
            // before, so the lookup gives null.
            Assert.Null(adaptor.GetBanque("BCLOFRPP"));
            Assert.NotNull(NewAdaptor().GetSessionsInfo());
        }

        [Fact]
        public void CommandLineFileOrder_SendsTheTransfer()
        {
            string file = NewFile();

            // The /F_ argument wraps the file path in quotes and sends it as a file order.
            new BrataniaWelvirixServiceCapabilities().ByCommandLine("/F_\"" + file + "\"");

            // Null asks for all history entries; the last one is taken to be the transfer just
            // sent, and LibelleConnexion holds the order type's name.
            HistoriqueInfo transfer = NewAdaptor().GetHistoriquesInfo(null).ListHistorique.Last();
            Assert.Equal(file, transfer.FileName);
            Assert.Equal(BkEBankEbicsOrderType.Fichier.ToString(), transfer.LibelleConnexion);
        }
    }
}
