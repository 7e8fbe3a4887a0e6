/*
 * Keeps integer values for named domain parameters in a name-to-value table. Reads are refused
 * until DomainParameterValueInitialized has been set, which InstantiateAllScaleParameters does not
 * do itself, and unknown names read as 0.
 */
using System.Collections.Generic;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        /// <summary>
        /// Plain dictionary from parameter name to integer value.
        /// </summary>
        public class DomainParametersTable : Dictionary<string, int>
        {
            public DomainParametersTable()
            {
            }
        }

        private readonly DomainParametersTable _domainParameters = new DomainParametersTable();

        /// <summary>
        /// Indicates whether the scale parameters have already been initialized.
        /// This flag needs to be set to true explicitly in the ubi service.
        /// </summary>
        public bool DomainParameterValueInitialized { get; internal set; } = false;

        /// <summary>
        /// Lets the world create every scale parameter holder for this cache; the holders fill the
        /// table through SetDomainParameterValue.
        /// </summary>
        public void InstantiateAllScaleParameters()
        {
            World.InstantiateAllScaleParametersHolders(this);
        }

        public int GetDomainParameterValue(string parameterName)
        {
            if (!DomainParameterValueInitialized)
            {
                throw new UbiException("All scale parameters have not been initialized. Use the method UbiCache.InstantiateAllScaleParameters() to force the initialization.");
            }

            // An unknown name gives 0: a table with only "Depth" = 3 returns 3 for "Depth" and 0
            // for "Width".
            if (!_domainParameters.ContainsKey(parameterName))
            {
                return 0;
            }
            return _domainParameters[parameterName];
        }

        /// <summary>
        /// Adds or overwrites the value for the name.
        /// </summary>
        internal void SetDomainParameterValue(string parameterName, int value)
        {
            _domainParameters[parameterName] = value;
        }
    }
}
