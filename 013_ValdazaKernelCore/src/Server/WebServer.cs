/*
 * Listens for TCP clients on Port and hands each accepted socket, with the notify callbacks and
 * web root, to a Connection on its own thread-pool work item. Start binds over IPv4 first and, if
 * that bind throws, rebinds over IPv6, then queues a loop that accepts until Stop sets the
 * shutdown flag and closes the listener. Port is read once at Start, while the notify and web root
 * are read for each connection.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Valdaza.Kernel.Core.Server
{
    // thread for socket management
    public class WebServer
    {
        /// <summary>
        /// Loopback by default, so only local clients can connect; Start replaces it with the IPv6
        /// counterpart when the IPv4 bind fails.
        /// </summary>
        private IPAddress _addressType = IPAddress.Loopback;
        private Socket _serverSock;
        private IWebServerNotify _webServerNotify;
        /// <summary>
        /// Set by Stop and read by the accept loop and by each queued handler, which then skips
        /// processing.
        /// </summary>
        private bool _shutdownInProgress;
        
        public string WebRootPath { get; set; } = string.Empty;
        public int Port { get; set; }
        public bool Running { get; private set; }
        public IWebServerNotify WebServerNotify
        {
            set 
            {
                _webServerNotify = value;
            }
        }
        public void Run()
        {
            // Stop nulls the field, so this guard lets Run start again only after Stop.
            if (_serverSock == null)
                Start();
        }
        public void Stop()
        {
            // Set before closing because the blocked Accept throws when the socket closes, and the
            // loop tests this flag after its sleep.
            _shutdownInProgress = true;
            try
            {
                if (_serverSock != null)
                    _serverSock.Close();
            }
            catch
            {
                ;
            }
            finally
            {
                _serverSock = null;
            }
        }

        private static Socket CreateSocketBindAndListen(AddressFamily family, IPAddress address, int port)
        {
            Socket listenSocket = new Socket(family, SocketType.Stream, ProtocolType.Tcp);
            listenSocket.Bind(new IPEndPoint(address, port));
            // Int32.MaxValue asks for the largest pending-connection queue; the operating system
            // caps it.
            listenSocket.Listen(Int32.MaxValue);
            return listenSocket;
        }
        // create a thread listener on socket
        public void Start()
        {
            try
            {
                _serverSock = CreateSocketBindAndListen(AddressFamily.InterNetwork, _addressType, Port);
            }
            catch
            {
                // Any maps to IPv6Any and anything else to IPv6Loopback, so a failed bind on the
                // default Loopback retries on ::1; a second failure leaves Start.
                _addressType = _addressType == IPAddress.Any ? IPAddress.IPv6Any : IPAddress.IPv6Loopback;
                _serverSock = CreateSocketBindAndListen(AddressFamily.InterNetworkV6, _addressType, Port);
            }

            // launch a thread on the WebServer
            ThreadPool.QueueUserWorkItem(o =>
            {
                while (!_shutdownInProgress)
                {
                    try
                    {
                        Socket acceptedSocket = _serverSock.Accept();
                        ThreadPool.QueueUserWorkItem(state =>
                        {
                            if (_shutdownInProgress)
                                return;

                            // The using block disposes the connection when Process returns, even
                            // if it throws.
                            using (var connection = new Connection(acceptedSocket, _webServerNotify, WebRootPath))
                                connection.Process();
                        });
                    }
                    catch
                    {
                        Thread.Sleep(100);//just incase our socket dies, don't "spin out of control", have some sleep before checking _shutdownInProgress
                    }
                }
            });
        }
    }
}
