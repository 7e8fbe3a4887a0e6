/*
 * Gates an element's rendering behind a run-time condition, a compile condition, a design-time
 * override and a device visibility list. Property setters parse strings into expressions,
 * CompileExpression swaps in their compiled forms, and GetConditionResult evaluates them against a
 * RenderingContext. The editable-output and design-mode branches check the design-time value
 * first, and the hidden flag can force display when that value is null. The nested Factory
 * declares the four properties and reports itself abstract, so it never creates instances.
 */
using System;
using System.ComponentModel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Desktop.Design;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;
using Sage.Shared.Core;

namespace Valdaza.Kernel.Core.CoreElements {
	public abstract class ValdazaConditionalElement : ValdazaElement {
        private UbiExpression _condition = null;
        private UbiExpression _compileCondition = null;
		private object _designTimeCondition = null;

        /// <summary>
        /// Outside editable output and design mode the result is Condition AND CompileCondition. In
        /// those two modes a design-time keyword can override both. For example, in editable output
        /// "false" hides the element even when Condition is true, but in design mode "false" is not
        /// a keyword and both expressions are evaluated. Every branch is finally ANDed with
        /// CalcVis.
        /// </summary>
        public virtual bool GetConditionResult(RenderingContext ctx)
        {
            bool b = false;
            ProgEvalContext evalCtx = ctx.EvalContext;
            if (ctx.IsOutputEditable())
            {
                string dtCondition = GetDesignTimeCondition(evalCtx);
                if (dtCondition == null)
                {
                    b = (GetCondition(evalCtx) && GetCompileCondition(evalCtx));
                    // With no design-time value, HiddenFlag forces the element to show even when
                    // its conditions evaluate to false.
                    if (ctx.HiddenFlag)
                    {
                        b = true;
                    }
                }
                else
                {
                    // Editable output accepts four keywords: "true" and "always" show the element,
                    // "false" and "never" hide it. Matching is case-sensitive, and any other
                    // string falls back to evaluating both conditions.
                    if (dtCondition.Equals("true"))
                    {
                        b = true;
                    }
                    else if (dtCondition.Equals("false"))
                    {
                        b = false;
                    }
                    else if (dtCondition.Equals("always"))
                    {
                        b = true;
                    }
                    else if (dtCondition.Equals("never"))
                    {
                        b = false;
                    }
                    else
                    {
                        b = (GetCondition(evalCtx) && GetCompileCondition(evalCtx));
                    }
                }

            }
            else if (ctx.IsDesignMode())
            {
                string dtCondition = GetDesignTimeCondition(evalCtx);
                if (dtCondition == null)
                {
                    b = (GetCondition(evalCtx) && GetCompileCondition(evalCtx));
                    if (ctx.HiddenFlag)
                    {
                        b = true;
                    }
                }
                else
                {
                    // Design mode recognises only "always" and "never". Note that HiddenFlag is
                    // not consulted on this branch.
                    if (dtCondition.Equals("always"))
                    {
                        b = true;
                    }
                    else if (dtCondition.Equals("never"))
                    {
                        b = false;
                    }
                    else
                    {
                        b = (GetCondition(evalCtx) && GetCompileCondition(evalCtx));
                    }
                }

            }
            else
            {
                b = (GetCondition(evalCtx) && GetCompileCondition(evalCtx));
            }

            return b && CalcVis(ctx);
        }

        /// <summary>
        /// Only an exclusion changes the result, because every other path returns true. For
        /// example, DeviceVis "+all,-Phone" with device "phone" lowercases to "+all,-phone" and
        /// returns false. Matching is a substring search, not a token comparison. Each call also
        /// overwrites DeviceVis with its lowercased form.
        /// </summary>
        private bool CalcVis(RenderingContext ctx)
        {
            if (DeviceVis == null)
                return true;

            // Récupérer la liste
            DeviceVis = DeviceVis.ToLower();

            // Regarder la méthode
            if (DeviceVis.IndexOf("-" + ctx.DeviceName.ToLower()) >= 0)
            {
                return false;
            }

            if (DeviceVis.IndexOf("+all") >= 0)
            {
                return true;
            }

            if (DeviceVis.IndexOf("+" + ctx.DeviceName.ToLower()) >= 0)
            {
                return true;
            }

            return true;
        }

        public bool ConditionAtb
        {
            // The bool becomes "True" or "False" and is parsed as the Condition expression.
            set { Condition = value.ToString() ?? ""; }
        }

        public ValdazaConditionalElement(Factory factory, object parent) : base(factory, parent) { }

