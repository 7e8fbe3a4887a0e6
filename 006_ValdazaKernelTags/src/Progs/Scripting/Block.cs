/*
 * Holds a list of statements together with a table of named variables for a script.
 * CompileSubExpressions opens a compiler scope, types and compiles every instruction as void, and
 * then makes both collections read-only. At run time GetValuei runs the instructions in order and
 * stops at the first one that returns something other than the void marker. CheckAbruptCompletion
 * reports code that could never run after an abrupt instruction.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;

using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Tags.Progs.Scripting
{
    public sealed class Block : ScriptExpression
    {
        /// <summary>
        /// Filled through AddInstruction before compilation and made read-only at the end of
        /// CompileSubExpressions.
        /// </summary>
        private readonly UbiArrayList _instructions;
        /// <summary>
        /// Maps a variable name to its expression. ResolveName reads it and AddVariable writes it.
        /// </summary>
        private readonly UbiHashtable _variables;
        private UbiDomain _type;

        #region Ctor

        public Block(ScriptExpression parent, int index) : base(null, parent, index)
        {
            _instructions = new UbiArrayList();
            _variables = new UbiHashtable();
        }

        #endregion

        #region ScriptExpression Override Implementation

        public override void CompileSubExpressions(ProgCompileContext compileContext)
        {
            ((UbiCompilationContext)compileContext).PushScope(false);
            // PopScope sits in finally, so the scope pushed above is removed even when an
            // instruction's compilation throws. This keeps the compiler's scope stack balanced.
            try
            {
                _type = compileContext.VoidType;

                for (int i = 0; i < _instructions.Count; i++)
                {
                    Statement instruction = (Statement)_instructions[i];
                    instruction.SetType(compileContext.VoidType);
                    instruction.CompileSubExpressions(compileContext);
                }

                _instructions.SetReadOnly();
                _variables.SetReadOnly();

            }
            finally
            {
                ((UbiCompilationContext)compileContext).PopScope();
            }
        }

        public override bool CheckAbruptCompletion()
        {
            // An empty block never completes abruptly.
            if (_instructions.Count == 0)
                return false;

            for (int i = 0; i < _instructions.Count; i++)
            {
                if (((UbiExpression)_instructions[i]).CheckAbruptCompletion())
                {
                    // An abrupt instruction that is not the last one throws an error naming the
                    // following instruction. For example, with three instructions where index 1 is
                    // abrupt, the error names index 2. An abrupt last instruction makes the whole
                    // block abrupt.
                    if (i < _instructions.Count - 1)
                    {
                        throw new UbiException("statement will never be executed: " + _instructions[i + 1]);
                    }
                    return true;
                }
            }

            return false;
        }
        #endregion

        public int InstructionCount => _instructions.Count;

        public override UbiDomain Domain => _type;

        public void AddInstruction(UbiExpression exp)
        {
            _instructions.Add(exp);
        }

        public void AddVariable(string name, UbiExpression exp)
        {
            _variables[name] = exp;
        }

        #region ScriptExpression Implementation

        protected override object GetValuei(SbfContext context, object thisObj)
        {
            for (int i = 0; i < _instructions.Count; i++)
            {
                object result = ((UbiExpression)_instructions[i]).GetValue(context, thisObj);

                // A non-void result ends the block early. For example, if instruction 0 is an
                // assignment (void) and instruction 1 yields a value, that value is returned and
                // any later instructions are skipped.
                if (result != UbiStatement.VoidValue)
                    return result;
            }

            return UbiStatement.VoidValue;
        }

        public UbiExpression ResolveName(string name)
        {
            return (UbiExpression)_variables[name];
        }

        #endregion

        #region ScriptExpression Override Implementation

        public override string Debugstring(int indent)
        {
            var str = new System.Text.StringBuilder(200);

            // Variable dumps come first, then a newline, then the instruction dumps.
            foreach (ScriptExpression exp in _variables.Values)
            {
                str.Append(exp.Debugstring(indent));
            }

            str.Append("\n");

            for (int i = 0; i < _instructions.Count; i++)
            {
                ScriptExpression exp = (ScriptExpression)_instructions[i];
                str.Append(exp.Debugstring(indent));
            }

            return str.ToString();
        }

        public override string Format(bool exact)
        {
            UbiExpression[] instructionTable = new UbiExpression[_instructions.Count];
            _instructions.CopyTo(instructionTable);

            // In non-exact mode the block shows only as "{...}". In exact mode the instructions
            // are listed inside braces, separated by commas.
            if (!exact)
                return "{...}";
            else
                return UbiExpression.FormatArray(instructionTable, exact, "{", ",", "}");
        }

        #region UbiOperation (experimental)
        public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
        {
            for (int i = 0; i < _instructions.Count; i++)
            {
                // Stops at the first instruction for which the operation returns false, and the
                // block reports false.
                if (
                !operation.ApplyTo((ScriptExpression)_instructions[i], parameter)
                )
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
        #endregion
    }
}
