/*
 * Renders or refreshes its child elements only when a boolean expression holds, and in design
 * contexts it lets a second, design-time expression override that test. BeginRender and
 * BeginRefresh both get their decision from _doEval. When the rendering context needs host
 * controls, the decision only toggles the host control's visibility and the children stay in
 * place. Otherwise a false result skips the children on render. CompileExpression replaces both
 * stored expressions with compiled forms, and PropagateOperationToExpression visits the same two
 * objects.
 */
#region Using Directives

using Valdera.Kernel.Core;
using Valdera.Desktop.Design;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Expression;
using Valdaza.Kernel.Core.Render;
using System;
using System.ComponentModel;

#endregion

namespace Valdaza.Kernel.Tags.Render {
    #region valdaza_eval Class
    public sealed partial class valdaza_eval : ValdazaRenderContainerElement {
        /// <summary>
        /// Holds either a parsed expression or a plain string. _doEval treats these two cases
        /// differently, so the setter below never casts what Parse returns.
        /// </summary>
        private object _DesignTimeExpressionObject;

        public valdaza_eval(object parent) :
            base(FACTORY, parent)
        {
        }

        #region Expression Property
        [Category("BaseParameter"),
        ]
        public string Expression {
            // Formats the stored expression back to text. The setter casts the parse result to
            // UbiExpression, so any other non-null result throws InvalidCastException.
            get { return Format(ExpressionObject); }
            set { ExpressionObject = (UbiExpression)Parse(value); }
        }

        /// <summary>
        /// Evaluates the expression as a string in the given context, not as the boolean that
        /// _doEval uses.
        /// </summary>
        public string GetExpression(ProgEvalContext evalCtx) {
            return GetStringValue(ExpressionObject, evalCtx);
        }
        #endregion

        #region DesignTimeExpression Property
        [Browsable(false),
         ReadOnly(true),
         Category("Scripting"),
        ]
        public string DesignTimeExpression {
            get { return Format(_DesignTimeExpressionObject); }
            set { _DesignTimeExpressionObject = Parse(value); }
        }

        public string GetDesignTimeExpression(ProgEvalContext evalCtx) {
            return GetStringValue(_DesignTimeExpressionObject, evalCtx);
        }
        #endregion

        #region DesignTimeIgnoreSubElement Attribute
        [Browsable(false),
         Category("BaseParameter"),
         TypeConverter(typeof(UbiBooleanConverter))
        ]
        public object DesignTimeIgnoreSubElement { get; set; }

        /// <summary>
        /// An unset value (null) counts as false; any other value is unboxed as a UbiBoolean.
        /// </summary>
        public bool GetDesignTimeIgnoreSubElement() {
            if (DesignTimeIgnoreSubElement == null) {
                return false;
            }
            return UbiBoolean.Unbox(DesignTimeIgnoreSubElement);
        }
        #endregion

        /// <summary>
        /// The base compiles first. Each stored expression is then overwritten with its compiled
        /// form under its own name, "valdaza_eval@expression" or
        /// "valdaza_eval@designTimeExpression".
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext) {
            base.CompileExpression(compileContext);
            ExpressionObject = (UbiExpression)Compile("valdaza_eval@expression", ExpressionObject, compileContext);
            _DesignTimeExpressionObject = Compile("valdaza_eval@designTimeExpression", _DesignTimeExpressionObject, compileContext);
        }

