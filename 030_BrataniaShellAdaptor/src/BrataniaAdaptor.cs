using System;

namespace Bratania.Shell.Adaptor
{
    /// <summary>
    /// Base of the adaptors: each is created by its manager (BrataniaAdaptorManager.GetAdaptor),
    /// whose application and portal info it hands to its service.
    /// </summary>
    public abstract class BrataniaAdaptor : IBrataniaAdaptor
    {
        private readonly BrataniaAdaptorManager _manager;

        protected BrataniaAdaptor(BrataniaAdaptorManager manager)
        {
            _manager = manager;
        }

        public BrataniaAdaptorManager Manager
        {
            get { return _manager; }
        }

        public abstract string Name { get; }

        public abstract string LocalizedName { get; }

        public abstract string Description { get; }

        public abstract Version Version { get; }
    }
}
