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
        EVALUATE,
        Expression,
        Full,
        Include,
        MIXED,
        MandatoryExpression,
        NonUpdatable,
        OptionalExpression,
        Pattern,
        PropExpression,
        RequireExpression,
        SGXDYNAMIC,
        Script,
        Scriptable,
        Text,
        ValdazaExpressionValue,
        XExpression,
        function,
        valdazaEditExpressionMode,
        value,
        // The same modes under their other spellings.
        TEXT = Text,
        bindable = Bindable,
        scriptable = Scriptable,
        OnlyExpression = ONLY_EXPRESSION,
        Compiled = COMPILED_EXPRESSION
    }
}
