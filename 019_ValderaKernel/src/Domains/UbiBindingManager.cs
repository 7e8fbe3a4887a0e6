using Valdera.Kernel.Remoting;

namespace Valdera.Kernel.Domains
{
    /// <summary>
    /// Finds the object a page is bound to from the key the page carries.
    /// </summary>
    public static class UbiBindingManager
    {
        /// <summary>
        /// The object of a key written "resolver/interface/key": the business object the key
        /// designates through the remoting resolver of that id. Null when the key has another
        /// form or designates no live object.
        /// </summary>
        public static object Find(string key)
        {
            string[] parts = key.Split(new[] { '/' }, 3);
            if (parts.Length < 3)
            {
                return null;
            }
            return UbiRemotingRegistry.Resolve(parts[0], new UbiRemoteKey(parts[1], null, parts[2]));
        }
    }
}
