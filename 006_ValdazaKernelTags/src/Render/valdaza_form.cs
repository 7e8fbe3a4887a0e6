/*
 * A form render element that binds to a data source and holds form attributes, several of which
 * have fallback values. During refresh it brackets its children with form-rendering state on the
 * rendering context. BeginRefresh starts form rendering and installs the session's form container
 * for this name and binding, and EndRefresh ends form rendering and clears the container again.
 * CompileI sets IgnoreBinding on the compile context while the form compiles, based on whether a
 * binding with an initial value exists. GetDataSourceType turns that binding into a script or a
 * domain for the bound data.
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
using Valdaza.Kernel.Tags.Progs;
using Valdaza.Kernel.Tags.Progs.Scripting;
using System;
using System.ComponentModel;

#endregion

namespace Valdaza.Kernel.Tags.Render {
    #region valdaza_form Class
    public sealed partial class valdaza_form : ValdazaRenderChainedElement, ValdazaBindingContainerObject, ValdazaBindingObject {
        /// <summary>
        /// Typed as UbiExpression. It is set by the Binding setter's cast, by CompileExpression and
        /// by GetDataSourceType, which recompiles it in place.
        /// </summary>
        private UbiExpression _BindingObject;
        /// <summary>
        /// Kept as object because the parse result for defaultAction is never cast.
        /// </summary>
        private object _DefaultActionObject;

        public valdaza_form(object parent) :
            base(FACTORY, parent)
        {
        }

        #region Binding Property
        [Category("Scripting"),
        ]
        public string Binding {
            get { return Format(_BindingObject); }
            set { _BindingObject = (UbiExpression)Parse(value); }
        }

        public string GetBinding(ProgEvalContext evalCtx) {
            return GetStringValue(_BindingObject, evalCtx);
        }
        #endregion

        #region Method Attribute
        [Category("BaseParameter"),
        ]
        public string Method { get; set;}                           

        /// <summary>
        /// An unset method falls back to "POST"; an empty string is returned as it is.
        /// </summary>
        public string GetMethod() {
            if (Method == null) {
                return "POST";
            } else {
                return Method;
            }
        }
        #endregion

        #region Encryption Attribute
        [Category("BaseParameter"),
        ]
        public string Encryption { get; set; }                      

        /// <summary>
        /// Both branches return Encryption, so an unset value stays null.
        /// </summary>
        public string GetEncryption() {
            if (Encryption == null) {
                return null;
            } else {
                return Encryption;
            }
        }
        #endregion

        #region DefaultAction Property
        [Category("Scripting"),
        ]
        public string DefaultAction {
            get { return Format(_DefaultActionObject); }
            set { _DefaultActionObject = Parse(value); }
        }

        public string GetDefaultAction(ProgEvalContext evalCtx) {
            return GetStringValue(_DefaultActionObject, evalCtx);
        }
        #endregion

        #region DisplayMandatory Attribute
        [Category("BaseParameter"),
        ]
        public string DisplayMandatory { get; set; }                        

        public string GetDisplayMandatory() {
            return DisplayMandatory;
        }
        #endregion

        #region ValidateMode Attribute
        [Category("BaseParameter"),
        TypeConverter(typeof(UbiNullEnumConverter)),
        ]
        public ValdazaValidateModeEnum? ValidateMode { get; set; }

        /// <summary>
        /// An unset mode maps to Undefined, so this never returns null despite its nullable type.
        /// </summary>
        public ValdazaValidateModeEnum? GetValidateMode() {
            if (ValidateMode == null)
                return ValdazaValidateModeEnum.Undefined;
            else
                return ValidateMode;
        }
        #endregion

        #region NoAutoFocus Attribute
        [Browsable(false),
         Category("BaseParameter"),
         TypeConverter(typeof(UbiBooleanConverter))
        ]
        public object NoAutoFocus { get; set; }

        /// <summary>
        /// Unset counts as false; any other value is unboxed as a UbiBoolean.
        /// </summary>
        public bool GetNoAutoFocus() {
            if (NoAutoFocus == null) {
                return false;
            }
            return UbiBoolean.Unbox(NoAutoFocus);
        }
        #endregion

        #region NoValdazaField Attribute
        [Browsable(false),
         Category("BaseParameter"),
         TypeConverter(typeof(UbiBooleanConverter))
        ]
        public object NoValdazaField { get; set; }

        public bool GetNoValdazaField() {
            if (NoValdazaField == null) {
                return false;
            }
            return UbiBoolean.Unbox(NoValdazaField);
        }
        #endregion

        #region SecurityToken Attribute
        [Browsable(false),
        ]
        public string SecurityToken { get; set; }                       

        public string GetSecurityToken() {
            return SecurityToken;
        }
        #endregion

        /// <summary>
        /// The base compiles first; then the binding and the default action are replaced by their
        /// compiled forms.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext) {
            base.CompileExpression(compileContext);
            _BindingObject = (UbiExpression)Compile("valdaza_form@binding", _BindingObject, compileContext);
            _DefaultActionObject = Compile("valdaza_form@defaultAction", _DefaultActionObject, compileContext);
        }

        /// <summary>
        /// Short-circuit &amp;&amp;: a false result from the base or from the binding skips the
        /// remaining expressions.
        /// </summary>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter) {
            return base.PropagateOperationToExpression(operation, parameter) &&
                operation.ApplyTo(GetExpression(_BindingObject), parameter) &&
                operation.ApplyTo(GetExpression(_DefaultActionObject), parameter);
        }

        /// <summary>
        /// Pure pass-through; forms act at refresh time, not here.
        /// </summary>
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange) {
            return base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);
        }

        public override ValdazaRenderResult EndRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer) {
            return base.EndRender(ctx, elm, hostControl, parentHostContainer);
        }

        /// <summary>
        /// Form rendering starts before the base refresh so child fields refresh inside this form's
        /// context; the base form container is installed when the session has one for this name and
        /// binding, which a bound form always has.
        /// </summary>
        public override ValdazaRenderElement BeginRefresh(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh) {
            ProgEvalContext evalCtx = ctx.EvalContext;
            ctx.StartFormRendering(this);
            // The lookup key is the evaluated name or id plus the stored binding expression. A
            // null result leaves the base form container as it was.
            BaseFormContainer baseFormContainer = ctx.Session.GetFormContainer(GetNameOrId(evalCtx), _BindingObject);
            if (baseFormContainer != null) {
                ctx.SetBaseFormContainer(baseFormContainer);
            }
            return base.BeginRefresh(ctx, elm, hostControl, parentHostContainer, firstRefresh);
        }

        public override ValdazaRenderElement EndRefresh(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh) {
            ProgEvalContext evalCtx = ctx.EvalContext;
            // The base refresh runs first, so the children finish while the form is still being
            // rendered; form rendering ends only afterward.
            ValdazaRenderElement valdazaRenderElement = base.EndRefresh(ctx, elm, hostControl, parentHostContainer, firstRefresh);
            ctx.EndFormRendering();
            // The lookup is repeated with the same key. The container is cleared only when one is
            // found, so a form without one leaves any existing base container untouched.
            if (ctx.Session.GetFormContainer(GetNameOrId(evalCtx), _BindingObject) != null) {
                ctx.SetBaseFormContainer(null);
            }
            return valdazaRenderElement;
        }

        /// <summary>
        /// IgnoreBinding is true when there is no binding or its initial value is null, for example
        /// when the binding attribute is absent. After the base compile it is set to false,
        /// whatever it held before this call.
        /// </summary>
        public override void CompileI(ProgCompileContext compileContext, bool ignoreChild) {
            if ((_BindingObject == null) || (GetInitialValue(_BindingObject) == null)) {
                compileContext.IgnoreBinding = true;
            }
            else {
                compileContext.IgnoreBinding = false;
            }
            base.CompileI(compileContext, ignoreChild);
            compileContext.IgnoreBinding = false;
        }

        /// <summary>
        /// Resolves the type of the bound data. Returns a script for script bindings, the compiled
        /// prog's script when the binding names an ValdazaProg resource, null for other resources or no
        /// binding, and otherwise the expression's domain.
        /// </summary>
        public override object GetDataSourceType(ProgCompileContext cCtx) {
            // Without a binding, or with a binding whose initial value is null, the method skips
            // straight to returning null.
            if ((_BindingObject != null) && (GetInitialValue(_BindingObject) != null)) {
                object obj;
                // The compiled binding is stored back in the field, so later reads see the
                // compiled form.
                _BindingObject = (UbiExpression)Compile("valdaza_form@binding", _BindingObject, cCtx);
                UbiExpression exp = GetExpression(_BindingObject);
                if (exp is Progs.Scripting.Script) {
                    return exp;
                }
                if (exp is UbiValdazaResourceExpression) {
                    UbiValdazaResourceExpression be = (UbiValdazaResourceExpression) exp;
                    // An exact type comparison, so only a domain whose type is ValdazaProg.Factory
                    // itself matches.
                    if (be.Domain.GetType() == typeof(ValdazaProg.Factory)) {
                        ValdazaProg prog = (ValdazaProg) be.GetCompileValue(cCtx);
                        ((ValdazaElement) prog).Compile(cCtx, false);
                        return prog.Script;
                    }
                    return null;
                }
                if (exp != null) {
                    obj = exp.Domain;
                }
                else {
                    obj = null;
                }
                // A null expression leaves obj null, which is not a UbiDomain and so reaches this
                // throw.
                if (!(obj is UbiDomain)) {
                    throw new UbiException("datasourceType neither resolve to UbiExpression or UbiDomain");
                }
                return ((UbiDomain) obj);
            }
            return null;
        }


        #region interface ValdazaBindingContainerObject
        /// <summary>
        /// Exposes the stored binding field as it is, compiled or not.
        /// </summary>
        public object BindingObject { get { return _BindingObject; } }

        #region GetReadOnly
        public bool GetReadOnly(ProgEvalContext evalCtx) {
            // Always false; the form itself is never reported as read-only.
            return false;
        }
        #endregion //GetReadOnly

        #region GetPrompt
        public string GetPrompt(ProgEvalContext evalCtx) {
            // The prompt is the evaluated name or id, the same value used as the form container
            // key.
            return GetNameOrId(evalCtx);
        }
        #endregion //GetPrompt
        #endregion
    }
    #endregion
}
