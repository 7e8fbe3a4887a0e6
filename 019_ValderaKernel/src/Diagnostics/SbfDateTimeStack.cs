using System.Collections.Generic;

namespace Valdera.Kernel.Diagnostics
{
    /// <summary>
    /// The times a process reached its steps, from its start, to see in a debugger or a dump
    /// where its time went.
    /// </summary>
    public sealed class SbfDateTimeStack
    {
        private readonly List<System.DateTime> _steps = new List<System.DateTime>();

        public SbfDateTimeStack()
        {
            AddStep();
        }

        public void AddStep()
        {
            _steps.Add(System.DateTime.UtcNow);
        }
    }
}
