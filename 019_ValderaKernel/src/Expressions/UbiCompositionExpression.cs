namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// An expression applied to the value of another, Expression1: a member of an object read or
    /// called, for example.
    /// </summary>
    public abstract class UbiCompositionExpression : UbiExpression
    {
        private readonly UbiExpression _expression1;

        protected UbiCompositionExpression(UbiExpression expression1)
        {
            _expression1 = expression1;
        }

        /// <summary>
        /// The expression whose value the rest applies to.
        /// </summary>
        public UbiExpression Expression1
        {
            get { return _expression1; }
        }

        public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
        {
            return operation.ApplyTo(_expression1, parameter);
        }
    }
}
