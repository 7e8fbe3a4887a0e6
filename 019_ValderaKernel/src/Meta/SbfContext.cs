using System;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// The context of a bizlog operation: the main manager it works for and the settings of the
    /// query it runs (QueryContext). Contexts are short-lived and used in a using block.
    /// </summary>
    public class SbfContext : IDisposable
    {
        private readonly SbfQueryContext _queryContext;

        private SbfContext(SbfQueryContext source)
        {
            _queryContext = source == null ? new SbfQueryContext(this) : source.CopyFor(this);
        }

        public SbfQueryContext QueryContext
        {
            get { return _queryContext; }
        }

        /// <summary>
        /// The engine state the context was made from, if any.
        /// </summary>
        public UbiEvaluationContext ExpressionContext { get; private set; }

        /// <summary>
        /// A context working for the main manager.
        /// </summary>
        public static SbfContext FromMainManager(UbiMainManager mainManager)
        {
            SbfContext context = new SbfContext(null);
            context._queryContext.SetMainManager(mainManager);
            return context;
        }

        /// <summary>
        /// A new context with a copy of the source's query settings, which it can change without
        /// changing the source.
        /// </summary>
        public static SbfContext FromSourceContext(SbfContext source)
        {
            SbfContext context = new SbfContext(source._queryContext);
            context.ExpressionContext = source.ExpressionContext;
            return context;
        }

        /// <summary>
        /// A context bound to no main manager: whoever uses it works out the scope from the
        /// objects it is given.
        /// </summary>
        public static SbfContext FromLazyScopeEvaluator()
        {
            return new SbfContext(null);
        }

        /// <summary>
        /// A context for the expressions evaluated in the engine state.
        /// </summary>
        public static SbfContext FromExpressionContext(UbiEvaluationContext expressionContext)
        {
            SbfContext context = new SbfContext(null);
            context.ExpressionContext = expressionContext;
            return context;
        }

        /// <summary>
        /// A context holds no resource of its own.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
