/*
 * Carries a single flag telling the receiver whether compilation is needed.
 */
using Valdera.Kernel.Expressions;

namespace Valdaza.Kernel.Core.Operation
{
		public class CompilationStateResult : UbiOperationParameter
		{
				public bool NeedCompilation { get; set; }
		}
}
