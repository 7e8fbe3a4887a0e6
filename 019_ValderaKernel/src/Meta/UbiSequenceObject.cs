using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A named counter stored in the UbiSequence table: AllocateValue gives its next value, and
    /// the sequence manager writes the value back. A row without a value is not initialized.
    /// </summary>
    public class UbiSequenceObject : UbiBaseObject
    {
        /// <summary>
        /// Names the sequence a class draws the values of one of its properties from.
        /// </summary>
        public class SequenceContext
        {
            public SequenceContext(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
        }

        /// <summary>
        /// Declares the UbiSequence table.
        /// </summary>
        public sealed new class Factory : UbiBaseObject.Factory, ISbfSystemFactory
        {
            internal readonly UbiProperty NameProperty;
            internal readonly UbiProperty ValueProperty;

            internal Factory(UbiBaseWorld world)
                : base(world, typeof(UbiSequenceObject), "UbiSequence")
            {
                NameProperty = new UbiProperty(this, "Name", UbiString.Domain.Make(200), UbiProperty.Flags.NotNull);
                ValueProperty = new UbiProperty(this, "Value", new UbiGenericDomain<long?>(UbiDomainKind.INT, typeof(long?), "long", true));
                MakePrimaryKey("idxPrimaryKey", new UbiProperty[] { NameProperty });
                TableName = "UbiSequence";
            }

            public override UbiBaseObject NewInstance(UbiMainManager mainManager)
            {
                return new UbiSequenceObject(this, mainManager);
            }
        }

        private long? _value;

        private UbiSequenceObject(Factory factory, UbiMainManager mainManager)
            : base(factory, mainManager)
        {
        }

        public string Name { get; internal set; }

        /// <summary>
        /// The last value given, or the initial value; null when not initialized.
        /// </summary>
        internal long? Value
        {
            get { lock (this) { return _value; } }
            set { lock (this) { _value = value; } }
        }

        /// <summary>
        /// True once the row is in the table.
        /// </summary>
        internal bool IsStored { get; set; }

        public bool IsNotInitialized
        {
            get { return Value == null; }
        }

        /// <summary>
        /// Sets the value the next allocations follow, e.g. the highest value already used.
        /// </summary>
        public void FixInitialValue(long value)
        {
            Value = value;
        }

        /// <summary>
        /// The next value (a long), which becomes the sequence's value.
        /// </summary>
        public object AllocateValue()
        {
            lock (this)
            {
                _value = (_value ?? 0) + 1;
                return _value.Value;
            }
        }
    }
}
