/*
 * Holds the values of one form, keyed by field name, and moves them between an HTTP request and a
 * bound object. The binding passed to the constructor is compiled once into an expression whose
 * value is the bound UbiPropertyContainer. Instance evaluates that expression and creates the
 * object when it is null. InitFromRequest fills the value map, InitToInstance parses each value
 * and assigns it through a compiled expression, ValidateBaseConstraints checks the posted strings,
 * and ResetForm replaces or clears the bound data. All evaluation goes through the shared
 * ProgEvalContext, whose this-stack InitToInstance pushes before its loop and pops after it.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Reflection;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Expression;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tools.Error;

namespace Valdaza.Kernel.Core.Binding;

public sealed class BaseFormContainer
{
    /// <summary>
    /// Maps field names to values: raw strings posted in the request, or values read back from the
    /// instance by GetValue.
    /// </summary>
    private readonly UbiHashtable _values;
    /// <summary>
    /// Compiled expression that yields the bound object; null when the constructor got a null
    /// binding or compilation produced no expression.
    /// </summary>
    private readonly UbiExpression _binding;
    private readonly ProgEvalContext _evalContext;
    private UbiHashtable _alreadyInit;
    private ValdazaConnector _req;

    public BaseFormContainer(ProgEvalContext context, object binding)
    {
        _values = new UbiHashtable();
        _alreadyInit = new UbiHashtable();
        _evalContext = context;
        // Compiling the binding reads _evalContext, so the context must be assigned before this
        // call.
        _binding = _compileBinding(binding);
    }

    public void InitFromRequest(ValdazaConnector req)
    {
        _req = req;
        NameValueCollection col = null;
        col = req.FormValues;
        if (col != null)
        {
            _initFromCollection(col);
        }
        // The query string is read after the form values, so a key present in both ends up with
        // the query string value.
        col = req.QueryStringValues;
        if (col != null)
        {
            _initFromCollection(col);
        }
    }

    private void _initFromCollection(NameValueCollection col)
    {
        for (var it = 0; it < col.Count; it++)
        {
            var key = col.GetKey(it);
            // The int indexer of NameValueCollection joins the repeated values of a key with
            // commas.
            var value = col[it];
            if (!_ignoreBinding(key))
            {
                // A later value for the same key overwrites the earlier one, and names rejected by
                // _ignoreBinding never enter the map.
                _values[key] = value;
            }
        }
    }

    private void _initFieldFromInstance(string field, object binding, UbiPropertyContainer instance)
    {
        if (field == null)
        {
            return;
        }
        if (instance == null)
        {
            return;
        }

        // Evaluates the element's binding in the current context; a null result removes the field
        // so the map holds no entry for it.
        var instanceValue = ValdazaElement.GetValue(binding, _evalContext);

        if (instanceValue != null)
        {
            _values[field] = instanceValue;
        }
        else
        {
            _values.Remove(field);
        }
    }

    public void InitToInstance(ValdazaBindingContainerObject bindingObj, UbiErrorContainer formErrors, UbiHashtable formElementMap, UbiHashtable actionThisMap)
    {
        // Reading Instance may create the bound object and assign it when the binding's value is
        // null.
        var instance = Instance;
        if (instance == null)
        {
            return;
        }
        var compileContext = _evalContext.CompileContext;
        using var context = SbfContext.FromExpressionContext(_evalContext);
        _ = context.QueryContext;
        // Makes the instance the this object both for compiling field names and for evaluating
        // them; both stacks are popped again after the loop.
        compileContext.PushThisType(instance);
        _evalContext.PushThis(instance);
        foreach (string field in _values.Keys)
        {
            object binding = null;
            UbiExpression bindingExpression = null;
            var value = (string)_values[field];
            if (_ignoreBinding(field))
            {
                continue;
            }
            if (!instance.IsPropertyEditable(field))
            {
                continue;
            }
            var ffield = field;

            // The script field arrives under a reserved prefixed name: a non-empty value is bound
            // to the property "script", and an empty one is skipped.
            if (ffield.Equals("__valdaza_script"))
            {
                if (value.Length == 0)
                {
                    continue;
                }
                else
                {
                    ffield = "script";
                }
            }
            // Form elements are looked up by the container's hash code joined to the field name,
            // e.g. 12345#amount.
            var elm = (ValdazaElement)formElementMap[bindingObj.GetHashCode() + "#" + ffield];
            // A matching binding element supplies its own expression and can block the assignment
            // by reporting itself read-only.
            if (elm is ValdazaBindingObject)
            {
                var bindingElm = (ValdazaBindingObject)elm;
                if (bindingElm.GetReadOnly(_evalContext))
                {
                    continue;
                }

                binding = bindingElm.BindingObject;
                bindingExpression = ValdazaElement.GetExpression(binding);
            }
            // Without a form element, the field name itself is compiled as an expression on the
            // instance; names that fail to compile are skipped.
            if (binding == null)
            {
                try
                {
                    bindingExpression = compileContext.Compile(ffield);
                }
                catch (Exception)
                {
                    continue;
                }
            }
            if (bindingExpression == null)
            {
                UbiLog.Debug("no binding for field : " + ffield);
            }
            else if (bindingExpression.IsAssignable)
            {
                var targetType = bindingExpression.Domain;
                object thisObject = null;
                // A per-field this object from actionThisMap is pushed for this assignment and
                // popped in the finally block, so the outer this stays balanced even when parsing
                // throws.
                if (actionThisMap != null)
                {
                    thisObject = actionThisMap[ffield];
                    if (thisObject != null)
                    {
                        compileContext.PushThisType(targetType);
                        _evalContext.PushThis(thisObject);
                    }
                }
                try
                {
                    if (value != null)
                    {
                        value = UbiString.TailTrim(value);

                        // When the instance resolves a "Target" other than itself, the target's
                        // value becomes the context passed to EditParse.
                        var queryCtx = instance;
                        if (instance is IResolve)
                        {
                            var resolver = (IResolve)instance;
                            var target = resolver.ResolveName("Target");
                            if (target != resolver && target != null)
                            {
                                queryCtx = (UbiPropertyContainer)target.GetValue(context, null);
                            }
                        }

                        // With a separate target, an empty value becomes null instead of being
                        // parsed; otherwise EditParse converts the string to the target domain and
                        // records problems in formErrors.
                        object obj = queryCtx != instance && value.Length == 0
                            ? null
                            : targetType.EditParse(queryCtx, ffield, value, formErrors);
                        // Skips the assignment when the first part of a composition path is still
                        // null, e.g. "address.city" while address is null.
                        if (!_verifySubObjectNeedAlloc(_evalContext, bindingExpression, _evalContext.ThisObj))
                        {
                            bindingExpression.SetValue(context, _evalContext.ThisObj, obj, false);
                        }
                    }
                }
                finally
                {
                    if (actionThisMap != null && thisObject != null)
                    {
                        _evalContext.PopThis();
                        compileContext.PopThisType();
                    }
                }
            }
        }
        // Matches the two pushes made before the loop.
        _evalContext.PopThis();
        compileContext.PopThisType();
    }

    /// <summary>
    /// Returns true only for a composition expression whose Expression1 evaluates to null on
    /// thisObj; any other expression returns false.
    /// </summary>
    private static bool _verifySubObjectNeedAlloc(ProgEvalContext evalCtx, UbiExpression expression, object thisObj)
    {
        if (!(expression is UbiCompositionExpression))
        {
            return false;
        }
        var cexp = (UbiCompositionExpression)expression;
        using var context = SbfContext.FromExpressionContext(evalCtx);
        return cexp.Expression1.GetValue(context, thisObj) == null;
    }

    /// <summary>
    /// Null and empty names are ignored and "__valdaza_script" is kept. Any other "__valdaza_" name
    /// is ignored, as are names ending in "_x" or "_y". For example "save_x" is ignored and "price"
    /// is kept.
    /// </summary>
    private static bool _ignoreBinding(string field)
    {
        if (field == null)
        {
            return true;
        }
        if (field.Length == 0)
        {
            return true;
        }
        if (field.Equals("__valdaza_script"))
        {
            return false;
        }
        if (field.StartsWith("__valdaza_"))
        {
            return true;
        }
        if (field.EndsWith("_x"))
        {
            return true;
        }
        if (field.EndsWith("_y"))
        {
            return true;
        }
        return false;
    }

    public void ResetForm(UbiErrorContainer formErrors, UbiHashtable formElementMap)
    {
        // The keys are copied before clearing because the IResolve branch still needs the old
        // field names.
        var legacyKeys = new System.Collections.Generic.List<string>();
        foreach (string key in _values.Keys)
        {
            legacyKeys.Add(key);
        }
        _values.Clear();

        // An assignable binding gets a brand-new instance of its declared type, assigned with the
        // initial-assign flag set.
        if (_binding.IsAssignable)
        {
            var bindingType = _binding.Domain.Type;
            if (!typeof(UbiPropertyContainer).IsAssignableFrom(bindingType))
            {
                throw ErrorHelper.GetValdazaError(null, UbiString.Format(EngineLocalizedStringsBase.ERR_INVALID_FORM_BINDING, bindingType.Name));
            }
            var instance = (UbiPropertyContainer)UbiReflect.Instantiate(bindingType);
            using var sbf = SbfContext.FromExpressionContext(_evalContext);
            _binding.SetValue(sbf, null, instance, true);
        }
        else if (_binding is IResolve)
        {
            var res = (IResolve)_binding;
            var context = SbfContext.FromExpressionContext(_evalContext);
            foreach (string legacyKey in legacyKeys)
            {
                var prop = (IProperty)res.ResolveName(legacyKey);
                if (prop != null)
                {
                    prop.SetValue(context,null, null, true);
                    _values.Remove(legacyKey);
                }
            }
        }
    }

    /// <summary>
    /// Returns null for a null binding or for one that yields no expression.
    /// </summary>
    private UbiExpression _compileBinding(object binding)
    {
        if (binding == null)
        {
            return null;
        }

        binding = ValdazaElement.Compile("BaseFormContainer@binding", binding, _evalContext.CompileContext);
        var comp = ValdazaElement.GetExpression(binding);
        if (comp == null)
        {
            return null;
        }

        // A resource expression is evaluated and compiled, then replaced by the resource's
        // resolver, whose properties are initialized from the evaluation context.
        if (comp is UbiValdazaResourceExpression)
        {
            var cc = _evalContext.CompileContext;
            using var context = SbfContext.FromExpressionContext(_evalContext);
            var resource = (ValdazaResource)comp.GetValue(context, null);
            resource.Compile(cc, false);
            var resExpr = resource.Resolver;
            resExpr.SubInitProperties(_evalContext);
            comp = (UbiExpression)resExpr;
        }
        else
        {
            // Any other binding must have a type derived from UbiPropertyContainer; this is
            // checked once, when the binding is compiled.
            var bindingType = comp.Domain.Type;
            if (!typeof(UbiPropertyContainer).IsAssignableFrom(bindingType))
            {
                throw ErrorHelper.GetValdazaError(null, UbiString.Format(EngineLocalizedStringsBase.ERR_INVALID_FORM_BINDING, bindingType.Name));
            }
        }
        return comp;
    }

    /// <summary>
    /// Lists each key/value pair on its own line, then the type name of the bound instance if there
    /// is one.
    /// </summary>
    public string DebugString()
    {
        var buf = new StringBuilder(500);
        foreach (string key in _values.Keys)
        {
            var value = _values[key];
            buf.Append("key/value: ");
            buf.Append(key);
            buf.Append(" / ");
            buf.Append(value);
            buf.Append("\n");
        }

        var instance = Instance;
        if (instance != null)
        {
            buf.Append("\n\ninstance is: ");
            buf.Append(instance.GetType().Name);
            buf.Append("\n");
        }
        return buf.ToString();
    }

    /// <summary>
    /// Refreshes the named field from the instance before reading it, so the result reflects the
    /// bound object rather than the posted string; any failure is rethrown with the field name and
    /// the binding.
    /// </summary>
    public object GetValue(string name, object binding)
    {
        try
        {
            _initFieldFromInstance(name, binding, Instance);
            return _values[name];
        }
        catch (Exception e)
        {
            throw ErrorHelper.GetValdazaError(e, UbiString.Format(EngineLocalizedStringsBase.ERR_GET_FORM_VALUE, name, binding));
        }
    }

    /// <summary>
    /// Evaluates the binding on every read; a null value is replaced by a new instance of the
    /// binding's type, which is assigned back without the initial-assign flag.
    /// </summary>
    public UbiPropertyContainer Instance
    {
        get
        {
            if (_binding == null)
            {
                return null;
            }

            using var context = SbfContext.FromExpressionContext(_evalContext);
            var instance = (UbiPropertyContainer)_binding.GetValue(context, null);
            if (instance == null)
            {
                var bindingType = _binding.Domain.Type;
                if (!typeof(UbiPropertyContainer).IsAssignableFrom(bindingType))
                {
                    throw ErrorHelper.GetValdazaError(null, UbiString.Format(EngineLocalizedStringsBase.ERR_INVALID_FORM_BINDING, bindingType.Name));
                }
                instance = (UbiPropertyContainer)UbiReflect.Instantiate(bindingType);
                _binding.SetValue(context, null, instance, false);
            }
            return instance;
        }
    }

    /// <summary>
    /// Checks each constraint against the posted string and adds at most one error per constraint,
    /// because every failure continues to the next constraint.
    /// </summary>
    public void ValidateBaseConstraints(object evalContext, UbiErrorContainer formErrors, UbiValidateConstraints validateConstraints)
    {
        for (var j = 0; j < validateConstraints.ValidationCount; j++)
        {
            var valElt = validateConstraints.GetValidateElement(j);
            var fieldType = valElt.Type;
            var op = valElt.Operator;
            var valType = valElt.ValidationType;
            var val = valElt.Value;
            var valName = valElt.Name;
            var valMess = valElt.Message;
            var valValue = (string)_values[valName];
            var m = Instance;
            if (fieldType == UbiValidateElement.FieldTypeEnum.Integer)
            {
                // Integer fields reject any value that contains a dot or a comma, before the other
                // checks run.
                if (valValue != null && (valValue.IndexOf(".") >= 0 || valValue.IndexOf(",") >= 0))
                {
                    formErrors.Add(new UbiError(UbiError.SeverityEnum.Error, m, valName, valMess));
                    continue;
                }
            }
            if (valType == UbiValidateElement.ValidationTypeEnum.Mandatory)
            {
                if (valValue == null)
                {
                    formErrors.Add(new UbiError(UbiError.SeverityEnum.Error, m, valName, valMess));
                    continue;
                }
                if (valValue.Length == 0)
                {
                    formErrors.Add(new UbiError(UbiError.SeverityEnum.Error, m, valName, valMess));
                    continue;
                }
            }
            if (valType == UbiValidateElement.ValidationTypeEnum.Length)
            {
                // A missing value counts as length -1, so GreaterOrEqual 0 fails for it while
                // LessThan 5 passes; "hello" against LessOrEqual "10" gives 5 <= 10 and passes.
                var len = -1;
                if (valValue != null)
                {
                    len = valValue.Length;
                }
                if (!_verifyOperator(op, len, UbiInteger.Parse(val)))
                {
                    formErrors.Add(new UbiError(UbiError.SeverityEnum.Error, m, valName, valMess));
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Compares value1 with value2 using the given operator; an operator that matches no branch
    /// returns false, which the caller reports as a failed constraint.
    /// </summary>
    private static bool _verifyOperator(UbiValidateElement.OperatorEnum oper, int value1, int value2)
    {
        if (oper == UbiValidateElement.OperatorEnum.Equal)
        {
            return value1 == value2;
        }
        if (oper == UbiValidateElement.OperatorEnum.LessThan)
        {
            return value1 < value2;
        }
        if (oper == UbiValidateElement.OperatorEnum.LessOrEqual)
        {
            return value1 <= value2;
        }
        if (oper == UbiValidateElement.OperatorEnum.GreaterThan)
        {
            return value1 > value2;
        }
        if (oper == UbiValidateElement.OperatorEnum.GreaterOrEqual)
        {
            return value1 >= value2;
        }
        if (oper == UbiValidateElement.OperatorEnum.NotEqual)
        {
            return value1 != value2;
        }
        return false;
    }
}
