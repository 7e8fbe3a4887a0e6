using System;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// An error found while checking objects or a form: its severity, the object (or form
    /// container) and the property it is about, and its message. Without object and property it
    /// is a global error.
    /// </summary>
    [Serializable]
    public class UbiError
    {
        public enum SeverityEnum
        {
            Warning,
            Error
        }

        public UbiError(SeverityEnum severity, object container, string property, string message)
        {
            Severity = severity;
            Container = container;
            Property = property;
            Message = message;
        }

        public SeverityEnum Severity { get; private set; }

        public object Container { get; private set; }

        public string Property { get; private set; }

        public string Message { get; private set; }
    }
}
