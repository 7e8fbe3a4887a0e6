/*
 * Represents a property tag that becomes a Property member of a compiled script. BuildMember reads
 * the property type text, the value expression, the scope (defaulting to Local) and the readOnly
 * flag (defaulting to false), builds a Property from them, and adds it to the script under the
 * element's identifier. Any failure is rethrown as a compile-property error naming the property.
 * The nested Factory defines the value, propertyType, scope and readOnly properties, and FACTORY
 * is shared by every instance.
 */
using System;
using System.ComponentModel;

using Valdera.Desktop.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Variable;
using Valdaza.Kernel.Tags.Progs.Scripting;
using Valdaza.Kernel.Tools.Error;

namespace Valdaza.Kernel.Tags.Progs
{   
    public sealed class ValdazaProperty : ValdazaMember
    {
        public override void BuildMember(Scripting.Script script, ProgCompileContext context)
        {
            string name = Identifier;
            try
            {
                // PropertyType is read with a null evaluation context. ReadOnly is converted from
                // its string form to a boolean here, with false used as the default.
                Property prop = new Property(this, script, context, name, GetStringValue(PropertyType, null), _value, Scope ?? ValdazaVariableScopeEnum.Local, GetBooleanValue(ReadOnly, null, false));
                // The property is registered under the same identifier that is used to construct
                // it.
                script.AddProperty(name, prop);
            }
            catch (Exception ex)
            {
                // Wraps any construction or registration failure with the compile-property
                // message, the property name and this element's file position.
                throw ErrorHelper.GetValdazaError(ex, EngineLocalizedStringsBase.ERR_COMPILE_PROPERTY + name, FilePosition);
            }
        }

        public ValdazaProperty(object parent) : base(FACTORY, parent)
        {
        }

        public class Factory : ValdazaMember.Factory
        {
            #region Properties Definition

            public readonly UbiValdazaProperty ValueProperty;
            public readonly UbiValdazaProperty PropertyTypeProperty;
            // ReSharper disable once InconsistentNaming
            public readonly UbiValdazaProperty ScopeProperty;
            public readonly UbiValdazaProperty ReadOnlyProperty;
            #endregion

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // Value must be an expression. The param tag's value only allows one.
                ValueProperty = new UbiValdazaProperty(this, "value", "value", UbiString.DefaultDomain,
                    ValdazaExpressionModeEnum.RequireExpression);
                PropertyTypeProperty = new UbiValdazaProperty(this, "propertyType", "type", UbiString.DefaultDomain);
                // ReSharper disable once UseObjectOrCollectionInitializer
                ScopeProperty = new UbiValdazaProperty(this, "scope", "scope", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaVariableScopeEnum), true));
                // readOnly is declared with a string domain. Its boolean meaning is applied only
                // in BuildMember.
                ReadOnlyProperty = new UbiValdazaProperty(this, "readOnly", "readOnly", UbiString.DefaultDomain);


            }

            public override UbiSerializableObject CreateObject(object parent)
            {
                return new ValdazaProperty(parent);
            }
            public override bool IsEditEnabled { get { return false; } }
            public override bool IsAbstract { get { return false; } }
        }

        /// <summary>
        /// Typed as an expression, so the Value setter casts whatever Parse returns.
        /// </summary>
        private UbiExpression _value;

        #region Valdaza properties : value, propertyType

        //
        // value ValdazaBuilder property. 
        //
        // The property's initial value.
        //
        // Name ? "value", "value"
        // Tag ? "valdaza-prog:value", "value"
        // Domain ? UbiString.DefaultDomain

        [ReadOnly(true), Category("Scripting")]
        public string Value
        {
            // Reading Value formats the current expression back to text. After CompileExpression
            // that is the compiled form.
            get { return (Format(_value)); }
            set { _value = (UbiExpression)Parse(value); }
        }

        public string GetValue(ProgEvalContext evalCtx)
        {
            return (GetStringValue(_value, evalCtx));
        }


        //
        // propertyType ValdazaBuilder property. 
        //
        // The value's meta-type
        //
        // Name ? "propertyType", "type"
        // Tag ? "valdaza-prog:propertyType", "type"
        // Domain ? UbiString.DefaultDomain

        [ReadOnly(true), Category("Scripting")]
        public string PropertyType { get; set; }

        public string GetPropertyType()
        {
            return PropertyType;
        }

        //
        // scope ValdazaBuilder property. 
        //
        // Specifies this property's visibility with regard to its accessor.
        //
        // Name ? "scope", "scope"
        // Tag ? "valdaza-prog:scope", "scope"
        // Domain ? UbiCSharpEnum.Domain.MakeDomain(typeof(Valdaza.Kernel.Core.Variable.ValdazaVariableScopeEnum), true)

        [ReadOnly(true), Category("Scripting"), TypeConverter(typeof(UbiNullEnumConverter))]
        public ValdazaVariableScopeEnum? Scope { get; set; }

        public ValdazaVariableScopeEnum? GetScope()
        {
            // A missing scope is reported as Local, the same default BuildMember uses.
            return Scope ?? ValdazaVariableScopeEnum.Local;
        }

        //
        // readOnly ValdazaBuilder property. 
        //
        // Indicates whether it is allowed to modify this property.
        //
        // Name ? "readOnly", "readOnly"
        // Tag ? "valdaza-prog:readOnly", "readOnly"
        // Domain ? UbiString.DefaultDomain

        [ReadOnly(true), Category("Scripting")]
        public string ReadOnly { get; set; }

        public string GetReadOnly()
        {
            return ReadOnly;
        }



        #region ValdazaElement override

        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);
            // Replaces the parsed value with its compiled expression. The result is cast back to
            // UbiExpression.
            _value = (UbiExpression)Compile("ValdazaProperty@value", _value, compileContext);
        }

        #region UbiOperation (experimental)
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // Base propagation runs first. The value expression is visited only if base
            // propagation returns true.
            return (true)
            && base.PropagateOperationToExpression(operation, parameter)
            && operation.ApplyTo(GetExpression(_value), parameter);
        }
        #endregion
        #endregion
        #endregion

        public static Factory FACTORY = new Factory("ValdazaProperty", "property", "valdaza-prog", typeof(ValdazaProperty));
    }
}
