/*
 * Base class for nodes of a compiled prog script. Each node records its parent, its index within
 * the parent, and the file position of an ValdazaElement source. Subclasses implement GetValuei
 * and optionally SetValuei. The public GetValue and SetValue wrap any exception these throw in an
 * error that names the node and carries its position. The parent chain is used to find the
 * enclosing Script and to build a dotted key from the indices.
 */
using System;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Expression;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tools.Error;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Reflection;

namespace Valdaza.Kernel.Tags.Progs.Scripting
{
    public abstract class ScriptExpression : UbiValdazaExpression
    {
        private readonly ScriptExpression _parent; // can be null for scripts inside methods, used to scan up to script
        private readonly int _index; // order of sub expression inside parent

        /// <summary>
        /// Returns four spaces per indent level, so an indent of 2 gives 8 spaces.
        /// </summary>
        internal static string MkIndent(int num)
        {
            return UbiString.SubString("                                                                                  ", 0, num * 4);
        }

        protected ValdazaFilePosition _filePosition;

        /// <summary>
        /// The file position is taken only when source is an ValdazaElement; otherwise it stays null
        /// and errors carry no position.
        /// </summary>
        public ScriptExpression(object source, ScriptExpression parent, int index)
        {
            _parent = parent;
            _index = index;
            if (source != null && source is ValdazaElement)
            {
                _filePosition = ((ValdazaElement)source).FilePosition;
            }
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            try
            {
                return GetValuei(context, thisObj);
            }
            catch (Exception realExp)
            {
                // Every exception, including errors already raised by nested nodes, is wrapped
                // again here with this node's class name, text and position.
                throw ErrorHelper.GetValdazaError(realExp, UbiString.Format(EngineLocalizedStringsBase.ERR_EVAL_SCRIPTEXPRESSION, GetType().Name, ToString()), _filePosition);
            }
        }
        
        protected internal override void SetValue(SbfContext context, object thisObj, object val, bool isInitialAssign)
        {
            try
            {
                SetValuei(context, thisObj, val, isInitialAssign);
            }
            catch (Exception realExp)
            {
                throw ErrorHelper.GetValdazaError(realExp, UbiString.Format(EngineLocalizedStringsBase.ERR_EVAL_SCRIPTASSIGN, val, GetType().Name, ToString()), _filePosition);
            }
        }
        protected internal override void SetValue(SbfContext context, object thisObj, object val)
        {
            // The short overload treats the write as an initial assignment (true).
            SetValue(context, thisObj, val, true);
        }

        protected abstract object GetValuei(SbfContext context, object thisObj);

        protected virtual void SetValuei(SbfContext context, object thisObj, object value, bool isInitialAssign)
        {
            // This default makes a node non-assignable. Because SetValue calls it inside its try
            // block, the error is wrapped again with this node's position.
            throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_INVALID_TARGET);
        }

        /// <summary>
        /// Compares the domain's Type property to string, as the boolean and integer checks do.
        /// </summary>
        protected void CheckstringType(UbiExpression exp)
        {
            if (exp.Domain.Type != typeof(string))
            {
                throw ErrorHelper.GetValdazaError(null, UbiString.Format(EngineLocalizedStringsBase.ERR_BAD_EXPRESSION, "string", exp.Domain.Name + ": " + exp), _filePosition);
            }
        }

        protected void CheckBooleanType(UbiExpression exp)
        {
            if (!UbiBoolean.IsTypeBoolean(exp.Domain.Type))
            {
                throw ErrorHelper.GetValdazaError(null, UbiString.Format(EngineLocalizedStringsBase.ERR_BAD_EXPRESSION, "boolean", exp.Domain.Name + ": " + exp), _filePosition);
            }
        }

        protected void CheckIntegerType(UbiExpression exp)
        {
            if (!UbiType.IsTypeInt(exp.Domain.Type))
            {
                throw ErrorHelper.GetValdazaError(null, UbiString.Format(EngineLocalizedStringsBase.ERR_BAD_EXPRESSION, "integer", exp.Domain.Name + ": " + exp), _filePosition);
            }
        }

        public Script Script
        {
            get
            {
                // The search walks up through the parents until it reaches a Script. It gives null
                // when the chain ends before reaching one.
                if (this is Script)
                {
                    return (Script)this;
                }
                if (_parent != null)
                {
                    return _parent.Script;
                }
                return null;
            }
        }

        public override bool IsAssignable
        {
            get { return false; }
        }

        public virtual void SubInitProperties(ProgEvalContext evalContext)
        {
        }
        
        public virtual string Key
        {
            get
            {
                // The key is the parent's key followed by this node's index, so index 2 under the
                // key "s.0" gives "s.0.2". It needs a non-null parent unless a subclass overrides
                // the key.
                return _parent.Key + '.' + _index;
            }
        }
        
        public virtual string Name
        {
            get
            {
                return "unknown";
            }
        }
    
        public override UbiExpression ParentContext
        {
            get { return _parent; }
        }
            
        public virtual string Debugstring(int indent)
        {
            return "";
        }

        public abstract void CompileSubExpressions(ProgCompileContext compileContext);
    }
}
