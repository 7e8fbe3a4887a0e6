/*
 * Records every non-null target it is applied to in Result, in visiting order, and then lets the
 * base class carry the operation on to nested resources, elements and expressions.
 */
using Valdaza.Kernel.Core.Compiler;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;

namespace Valdaza.Kernel.Core.Operation
{
    public class TestOperation : ValdazaBaseOperation
    {
        readonly UbiArrayList _result;

        public TestOperation(ProgCompileContext ctx):base(ctx)
        {
            _result = new UbiArrayList();
        }

        public override bool ApplyTo(UbiOperationTarget target, UbiOperationParameter parameter)
        {
            var ret = true;
            // A null target counts as success and is not recorded.
            if (target == null)
                return ret;

            _result.Add(target);

            ret = ret && base.ApplyTo(target, parameter);
            return ret;
        }

        public UbiArrayList Result => _result;
    }
}
