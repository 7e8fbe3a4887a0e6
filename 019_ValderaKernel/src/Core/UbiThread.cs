using System.Threading;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// A named background thread that runs Run(). Wait and Wakeup let the thread sleep until it is
    /// woken up or asked to stop.
    /// </summary>
    public abstract class UbiThread
    {
        private readonly Thread _thread;

        protected UbiThread(string name)
        {
            _thread = new Thread(Run);
            _thread.Name = name;
            // A background thread does not keep the process alive.
            _thread.IsBackground = true;
        }

        public abstract void Run();

        public void Start()
        {
            _thread.Start();
        }

        public bool IsStopRequested { get; protected set; }

        /// <summary>
        /// True when called from this thread.
        /// </summary>
        public bool IsCurrent
        {
            get { return Thread.CurrentThread == _thread; }
        }

        /// <summary>
        /// Waits until Wakeup is called or the delay runs out.
        /// </summary>
        public void Wait(long millis)
        {
            lock (this)
            {
                Monitor.Wait(this, (int)System.Math.Min(millis, int.MaxValue));
            }
        }

        public void Wakeup()
        {
            lock (this)
            {
                Monitor.PulseAll(this);
            }
        }
    }
}
