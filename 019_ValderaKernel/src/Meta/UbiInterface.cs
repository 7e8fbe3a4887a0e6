using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Base of the interfaces through which business objects are designated from other
    /// processes.
    /// </summary>
    public abstract class UbiInterface
    {
        /// <summary>
        /// Separates the values of a key of several properties, "12|ABC".
        /// </summary>
        private const char IdentitySeparator = '|';

        /// <summary>
        /// The values of an identity key, one per property of the index, each parsed by the
        /// property's domain. A key of one property is its value's text as a whole.
        /// </summary>
        public static object[] ParseIdentity(string key, UbiProperty[] properties)
        {
            string[] parts = properties.Length == 1 ? new string[] { key } : key.Split(IdentitySeparator);
            if (parts.Length != properties.Length)
            {
                throw new UbiException("Invalid identity '" + key + "': " + properties.Length + " values expected");
            }
            object[] values = new object[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                values[i] = properties[i].RawDomain.ParseValue(parts[i]);
            }
            return values;
        }
    }
}
