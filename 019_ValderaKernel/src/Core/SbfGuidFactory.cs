/*
 * Gives a new random identifier on each call, through Guid.NewGuid.
 */
using System;

namespace Valdera.Kernel.Core
{
    public static class SbfGuidFactory
    {
        public static Guid NewGuid()
        {
            return Guid.NewGuid();
        }
    }
}
