using System.Collections.Generic;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// The values an object keeps for the properties of its class, by property. A value is read
    /// back in the property's domain: an enum stored as its number reads as the enum member.
    /// </summary>
    public sealed class UbiPropertyStorage
    {
        private readonly Dictionary<UbiProperty, object> _values = new Dictionary<UbiProperty, object>();

        public object GetProperty(UbiProperty property)
        {
            object value;
            lock (_values)
            {
                _values.TryGetValue(property, out value);
            }
            return value == null ? null : property.Domain.ConvertValue(value);
        }

        /// <summary>
        /// A storage of its own with the same values.
        /// </summary>
        public UbiPropertyStorage Copy()
        {
            UbiPropertyStorage copy = new UbiPropertyStorage();
            lock (_values)
            {
                foreach (KeyValuePair<UbiProperty, object> value in _values)
                {
                    copy._values[value.Key] = value.Value;
                }
            }
            return copy;
        }

        /// <summary>
        /// Sets the value; null clears it.
        /// </summary>
        public void SetProperty(UbiProperty property, object value)
        {
            lock (_values)
            {
                if (value == null)
                {
                    _values.Remove(property);
                }
                else
                {
                    _values[property] = value;
                }
            }
        }
    }
}
