/*
 * Defines the "error" render tag, which has a single fieldName setting that is written in markup
 * as the "target" attribute. The setting uses the parse-on-set, format-on-get, evaluate-on-demand
 * pattern, and the tag extends the base compile and propagate handling to that one expression.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using Valdera.Desktop;
using Valdera.Desktop.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Tags.Render
{
    // ------------------------------------------------------------------
    public sealed class valdaza_error : ValdazaRenderActionElement
    {
        /// <summary>
        /// Holds the parsed form of the target field name; CompileExpression replaces it with the
        /// compiled form.
        /// </summary>
        private object _fieldName;
        // ------------------------------------------------------------------
        [Category("BaseParameter")]
        public string FieldName
        {
          set { _fieldName = ValdazaElement.Parse(value); }
          get { return Format(_fieldName); }
        }
        // ------------------------------------------------------------------
        public string GetFieldName(ProgEvalContext evalCtx)
        {
          // Evaluates the field name against the given context on each call and returns it as a
          // string.
          return ValdazaElement.GetStringValue(_fieldName, evalCtx);
        }
        // ------------------------------------------------------------------
        public static Factory FACTORY = new Factory("valdaza_error", "error", "valdaza-render", typeof(valdaza_error));
        // ------------------------------------------------------------------
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public new class Factory: ValdazaRenderActionElement.Factory
        {
          public readonly UbiValdazaProperty FieldNameProperty;

          // ------------------------------------------------------------------
          public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) :
            base(name, valdazaTagName, valdazaTagPrefix, tp)
          {
            // The internal name is "fieldName", but the attribute read from markup is "target".
            FieldNameProperty = new UbiValdazaProperty(this, "fieldName", "target", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
          }
          // ------------------------------------------------------------------
          override public UbiSerializableObject CreateObject(object parent)
          {
            // Uses the public constructor, which ties the new element to the static FACTORY.
            return new valdaza_error(parent);
          }
          // ------------------------------------------------------------------
          override public bool IsEditEnabled { get { return true; } }
          // ------------------------------------------------------------------
          override public bool IsAbstract { get { return false; } }
          // ------------------------------------------------------------------
        }
        // ------------------------------------------------------------------
        public valdaza_error(object parent) : base(FACTORY, parent)
        {
        }
        // ------------------------------------------------------------------
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
          // The base expressions compile first, then the field-name expression under the label
          // "valdaza_error@fieldName".
          base.CompileExpression (compileContext);
          _fieldName = ValdazaElement.Compile("valdaza_error@fieldName", _fieldName, compileContext);
        }
        // ------------------------------------------------------------------
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
          bool result = true;
          // If the base returns false, the short-circuit skips the field-name expression and false
          // is returned.
          result = result && base.PropagateOperationToExpression (operation, parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_fieldName), parameter);
          return result;
        }
    }
}