        /// <summary>
        /// Evaluation uses short-circuit &amp;&amp;. If the base returns false, neither expression
        /// is visited, and if the main expression fails, the design-time one is skipped.
        /// </summary>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter) {
            return base.PropagateOperationToExpression(operation, parameter) &&
                operation.ApplyTo(GetExpression(ExpressionObject), parameter) &&
                operation.ApplyTo(GetExpression(_DesignTimeExpressionObject), parameter);
        }


        /// <summary>
        /// The base result is ignored; this tag's own return value decides whether the children
        /// render.
        /// </summary>
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange) {
            bool doEval;
            base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);

            doEval = _doEval(ctx);

            // With host controls, the children are always rendered and only hidden. This lets
            // BeginRefresh later flip visibility without rebuilding them.
            if (ctx.NeedHostControl()) {
                elm.SetObjVisibility(hostControl, doEval);
                return ValdazaRenderResult.DoChildren;
            }
            else {
                if (doEval) {
                    return ValdazaRenderResult.DoChildren;
                }
                else {
                    // Without host controls, a false condition skips the children entirely; for
                    // example, when an expression evaluates to false outside design mode, nothing
                    // below this tag renders.
                    return ValdazaRenderResult.DoNotRenderAndSkipChildren;
                }
            }
        }


        /// <summary>
        /// On the first refresh, or when no host control is needed, nothing is re-evaluated and the
        /// method returns this.
        /// </summary>
        public override ValdazaRenderElement BeginRefresh(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh) {
            bool doEval;
            base.BeginRefresh(ctx, elm, hostControl, parentHostContainer, firstRefresh);

            if (!firstRefresh) {
                if (ctx.NeedHostControl()) {
                    doEval = _doEval(ctx);

                    elm.SetObjVisibility(hostControl, doEval);
                    if (!doEval) {
                        // A hidden element returns null instead of this after its visibility has
                        // been set to false.
                        return null;
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Returns this whatever the base EndRefresh returns.
        /// </summary>
        public override ValdazaRenderElement EndRefresh(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh) {
            base.EndRefresh(ctx, elm, hostControl, parentHostContainer, firstRefresh);
            return this;
        }

        #region _doEval
        /// <summary>
        /// Chooses between three regimes: editable output, design mode, and normal output, which
        /// evaluates only ExpressionObject. In the first two, a null design-time object means no
        /// override. A string value is matched against keywords. A non-string value is mapped to ""
        /// so that it falls through to boolean evaluation of the design-time expression itself.
        /// </summary>
        private bool _doEval(RenderingContext ctx) {
            bool doEval = false;
            if (ctx.IsOutputEditable()) {
                string designTimeExpression = null;
                if (_DesignTimeExpressionObject is string) {
                    designTimeExpression = (string)_DesignTimeExpressionObject;
                }
                else if (_DesignTimeExpressionObject != null) {
                    designTimeExpression = "";
                }
                if (designTimeExpression == null) {
                    doEval = GetBooleanValue(ExpressionObject, ctx.EvalContext, true);
                    // With no design-time expression, the hidden flag forces the content to show
                    // whatever the main expression gave.
                    if (ctx.HiddenFlag) {
                        doEval = true;
                    }
                }
                else if (designTimeExpression.Equals("eval" )) {
                    doEval = GetBooleanValue(ExpressionObject, ctx.EvalContext, true);
                }
                else if (designTimeExpression.Equals("true" )) {
                    doEval = true;
                }
                else if (designTimeExpression.Equals("false" )) {
                    doEval = false;
                }
                else if (designTimeExpression.Equals("always" )) {
                    doEval = true;
                }
                else if (designTimeExpression.Equals("never" )) {
                    doEval = false;
                }
                else {
                    doEval = GetBooleanValue(_DesignTimeExpressionObject, ctx.EvalContext, true);
                }
            }
            else if (ctx.IsDesignMode()) {
                string designTimeExpression = null;
                if (_DesignTimeExpressionObject is string) {
                    designTimeExpression = (string)_DesignTimeExpressionObject;
                }
                else if (_DesignTimeExpressionObject != null) {
                    designTimeExpression = "";
                }
                if (designTimeExpression == null) {
                    doEval = GetBooleanValue(ExpressionObject, ctx.EvalContext, true);
                    if (ctx.HiddenFlag) {
                        doEval = true;
                    }
                }
                else if (designTimeExpression.Equals("always" )) {
                    doEval = true;
                }
                else if (designTimeExpression.Equals("never" )) {
                    doEval = false;
                }
                else if (designTimeExpression.Equals("eval" )) {
                    doEval = GetBooleanValue(ExpressionObject, ctx.EvalContext, true);
                }
                else {
                    doEval = GetBooleanValue(_DesignTimeExpressionObject, ctx.EvalContext, true);
                }
            }
            else {
                // Outside editable output and design mode, any design-time expression is ignored.
                doEval = GetBooleanValue(ExpressionObject, ctx.EvalContext, true);
            }

            return doEval;
        }
        #endregion //_doEval


        /// <summary>
        /// Always returns DoChildren, whatever the base EndRender returns.
        /// </summary>
        public override ValdazaRenderResult EndRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer) {
            base.EndRender(ctx, elm, hostControl, parentHostContainer);
            return ValdazaRenderResult.DoChildren;
        }

        /// <summary>
        /// Assigned only through the Expression setter and CompileExpression.
        /// </summary>
        public UbiExpression ExpressionObject { get;private set; }

        /// <summary>
        /// Returns false; this element calls SetObjVisibility itself in BeginRender and
        /// BeginRefresh.
        /// </summary>
        public override bool ShouldSetVisibility {
            get {
                return false;
            }
        }
    }
    #endregion
}
