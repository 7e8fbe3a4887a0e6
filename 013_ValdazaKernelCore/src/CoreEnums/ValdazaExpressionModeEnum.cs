namespace Valdaza.Kernel.Core.CoreEnums
{
    /// <summary>
    /// Whether and how a tag property accepts expressions. UbiValdazaProperty stores the value
    /// directly for None; any other mode keeps the source text through the element's
    /// get_/set_ accessors. MaybeIgnoreValdazaProg strips a "valdaza-prog:" prefix; Must turns a
    /// plain literal into an expression. The other names are the kinds the tags declare.
    /// </summary>
    public enum ValdazaExpressionModeEnum
    {
        None,
        Must,
        MaybeIgnoreValdazaProg,
        Bindable,
        ONLY_EXPRESSION,
        COMPILED_EXPRESSION,
        Compile_Code,
        REQUIRED,
        EXECUTABLE,
        TEMPLATE_COMPUTED,
        METHOD_OR_PROG_PROPERTY,
        METHOD,
        ACTION,
        AllowExpression,
        Any,
        BOTH,
        BindToWrite,
        Compiled,
        EVALUATE,
        Expression,
        Full,
        Include,
        MIXED,
        MandatoryExpression,
        NonUpdatable,
        OnlyExpression,
        OptionalExpression,
        Pattern,
        PropExpression,
        RequireExpression,
        SGXDYNAMIC,
        Script,
        Scriptable,
        TEXT,
        Text,
        ValdazaExpressionValue,
        XExpression,
        bindable,
        function,
        scriptable,
        valdazaEditExpressionMode,
        value
    }
}
