/*
 * Compiles expression strings against a ProgCompileContext and extends the base compiler's name
 * and call resolution. Variable reads and global method calls are tried against the chain of this
 * types held by the context. If that fails, they go to the registered compile-context extenders or
 * to the base fallbacks. When nothing matches, they throw a localized UbiException that names the
 * missing symbol. Property reads and method calls on an explicit target consult the extenders
 * first and fall back to the base compiler.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.Globalization;

namespace Valdaza.Kernel.Core.Compiler;

public sealed class UbiValdazaExpressionCompiler : UbiJavaExpressionCompiler
{

    public static int SUB_CONTEXT_NORMAL = 0;
    public static int SUB_CONTEXT_THIS = 1;
    public static int SUB_CONTEXT_SUPER = 2;
    public static int SUB_CONTEXT_FQ = 3;
    public static int SUB_CONTEXT_JAVA = 4;

    public UbiValdazaExpressionCompiler() : base(null)
    {
    }

    public UbiDomain ResolveType(string name)
    {
        return CompileDomain(name);
    }

    public UbiExpression MakeAssignable(UbiExpression target, UbiExpression source)
    {
        return target.Domain.MakeAssignableExpression(source);
    }

    /// <summary>
    /// A parse failure is rethrown with a sample of the expression and the current this value, so
    /// the message shows which binding failed.
    /// </summary>
    public UbiExpression Compile(ProgCompileContext compileContext, string expression)
    {
        try
        {
            return ParseExpression(compileContext, expression, null);
        }
        catch (UbiException e)
        {
            object thisKey = null;
            if (compileContext != null && compileContext.ThisInfoAcc != null)
            {
                thisKey = compileContext.ThisInfoAcc.Value;
            }
            throw new UbiException(e,
                EngineLocalizedStringsBase.ERR_COMPILING_EXPRESSION + UbiString.GlobalSample(expression, 120) + " (thisKey=" + thisKey + ")");
        }
    }

    /// <summary>
    /// Resolution order is a method on each this domain from ThisInfoAcc up through its parents,
    /// then each extender, then TryMakeGlobalMethodCall; the first non-null result wins, otherwise
    /// the method throws.
    /// </summary>
    public override UbiExpression MakeGlobalMethodCall(UbiCompilationContext compileContext, string methodName, UbiExpression[] args)
    {
        var pCompileContext = (ProgCompileContext)compileContext;
        ProgCompileContext.ThisInfo thisInfo = null;
        if (pCompileContext != null)
        {
            thisInfo = pCompileContext.ThisInfoAcc;
        }
        // Only this entries that hold a UbiDomain are tried; entries with other values are passed
        // over.
        for (var ti = thisInfo; ti != null; ti = ti.Parent)
        {
            object value = ti.Value;
            if (value is UbiDomain)
            {
                var nThis = new UbiThisExpression((UbiDomain)value);
                var ret = base.MakeMethodCall(compileContext, nThis, methodName, args);
                if (ret != null)
                {
                    return ret;
                }
            }
        }

        // A null compile context skips the extender step.
        var compileContextExtendersEnumerator = pCompileContext != null ? pCompileContext.CompileContextExtendersEnumerator : null;
        while (compileContextExtendersEnumerator != null && compileContextExtendersEnumerator.MoveNext())
        {
            var expression = ((ICompileContextExtender)compileContextExtendersEnumerator.Current).MakeGlobalMethodCall(compileContext, methodName, args);
            if (expression != null)
            {
                return expression;
            }
        }

        var ret2 = TryMakeGlobalMethodCall(compileContext, methodName, args);
        if (ret2 != null)
        {
            return ret2;
        }
        throw new UbiException(UbiString.Format(EngineLocalizedStringsBase.ERR_NO_GLOBAL_METHOD_CALL, methodName));
    }


    /// <summary>
    /// Resolution order is ResolveName, then the current this object if it implements IResolve,
    /// then a property on each this domain up the parent chain, then TryMakeVariableGet, and
    /// finally ResolveName again on the capitalized name.
    /// </summary>
    public override UbiExpression MakeVariableGet(UbiCompilationContext compileContext, string variableName)
    {
        var pCompileContext = (ProgCompileContext)compileContext;
        ProgCompileContext.ThisInfo thisInfo = null;
        if (pCompileContext != null)
        {
            thisInfo = pCompileContext.ThisInfoAcc;
        }
        var resolution = ResolveName(compileContext, variableName);
        if (resolution is UbiExpression)
        {
            return (UbiExpression)resolution;
        }

        // Only the innermost this entry is asked through IResolve; parent entries are reached only
        // through their domains below.
        if (thisInfo != null && thisInfo.Value is IResolve)
        {
            var expression = ((IResolve)thisInfo.Value).ResolveName(variableName);
            if (expression != null)
            {
                return expression;
            }
        }

        object value = null;
        for (var ti = thisInfo; ti != null; ti = ti.Parent)
        {
            value = ti.Value;
            if (value is UbiDomain)
            {
                var nThis = new UbiThisExpression((UbiDomain)value);
                var ret = base.MakePropertyGet(compileContext, nThis, variableName);
                if (ret != null)
                {
                    return ret;
                }
            }
        }

        var ret2 = TryMakeVariableGet(compileContext, variableName, false);
        if (ret2 != null)
        {
            return ret2;
        }

        // A name starting with a letter gets one more try, under the name that
        // UbiString.Capitalize produces.
        if (Char.IsLetter(variableName[0]))
        {
            var alternateName = Char.IsLetter(variableName[0])
                ? UbiString.Capitalize(variableName)
                : UbiString.Decapitalize(variableName);
            var alternateResolution = ResolveName(compileContext, alternateName);
            if (alternateResolution is UbiExpression)
            {
                return (UbiExpression)alternateResolution;
            }
        }

        // The error message reports the innermost this value, or null when there is none.
        value = null;
        if (thisInfo != null)
        {
            value = thisInfo.Value;
        }
        throw new UbiException(UbiString.Format(EngineLocalizedStringsBase.ERR_NO_VARIABLE_IN_CONTEXT, variableName, value));
    }

    /// <summary>
    /// Extenders get the first chance to build the call; the base compiler handles it only when
    /// every extender returns null or there is no compile context.
    /// </summary>
    public override UbiExpression MakeMethodCall(UbiCompilationContext compileContext, UbiExpression target, string name, UbiExpression[] args)
    {
        var pCompileContext = (ProgCompileContext)compileContext;
        if (pCompileContext != null)
        {
            var compileContextExtendersEnumerator = pCompileContext.CompileContextExtendersEnumerator;
            if (compileContextExtendersEnumerator != null)
            {
                while (compileContextExtendersEnumerator.MoveNext())
                {
                    var expression = ((ICompileContextExtender)compileContextExtendersEnumerator.Current).MakeMethodCall(compileContext, target, name, args);
                    if (expression != null)
                    {
                        return expression;
                    }
                }
            }
        }

        return base.MakeMethodCall(compileContext, target, name, args);
    }

    /// <summary>
    /// Uses the same extender-first order as MakeMethodCall, for property reads on a target.
    /// </summary>
    public override UbiExpression MakePropertyGet(UbiCompilationContext compileContext, UbiExpression target, string name)
    {
        var pCompileContext = (ProgCompileContext)compileContext;
        if (pCompileContext != null)
        {
            var compileContextExtendersEnumerator = pCompileContext.CompileContextExtendersEnumerator;
            if (compileContextExtendersEnumerator != null)
            {
                while (compileContextExtendersEnumerator.MoveNext())
                {
                    var expression = ((ICompileContextExtender)compileContextExtendersEnumerator.Current).MakePropertyGet(compileContext, target, name);
                    if (expression != null)
                    {
                        return expression;
                    }
                }
            }
        }

        return base.MakePropertyGet(compileContext, target, name);
    }

    /// <summary>
    /// A null object gives null rather than a domain.
    /// </summary>
    public UbiDomain GetObjectType(object obj)
    {
        return obj != null ? UbiDomain.ForType(obj.GetType()) : null;
    }

}
