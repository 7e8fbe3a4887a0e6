namespace Valdaza.Kernel.Core.Variable
{
    /// <summary>
    /// Variable manager
    /// </summary>
    public sealed class VariableManager : IVariableManager
    {
        /// <summary>
        /// Variable values.
        /// </summary>
        private Valdera.Kernel.Collections.UbiHashtable _values;

        /// <summary>
        /// Variable init state.
        /// </summary>
        private readonly Valdera.Kernel.Collections.UbiHashtable _initState;

        /// <summary>
        /// Variable scope type.
        /// </summary>
        private readonly ValdazaVariableScopeEnum? _scopeType;

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableManager"/> class.
        /// </summary>
        /// <param name="scopeType">Variable scope type.</param>
        public VariableManager(ValdazaVariableScopeEnum scopeType)
        {
            _initState = new Valdera.Kernel.Collections.UbiHashtable();
            _values = new Valdera.Kernel.Collections.UbiHashtable();
            _scopeType = scopeType;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            ResetInitializer(null);
            // Clearing every init flag makes each context run InitVar again on its next access,
            // and it refills the new empty table.
            _values = new Valdera.Kernel.Collections.UbiHashtable();
        }

        /// <summary>
        /// Updates the thread.
        /// </summary>
        public void UpdateThread()
        {
            // Only the Thread scope mirrors its values into the current thread's global context,
            // so other scopes return at once.
            if (_scopeType != ValdazaVariableScopeEnum.Thread) return;

            lock (_values.SyncRoot)
            {
                foreach (string skey in _values.Keys)
                {
                    string key = skey;

                    // Keys are VarContextKey plus the variable key. When the key holds a dot,
                    // UbiString.SubString(key, pos) is applied before the value is published to
                    // the thread context.
                    int pos = key.IndexOf(".");
                    if (pos >= 0) key = Valdera.Kernel.Core.UbiString.SubString(key, pos);

                    object val = _values[skey];

                    Valdera.Kernel.Core.UbiCurrentThread.SetGlobalContextVariable(key, val);
                }
            }
        }

        /// <summary>
        /// Verify initializer
        /// </summary>
        /// <param name="varContext">variable context</param>
        /// <param name="evalContext">evaluation Context</param>
        private void _verifyInitializer(IVariableContext varContext, Valdaza.Kernel.Core.Compiler.ProgEvalContext evalContext)
        {
            string varContextKey = varContext.VarContextKey;
            object initState;

            // Avoids multiple calls to save time
            lock (_initState.SyncRoot)
                initState = _initState[varContextKey];

            // The flag is set before InitVar runs, so a GetVar or SetVar reached from inside
            // InitVar does not start initialization again. The check and the set are two separate
            // locks, so two threads can both see null and both call InitVar.
            if (initState == null)
            {
                lock (_initState.SyncRoot)
                    _initState[varContextKey] = Valdera.Kernel.Core.UbiBoolean.True;
                varContext.InitVar(evalContext, _scopeType);
            }
        }

        /// <summary>
        /// Gets the variable's value
        /// </summary>
        /// <param name="evalContext">Eval context</param>
        /// <param name="varContext">Variable context</param>
        /// <param name="key">Variable key</param>
        /// <param name="type">Type of the variable</param>
        /// <returns>The value of the key</returns>
        public object GetVar(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalContext,
                             IVariableContext varContext, string key, Valdera.Kernel.Meta.UbiDomain type)
        {
            // The context is initialized before the first read, so defaults from InitVar are
            // already in place.
            _verifyInitializer(varContext, evalContext);

            string varKey = varContext.VarContextKey + key;
            object result = null;

            if (_scopeType == ValdazaVariableScopeEnum.Cookie)
            {
                string fRes = evalContext.Session.ValdazaConnector.ReadCookie("Valdaza", varKey, null);
                result = string.IsNullOrEmpty(fRes) ? null : type.EditParse(null, key, fRes, null);
            }

            // Lookup variable manager if not found
            if (result == null)
            {
                lock (_values.SyncRoot)
                    result = _values[varKey];
            }

            return result;
        }

        /// <summary>
        /// Sets variable value
        /// </summary>
        /// <param name="evalContext">Eval context</param>
        /// <param name="varContext">Variable context</param>
        /// <param name="key">Variable key</param>
        /// <param name="val">Value to set</param>
        /// <param name="isInitialAssign">If set to <c>true</c>, the assign is an initial one and no cookie is written.</param>
        /// <param name="type">Type of the variable</param>
        public void SetVar(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalContext, IVariableContext varContext,
                           string key, object val, bool isInitialAssign, Valdera.Kernel.Meta.UbiDomain type)
        {
            _verifyInitializer(varContext, evalContext);

            string varKey = varContext.VarContextKey + key;
            lock (_values.SyncRoot)
            {
                // Removing first means a null value leaves no entry at all, so a later GetVar
                // returns null for it.
                _values.Remove(varKey);

                if (val != null)
                    _values[varKey] = val;
            }

            if (_scopeType == ValdazaVariableScopeEnum.Cookie)
            {
                // Initial assigns stay in memory only. Later assigns write val.ToString(), and
                // GetVar parses that text back through type.EditParse. A null val is written as
                // empty text, which GetVar reads as no cookie value.
                if (!isInitialAssign) evalContext.Session.ValdazaConnector.WriteCookie("Valdaza", varKey, val == null ? string.Empty : val.ToString());
            }
            else if (_scopeType == ValdazaVariableScopeEnum.Thread)
                Valdera.Kernel.Core.UbiCurrentThread.SetGlobalContextVariable(key, val);
        }

        /// <summary>
        /// Resets the initializer
        /// </summary>
        /// <param name="varContext">Variable context or null if all</param>
        public void ResetInitializer(IVariableContext varContext)
        {
            lock (_initState.SyncRoot)
            {
                // A null varContext clears the flags of all contexts, not just one.
                if (varContext != null)
                {
                    string varContextKey = varContext.VarContextKey;

                    _initState.Remove(varContextKey);
                }
                else
                {
                    _initState.Clear();
                }
            }
        }
    }
}
