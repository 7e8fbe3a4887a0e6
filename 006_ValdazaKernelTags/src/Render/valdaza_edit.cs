/*
 * Defines the "edit" form-element tag, which adds rows, cols and placeholder settings to
 * valdaza_formelement. The three settings use the parse-on-set, format-on-get, evaluate-on-demand
 * pattern, and CompileExpression and PropagateOperationToExpression extend the base handling to
 * the same three fields. A protected constructor that takes a factory lets valdaza_email register
 * as the "email" tag while reusing these fields and this compile and propagate logic. The email
 * Factory chains to the edit Factory, so its constructor first runs the base constructors and then
 * adds its own descriptors.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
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
    public class valdaza_edit : valdaza_formelement
    {
        /// <summary>
        /// Holds the parsed rows expression; CompileExpression replaces it with the compiled form.
        /// </summary>
        private object _rows;
        // ------------------------------------------------------------------
        [Category("BaseParameter")]
        public string Rows
        {
          set { _rows = ValdazaElement.Parse(value); }
          get { return Format(_rows); }
        }
        // ------------------------------------------------------------------
        public string GetRows(ProgEvalContext evalCtx)
        {
          // The rows value is evaluated as a string, not a number, so callers receive it as text.
          return ValdazaElement.GetStringValue(_rows, evalCtx);
        }
        // ------------------------------------------------------------------
        private object _cols;
        // ------------------------------------------------------------------
        [Category("BaseParameter")]
        public string Cols
        {
          set { _cols = ValdazaElement.Parse(value); }
          get { return Format(_cols); }
        }
        // ------------------------------------------------------------------
        public string GetCols(ProgEvalContext evalCtx)
        {
          // Like rows, the column count is returned as evaluated text.
          return ValdazaElement.GetStringValue(_cols, evalCtx);
        }
        // ------------------------------------------------------------------
        private object _placeHolder;
        // ------------------------------------------------------------------
        [Category("BaseParameter")]
        public string PlaceHolder
        {
          set { _placeHolder = ValdazaElement.Parse(value); }
          get { return Format(_placeHolder); }
        }
        // ------------------------------------------------------------------
        public string GetPlaceHolder(ProgEvalContext evalCtx)
        {
          // Evaluates the placeholder text against the given context on each call.
          return ValdazaElement.GetStringValue(_placeHolder, evalCtx);
        }
        // ------------------------------------------------------------------
        public static Factory FACTORY = new Factory("valdaza_edit", "edit", "valdaza-render", typeof(valdaza_edit));
        // ------------------------------------------------------------------
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        new public class Factory: valdaza_formelement.Factory
        {
          /// <summary>
          /// Descriptors for the three settings this tag adds to those of valdaza_formelement.
          /// </summary>
          public readonly UbiValdazaProperty RowsProperty;
          public readonly UbiValdazaProperty ColsProperty;
          public readonly UbiValdazaProperty PlaceHolderProperty;

          // ------------------------------------------------------------------
          public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) :
            base(name, valdazaTagName, valdazaTagPrefix, tp)
          {
            // The internal name "placeHolder" differs in case from the attribute name
            // "placeholder".
            RowsProperty = new UbiValdazaProperty(this, "rows", "rows", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            ColsProperty = new UbiValdazaProperty(this, "cols", "cols", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            PlaceHolderProperty = new UbiValdazaProperty(this, "placeHolder", "placeholder", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
          }
          // ------------------------------------------------------------------
          override public UbiSerializableObject CreateObject(object parent)
          {
            // Goes through the public constructor, which passes the static FACTORY to the base.
            return new valdaza_edit(parent);
          }
          // ------------------------------------------------------------------
          override public bool IsEditEnabled { get { return true; } }
          // ------------------------------------------------------------------
          override public bool IsAbstract { get { return false; } }
          // ------------------------------------------------------------------
        }
        // ------------------------------------------------------------------
        public valdaza_edit(object parent) : base(FACTORY, parent)
        {
        }
        // ------------------------------------------------------------------
        protected valdaza_edit(Factory factory, object parent) : base(factory, parent)
        {
        }
        // ------------------------------------------------------------------
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
          // The base form-element expressions compile first, then the three fields of this tag,
          // each labeled with "valdaza_edit@" and its name.
          base.CompileExpression (compileContext);
          _rows = ValdazaElement.Compile("valdaza_edit@rows", _rows, compileContext);
          _cols = ValdazaElement.Compile("valdaza_edit@cols", _cols, compileContext);
          _placeHolder = ValdazaElement.Compile("valdaza_edit@placeholder", _placeHolder, compileContext);
        }
        // ------------------------------------------------------------------
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
          bool result = true;
          // The short-circuit stops at the first false: if the base fails, none of the three
          // expressions here receive the operation.
          result = result && base.PropagateOperationToExpression (operation, parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_rows), parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_cols), parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_placeHolder), parameter);
          return result;
        }
        // -----------------------------------------------------------------
    }
    // ------------------------------------------------------------------
    public sealed class valdaza_email : valdaza_edit
    {
        /// <summary>
        /// Registers the "email" tag; its rows, cols and placeholder values are kept in the fields
        /// inherited from valdaza_edit.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_email", "email", "valdaza-render", typeof(valdaza_email));
        // ------------------------------------------------------------------
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        new public class Factory: valdaza_edit.Factory
        {
          /// <summary>
          /// These fields hide the ones of the same name in valdaza_edit.Factory, and the constructor
          /// below fills both sets with separate descriptors.
          /// </summary>
          public readonly UbiValdazaProperty RowsProperty;
          public readonly UbiValdazaProperty ColsProperty;
          public readonly UbiValdazaProperty PlaceHolderProperty;

          // ------------------------------------------------------------------
          public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) :
            base(name, valdazaTagName, valdazaTagPrefix, tp)
          {
            // The base constructor has already created one set of rows, cols and placeholder
            // descriptors, so each email factory ends up holding six of them: three in the
            // inherited fields and these three.
            RowsProperty = new UbiValdazaProperty(this, "rows", "rows", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            ColsProperty = new UbiValdazaProperty(this, "cols", "cols", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            PlaceHolderProperty = new UbiValdazaProperty(this, "placeHolder", "placeholder", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
          }
          // ------------------------------------------------------------------
          override public UbiSerializableObject CreateObject(object parent)
          {
            // The public constructor hands the email factory to valdaza_edit's protected constructor.
            return new valdaza_email(parent);
          }
          // ------------------------------------------------------------------
          override public bool IsEditEnabled { get { return true; } }
          // ------------------------------------------------------------------
          override public bool IsAbstract { get { return false; } }
          // ------------------------------------------------------------------
        }
        // ------------------------------------------------------------------
        public valdaza_email(object parent) : base(FACTORY, parent)
        {
        }
        // ------------------------------------------------------------------
    }
}
