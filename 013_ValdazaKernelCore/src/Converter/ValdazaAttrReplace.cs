//--------------------------------------------------------------------------
// File:    ValdazaAttrReplace.cs
// Content:	convert attribute XML element
// Date:	4.03.02
//--------------------------------------------------------------------------
namespace Valdaza.Kernel.Core.Converter
{
/// <summary>
/// <code>ValdazaAttrReplace</code> clas help for conversion of attribute values of an XML element
/// </summary>
public class ValdazaAttrReplace
{
	
	

	/// <summary>
	/// Initialize new <code>ValdazaAttrReplace</code> instance
	/// </summary>
	/// <param name="newAttributeName">attribute name</param>
	/// <param name="newAttributeValue">attribute value</param>
	public ValdazaAttrReplace(string newAttributeName, object newAttributeValue)
	{
		// A null name means the attribute is removed. A null value means the original value is
		// kept.
		Name = newAttributeName;
		Value = newAttributeValue;
	}

	/// <summary>
	/// Attribute name
	/// </summary>
	public string Name { get; }

	/// <summary>
	/// Attribute value
	/// </summary>
	public object Value { get; }
}
}
