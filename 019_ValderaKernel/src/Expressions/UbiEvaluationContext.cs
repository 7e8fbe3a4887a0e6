using System.Collections.Generic;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// The state expressions are evaluated in by an engine (a page session, for example); an
    /// SbfContext made from it gives it to the expressions as ExpressionContext. Its stack of
    /// frames holds the values of local variables: a call opens a frame and closes it when done.
    /// </summary>
    public abstract class UbiEvaluationContext
    {
        private readonly List<Dictionary<UbiVariableExpression, object>> _frames = new List<Dictionary<UbiVariableExpression, object>> { new Dictionary<UbiVariableExpression, object>() };

        /// <summary>
        /// The value of a global variable of the engine.
        /// </summary>
        public abstract object GetGlobalValue(string name);

        /// <summary>
        /// Opens a frame; returns the depth to give CloseStackFrame.
        /// </summary>
        public int OpenStackFrame()
        {
            lock (_frames)
            {
                _frames.Add(new Dictionary<UbiVariableExpression, object>());
                return _frames.Count - 1;
            }
        }

        /// <summary>
        /// Closes the frame opened at that depth, and any opened after it.
        /// </summary>
        public void CloseStackFrame(int depth)
        {
            lock (_frames)
            {
                if (depth > 0 && depth < _frames.Count)
                {
                    _frames.RemoveRange(depth, _frames.Count - depth);
                }
            }
        }

        internal object GetLocalValue(UbiVariableExpression variable)
        {
            lock (_frames)
            {
                object val;
                for (int i = _frames.Count - 1; i >= 0; i--)
                {
                    if (_frames[i].TryGetValue(variable, out val))
                    {
                        return val;
                    }
                }
                return null;
            }
        }

        internal void SetLocalValue(UbiVariableExpression variable, object val, bool isInitialAssign)
        {
            lock (_frames)
            {
                if (!isInitialAssign)
                {
                    for (int i = _frames.Count - 1; i >= 0; i--)
                    {
                        if (_frames[i].ContainsKey(variable))
                        {
                            _frames[i][variable] = val;
                            return;
                        }
                    }
                }
                _frames[_frames.Count - 1][variable] = val;
            }
        }
    }
}
