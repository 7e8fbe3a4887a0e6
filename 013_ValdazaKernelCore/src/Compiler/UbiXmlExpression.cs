/*
 * Read-only expression that evaluates to a named attribute of an XmlElement this object, typed as
 * a string; XmlElement.GetAttribute returns an empty string when the attribute is absent.
 */
using System.Xml;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Core.Compiler;

public sealed class UbiXmlExpression : UbiExpression
{

    private readonly string _elmName;

    public UbiXmlExpression(string elmName)
    {
        _elmName = elmName;
    }

    public override UbiDomain ThisDomain
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Formats as the stored name in angle brackets, e.g. &lt;price&gt;.
    /// </summary>
    public override string Format(bool exact)
    {
        return "<" + _elmName + ">";
    }

    /// <summary>
    /// A null this object yields null, and a this object that is not an XmlElement throws.
    /// </summary>
    protected internal override object GetValue(SbfContext context, object thisObj)
    {
        if (thisObj == null)
        {
            return null;
        }
        var element = thisObj as XmlElement;
        if (!(element is XmlElement))
        {
            throw new UbiException("UbiXmlExpression can only be evaluate on XmlElement object !!");
        }
        return (element).GetAttribute(_elmName);
    }

    /// <summary>
    /// Assignment is not supported, so every call throws.
    /// </summary>
    protected internal override void SetValue(SbfContext context, object thisObj, object val)
    {
        throw new UbiException("invalid call to assign");
    }

    public override UbiDomain Domain
    {
        get
        {
            return UbiString.DefaultDomain;
        }
    }
}
