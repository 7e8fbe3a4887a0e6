using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A class named by its registration key (the full name of its interface) where the class
    /// itself is out of reach when the model is declared; the world resolves it when it is used.
    /// </summary>
    [Serializable]
    public sealed class UbiDomainThunk : UbiDomain
    {
        public UbiDomainThunk(string registrationKey)
            : base(typeof(UbiBaseObject), true)
        {
            RegistrationKey = registrationKey;
        }

        public string RegistrationKey { get; }

        /// <summary>
        /// The class of the world registered under the key.
        /// </summary>
        public UbiBaseObject.Factory Resolve(UbiBaseWorld world)
        {
            foreach (UbiBaseObject.Factory factory in world.Classes)
            {
                if (factory.RegistrationKey == RegistrationKey)
                {
                    return factory;
                }
            }
            throw new UbiException("No class registered as " + RegistrationKey + " in world " + world.Name);
        }
    }
}
