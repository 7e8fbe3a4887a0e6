using System;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A past state of a business object, kept with the time range it was valid in.
    /// </summary>
    [Serializable]
    public abstract class UbiHistorizedObject : UbiBaseObject
    {
        protected UbiHistorizedObject(Factory factory, UbiMainManager mainManager)
            : base(factory, mainManager)
        {
        }

        /// <summary>
        /// The class of the past states of a historized class's objects; it makes that class
        /// support historization.
        /// </summary>
        [Serializable]
        public new abstract class Factory : UbiBaseObject.Factory
        {
            public readonly UbiProperty HistoryMinTimeProperty;
            public readonly UbiProperty HistoryMaxTimeProperty;

            protected Factory(UbiBaseWorld world, Type type, string name, UbiBaseObject.Factory historizedClass)
                : base(world, type, name)
            {
                HistoryMinTimeProperty = new UbiProperty(this, "HISTORY_MinTime", UbiTimestamp.NotNullableDomain, UbiProperty.Flags.NotNull);
                HistoryMaxTimeProperty = new UbiProperty(this, "HISTORY_MaxTime", UbiTimestamp.NotNullableDomain, UbiProperty.Flags.NotNull);
                historizedClass.AddHistorizedObjectFactory(this);
            }
        }
    }
}
