using System;
using System.Threading;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Remoting
{
    /// <summary>
    /// One call served by a remote agent, from its start to its end (using): the agent takes the
    /// caller's context, and the calls of an agent run one at a time. A call that fails keeps
    /// its exception, which is logged at its end.
    /// </summary>
    public sealed class RemoteCall : IDisposable
    {
        private readonly SbfRemoteAgent _agent;
        private readonly RemoteOperationEnum _operation;

        public RemoteCall(SbfRemoteAgent agent, UbiRemotingContext context, RemoteOperationEnum operation)
        {
            _agent = agent;
            _operation = operation;
            Monitor.Enter(agent.SyncRoot);
            try
            {
                agent.SetCallContext(context);
            }
            catch
            {
                Monitor.Exit(agent.SyncRoot);
                throw;
            }
        }

        /// <summary>
        /// The exception the call ends with, if any.
        /// </summary>
        public Exception Exception { get; set; }

        public void Dispose()
        {
            if (Exception != null)
            {
                UbiLog.Info("Remoting", _agent.GetType().Name + " " + _operation + " failed: " + Exception.Message);
            }
            Monitor.Exit(_agent.SyncRoot);
        }
    }
}
