/*
 * Base class for script statements: on construction each registers itself in its parent block,
 * taking the block's current instruction count as its index, and its domain stays null until
 * SetType is called.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Progs.Scripting
{
	public abstract class Statement : ScriptExpression
	{
		public Statement(object source, Block parent) : base(source, parent, parent.InstructionCount)
		{
			parent.AddInstruction(this);
		}

		public void SetType(UbiDomain type)
		{
			_type = type;
		}

		public override UbiDomain Domain
		{
			get { return _type; }
		}

		private UbiDomain _type;

		public override UbiExpression MakeStatement()
		{
			return this;
		}
	}
}