        #region Properties
        [Category("Scripting")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public string Condition {
            // Format turns the stored expression back into text. The setter's cast throws if Parse
            // returns a non-null object that is not a UbiExpression.
            get { return (string) Format(_condition); }
            set { _condition = (UbiExpression) Parse(value); }
        }

        public bool GetCondition(ProgEvalContext evalCtx) {
            // An unset condition counts as true, so it never hides the element.
            if(_condition == null) {
                return true;
            }
            else {
			    return (bool) GetBooleanValue(_condition, evalCtx);
            }
        }
        
        [Category("Scripting")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public string CompileCondition {
            // Stored, compiled and formatted the same way as Condition, but evaluated separately
            // and ANDed with it.
            get { return (string) Format(_compileCondition); }
            set { _compileCondition = (UbiExpression) Parse(value); }
        }
        
        public bool GetCompileCondition(ProgEvalContext evalCtx) {
            if(_compileCondition == null) {
                return true;
            }
            else {
			    return (bool) GetBooleanValue(_compileCondition, evalCtx);
            }
        }
        
        [Browsable(false)]
        [ReadOnly(true)]
        [Category("Scripting")]
        public string DesignTimeCondition {
            get { return (string) Format(_designTimeCondition); }
            // Kept as a plain object rather than a UbiExpression, because it is read back as a
            // string through GetStringValue, not as a boolean.
            set { _designTimeCondition = Parse(value); }
        }
        
        public string GetDesignTimeCondition(ProgEvalContext evalCtx) {
			return (string) GetStringValue(_designTimeCondition, evalCtx);
        }

        [Browsable(false)]
        [ReadOnly(true)]
        [Category("Scripting")]
        public string DeviceVis { get; set; }

        public string GetDeviceVis()
        {
            return DeviceVis;
        }

        #endregion

        /// <summary>
        /// The base members are compiled first. Each parsed expression is then replaced by its
        /// compiled result under a distinct key.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext) {
            base.CompileExpression(compileContext);
            _condition = (UbiExpression) Compile("ValdazaConditionalElement@condition", _condition, compileContext);
            _compileCondition = (UbiExpression) Compile("ValdazaConditionalElement@compileCondition", _compileCondition, compileContext);
            _designTimeCondition = Compile("ValdazaConditionalElement@designTimeCondition", _designTimeCondition, compileContext);
        }
        
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter) {
            // Because && short-circuits, once the base call or an earlier ApplyTo returns false,
            // the remaining expressions are not visited.
            return (base.PropagateOperationToExpression(operation, parameter)
             && operation.ApplyTo(GetExpression(_condition), parameter)
             && operation.ApplyTo(GetExpression(_compileCondition), parameter)
             && operation.ApplyTo(GetExpression(_designTimeCondition), parameter)
             );
        }

		/// <summary>
		/// Built with an empty tag name and prefix, which suits an abstract type that is never
		/// instantiated.
		/// </summary>
		public static ValdazaConditionalElement.Factory FACTORY = new ValdazaConditionalElement.Factory("ValdazaConditionalElement", "", "", typeof(ValdazaConditionalElement));
		
		[GlobalizedObject("Valdaza.Kernel.Core.CoreStrings.ValdazaCoreStringsBase")] 
		public class Factory : ValdazaElement.Factory {
	        public readonly UbiValdazaProperty ConditionProperty;
	        public readonly UbiValdazaProperty CompileConditionProperty;
	        public readonly UbiValdazaProperty DesignTimeConditionProperty;
            public readonly UbiValdazaProperty DeviceVisProperty;

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp) {
                // Condition and compileCondition accept METHOD_OR_PROG_PROPERTY mode,
                // designTimeCondition accepts only METHOD, and deviceVis is given no expression
                // mode.
                this.ConditionProperty = new UbiValdazaProperty(this, "condition", "condition", UbiString.DefaultDomain, ValdazaExpressionModeEnum.METHOD_OR_PROG_PROPERTY);
                this.CompileConditionProperty = new UbiValdazaProperty(this, "compileCondition", "compileCondition", UbiString.DefaultDomain, ValdazaExpressionModeEnum.METHOD_OR_PROG_PROPERTY);
                this.DesignTimeConditionProperty = new UbiValdazaProperty(this, "designTimeCondition", "designTimeCondition", UbiString.DefaultDomain, ValdazaExpressionModeEnum.METHOD);
                this.DeviceVisProperty = new UbiValdazaProperty(this, "deviceVis", "deviceVis", UbiString.DefaultDomain);
            }

			public override bool IsAbstract {
				get { return true; }
			}
			public override bool IsEditEnabled {
				get { return false; }
			}

			public override UbiSerializableObject CreateObject(object parent) {
				// Always throws, in line with IsAbstract returning true.
				throw new UbiException(" class");
			}
		}

	}

}
