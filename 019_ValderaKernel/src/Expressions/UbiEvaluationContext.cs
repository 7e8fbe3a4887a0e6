namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// The state expressions are evaluated in by an engine (a page session, for example); an
    /// SbfContext made from it gives it to the expressions as ExpressionContext.
    /// </summary>
    public abstract class UbiEvaluationContext
    {
        /// <summary>
        /// The value of a global variable of the engine.
        /// </summary>
        public abstract object GetGlobalValue(string name);
    }
}
