/*
 * Represents a script function tied to an event of a target, named by joining the two with '#', so
 * ("grid", "click") becomes "grid#click".
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Core.Script
{
    public sealed class ScriptEvent : ScriptFunction
    {
        public ScriptEvent(string forEvent, string evt)
            : base(Format(forEvent, evt))
        {
            this.For = forEvent;
            this.Event = evt;
        }

        public string For { get; }

        public string Event { get; }

        public static string Format(string forEvent, string evt)
        {
            return forEvent + "#" + evt;
        }
    }
}
