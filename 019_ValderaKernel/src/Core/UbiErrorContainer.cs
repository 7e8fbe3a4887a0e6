using System;
using System.Collections.Generic;
using System.Text;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Gathers the errors found while checking or committing business objects. An error names
    /// the object and the property it is about; without them it is a global error.
    /// </summary>
    [Serializable]
    public class UbiErrorContainer
    {
        private readonly List<UbiError> _errors = new List<UbiError>();

        public void AddError(UbiBaseObject obj, string property, string message)
        {
            _errors.Add(new UbiError(UbiError.SeverityEnum.Error, obj, property, message));
        }

        public void Add(UbiError error)
        {
            _errors.Add(error);
        }

        /// <summary>
        /// The first error about that property of that object (or form container), or null.
        /// </summary>
        public UbiError Lookup(object container, string property)
        {
            return _errors.Find(e => e.Container == container && e.Property == property);
        }

        /// <summary>
        /// The errors, in the order they were added.
        /// </summary>
        public IList<UbiError> Errors
        {
            get { return _errors.AsReadOnly(); }
        }

        public int ErrorCount
        {
            get { return _errors.Count; }
        }

        /// <summary>
        /// True when no error was added.
        /// </summary>
        public bool IsAccepted()
        {
            return _errors.Count == 0;
        }

        /// <summary>
        /// The messages of the global errors (about no object and no property), one a line; null
        /// when there is none.
        /// </summary>
        public string GlobalMessage
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (UbiError error in _errors)
                {
                    if (error.Container == null && error.Property == null)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(Environment.NewLine);
                        }
                        sb.Append(error.Message);
                    }
                }
                return sb.Length == 0 ? null : sb.ToString();
            }
        }

        /// <summary>
        /// An exception whose message lists every error, one a line, each prefixed with its
        /// property when it has one.
        /// </summary>
        public UbiException ToException()
        {
            StringBuilder sb = new StringBuilder();
            foreach (UbiError error in _errors)
            {
                if (sb.Length > 0)
                {
                    sb.Append(Environment.NewLine);
                }
                if (error.Property != null)
                {
                    sb.Append(error.Property).Append(": ");
                }
                sb.Append(error.Message);
            }
            return new UbiException(sb.ToString());
        }
    }
}
