//--------------------------------------------------------------------------
// File:    ValdazaConverterV2toV2b.cs
// Content:	convert from v2 to v2B democonvert service tool
// Date:	4.03.02
//--------------------------------------------------------------------------


using System;
using System.Collections;
using System.Text;
using System.Xml;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdaza.Kernel.Core.CoreInterface;


namespace Valdaza.Kernel.Core.Converter
{
	/// <summary>
	/// <code>ValdazaConverterV2toV2b</code> class implement IXmlConversionHandler for conversion of via elements and tags by using of via ValdazaXmlConverter	component
	/// </summary>
    public class ValdazaConverterV2toV2b : XmlConversionHandler
	{

		#region Construction
		
        /// <summary>
        /// Separate table from the V1 converter, filled on the first construction and then made
        /// read-only.
        /// </summary>
        private static UbiHashtable _attributesDict;
        /// <summary>
		/// Initialize new <code>ValdazaConverterV2toV2b</code> object for conversion of via elements and tags by using of <code>ValdazaXmlConverter</code> component instance
		/// </summary>
		public ValdazaConverterV2toV2b() : base()
		{
			if(_attributesDict == null)
				_fillAttributesDictionary();
		}
		#endregion

		#region V2 to V2B convertation methods
        /// <summary>
		/// Fill attributes dictionary for the V2 to V2B conversion
		/// </summary>
        private void _fillAttributesDictionary()
		{			
			//convert entry attrs
			_attributesDict = new UbiHashtable();
	
			// Same rule set as the V1 to V2 step, so documents pass through this stage with
			// identical attribute rewrites.
			_addTranslation("entry", null, "Value", null, new ValdazaAttrReplace("value", null));
	
			//convert layoutCell attrs
			_addTranslation("layoutCell", "cell", null, "valign", "center", new ValdazaAttrReplace("valign", "middle"));
			_addTranslation("layoutCell", "cell", null, "bordercolor", null, new ValdazaAttrReplace(null, null));
			_addTranslation("layoutCell", "cell", null, "borderDarkColor", null, new ValdazaAttrReplace(null, null));
			_addTranslation("layoutCell", "cell", null, "borderLightColor", null, new ValdazaAttrReplace(null, null));
			_addTranslation("layoutCell", "cell", null, "align", "any", new ValdazaAttrReplace("align", "left"));
			
			//convert layoutTable attrs
			_addTranslation("layoutTable", "table", null, "bordercolor", null, new ValdazaAttrReplace(null, null));
			_addTranslation("layoutTable", "table", null, "borderDarkColor", null, new ValdazaAttrReplace(null, null));
			_addTranslation("layoutTable", "table", null, "borderLightColor", null, new ValdazaAttrReplace(null, null));
			_addTranslation("layoutTable", "table", null, "align", "any", new ValdazaAttrReplace("align", "left"));
			
			//convert style element attrs
			_addTranslation("styleElement", "element", "table", "cellpadding", null, new ValdazaAttrReplace(null, null));
			_addTranslation("styleElement", "element", null, "font-underline", "false", new ValdazaAttrReplace("font-underline", "none"));
			_addTranslation("styleElement", "element", null, "font-underline", "true", new ValdazaAttrReplace("font-underline", "underline"));
			_addTranslation("styleElement", "element", null, "size", null, new ValdazaAttrReplace(null, null));
			_addTranslation("styleElement", "element", null, "underline", "none", new ValdazaAttrReplace("font-underline", "none"));
			_addTranslation("styleElement", "element", null, "xalign", "middle", new ValdazaAttrReplace(null, null));
			_addTranslation("styleElement", "element", null, "cellspacing", null, new ValdazaAttrReplace(null, null));
			_addTranslation("styleElement", "element", null, "cellpadding", null, new ValdazaAttrReplace("padding", null));
			_addTranslation("styleElement", "element", null, "leftmargin", null, new ValdazaAttrReplace("margin-left", null));
			_addTranslation("styleElement", "element", null, "rightmargin", null, new ValdazaAttrReplace("margin-right", null));
			_addTranslation("styleElement", "element", null, "topmargin", null, new ValdazaAttrReplace("margin-top", null));
			_addTranslation("styleElement", "element", null, "bottommargin", null, new ValdazaAttrReplace("margin-bottom", null));
			_addTranslation("styleElement", "element", null, "textcolor", null, new ValdazaAttrReplace("color", null));
			_addTranslation("styleElement", "element", null, "cellpading", null, new ValdazaAttrReplace("padding", null));
			_addTranslation("styleElement", "element", null, "hright", null, new ValdazaAttrReplace("height", null));
			_addTranslation("styleElement", "element", null, "align", "absbottom", new ValdazaAttrReplace("vAlign", "bottom"));
			_addTranslation("styleElement", "element", null, "valign", null, new ValdazaAttrReplace("vAlign", null));
			_addTranslation("styleElement", "element", null, "align", "any", new ValdazaAttrReplace("align", "left"));
			// This key has a null name, so only image elements without a name or id attribute are
			// matched.
			_addTranslation("image", null, "align", "absbottom", new ValdazaAttrReplace("valign", "bottom"));
			
			//DB-1865
			_addTranslation("entry", null, "convertMode", null, new ValdazaAttrReplace(null, null));

			//convert resource element attributes
			_addTranslation("resource", null, null, "sgxstudiohidden", null, new ValdazaAttrReplace("designTimeHidden", null));
			_addTranslation("resource", null, null, "designTimeVisibility", null, new ValdazaAttrReplace("designTimeHidden", null));
			_addTranslation("resource", null, null, "sgxstudiodisplayid", null, new ValdazaAttrReplace("designTimeDisplayId", null));
			_addTranslation("resource", null, null, "valdazaStudioDisplayMode", null, new ValdazaAttrReplace("designTimeDisplayMode", null));
			_addTranslation("resource", null, null, "valdazaStudioApplyFilter", null, new ValdazaAttrReplace("designTimeApplyFilter", null));

			// vd-281
			_addTranslation("resource", null, null, "valdazaStudioPreExec", null, new ValdazaAttrReplace("designTimePreExec", null));
			_addTranslation("resource", null, null, "defaultStudioGroup", null, new ValdazaAttrReplace("designDefaultGroup", null));

			_addTranslation("dictionary", null, null, "sgxstudiotype", null, new ValdazaAttrReplace("designTimeDictionaryType", null));
			_addTranslation("dictionary", null, null, "sgxstudiogridheight", null, new ValdazaAttrReplace("designTimeDictionaryGridHeight", null));

			// The table is frozen after filling, so later code can only read it.
			_attributesDict.SetReadOnly();
		}

		
		/// <summary>
		/// <code>ValdazaConverterV2toV2b</code> calculate hash key for dictionary by element type, name, attribute name and attribute value
		/// </summary>
		/// <param name="elementType">element type</param>
		/// <param name="elementName">element name</param>
		/// <param name="attrName">attribute name</param>
		/// <param name="attrVal">attribute value</param>
		/// <returns>Calculated hash key</returns>
		private static string _calculateHashKey(string elementType, string elementName, string attrName,
		                                        string attrVal)
		{
			// Key form is "type#name#attr#value#", all lowercased. Null parts give empty slots,
			// e.g. "table##align#any#".
			StringBuilder hashKey = new StringBuilder(100);
			
			if (elementType != null)
				elementType = elementType.ToLower();
					
			if (elementName != null)
				elementName = elementName.ToLower();
					
			if (attrName != null)
				attrName = attrName.ToLower();
					
			if (attrVal != null)
				attrVal = attrVal.ToLower();
					
			hashKey.Append(elementType);
			hashKey.Append("#");
			hashKey.Append(elementName);
			hashKey.Append("#");
			hashKey.Append(attrName);
			hashKey.Append("#");
			hashKey.Append(attrVal);
			hashKey.Append("#");
				
			return hashKey.ToString();
		}

		
		/// <summary>
		/// <code>ValdazaConverterV2toV2b</code> internal method used to add convers in the conversion dictionary
		/// </summary>
		/// <param name="elementType">element type for which attribute</param>
		/// <param name="elementName">element instance name (default: null)</param>
		/// <param name="attrName">name of the attribute to convert</param>
		/// <param name="attrVal">the value of the atribute  element</param>
		/// <param name="obj">ValdazaAttrReplace object that contain	a replace information for attributes and values</param>
		private static void _addTranslation(string elementType, string elementAlias, string elementName,
		                                    string attrName, string attrVal, Object obj)
		{
			// "resource" expands to each resource element type, and a second rule on the same
			// attribute would throw on a duplicate key.
			if (elementType.Equals("resource"))
			{
                _attributesDict.Add(_calculateHashKey("style", elementName, attrName, attrVal), obj);
                _attributesDict.Add(_calculateHashKey("dictionary", elementName, attrName, attrVal), obj);
                _attributesDict.Add(_calculateHashKey("page", elementName, attrName, attrVal), obj);
                _attributesDict.Add(_calculateHashKey("prog", elementName, attrName, attrVal), obj);
                _attributesDict.Add(_calculateHashKey("list", elementName, attrName, attrVal), obj);
                _attributesDict.Add(_calculateHashKey("layout", elementName, attrName, attrVal), obj);
                _attributesDict.Add(_calculateHashKey("menu", elementName, attrName, attrVal), obj);
                _attributesDict.Add(_calculateHashKey("script", elementName, attrName, attrVal), obj);
			}
			else
			{
                _attributesDict.Add(_calculateHashKey(elementType, elementName, attrName, attrVal), obj);
                _attributesDict.Add(_calculateHashKey(elementAlias, elementName, attrName, attrVal), obj);
			}
		}

        /// <summary>
        /// <code>ValdazaConverterV2toV2b</code> internal method used to add convers in the conversion dictionary
        /// </summary>
        /// <param name="elementType">element type for which attribute</param>
        /// <param name="elementName">element instance name (default: null)</param>
        /// <param name="attrName">name of the attribute to convert</param>
        /// <param name="attrVal">the value of the atribute  element</param>
        /// <param name="obj">ValdazaAttrReplace object that contain a replace information for attributes and values</param>
        private static void _addTranslation(string elementType, string elementName, string attrName, string attrVal,
                                            Object obj)
        {
            _attributesDict.Add(_calculateHashKey(elementType, elementName, attrName, attrVal), obj);
        }

		
		/// <summary>
		/// Applies the most specific matching rule to a single attribute. It removes the attribute,
		/// sets its value, or renames it while keeping the value.
		/// </summary>
		private static void _proceed(XmlElement element, string elementName, string attrName, string attrValue,
		                             string resourceType)
		{
			ValdazaAttrReplace attrReplace = null;
			if (attrValue == null)
				element.RemoveAttribute(attrName);
				
			string mapElementKey = null;
			
			//3 incoming parameters				
			mapElementKey = _calculateHashKey(resourceType, elementName, attrName, attrValue);//search for: 'element_name#attribute_name#attribute_value
			// Lookup order: name plus value, name only, value only, then the attribute alone. The
			// first match wins.
			attrReplace = (ValdazaAttrReplace) _attributesDict[mapElementKey];
			if (attrReplace == null)
			{
				//2 incoming parameters					
				//search for: 'element_name#attribute_name#*'
				mapElementKey = _calculateHashKey(resourceType, elementName, attrName, null);
				attrReplace = (ValdazaAttrReplace) _attributesDict[mapElementKey];
			}

			if (attrReplace == null)
			{
				//2 incoming parameters						
				//search for: 'element_type#*#attribute_name#attribute_value
				mapElementKey = _calculateHashKey(resourceType, null, attrName, attrValue);
				attrReplace = (ValdazaAttrReplace) _attributesDict[mapElementKey];
			}
				
			if (attrReplace == null)
			{
				//1 incoming parameters
				//search for: 'element_type#*#attribute_name#*'
				mapElementKey = _calculateHashKey(resourceType, null, attrName, null);
				attrReplace = (ValdazaAttrReplace) _attributesDict[mapElementKey];
			}

			if (attrReplace == null)
				return;
				
			// A null replacement value keeps the existing attribute text.
			string newValue = (string) attrReplace.Value;
			if (newValue == null)
				newValue = attrValue;
				
			if (attrReplace.Name == null) //we only need to remove attribute
				element.RemoveAttribute(attrName);
			else if (attrReplace.Name.Equals(attrName)) //we only need to change/replace attribute value
				element.SetAttribute(attrName, newValue);				
			else //we need to replace attribute name
			{
				// Removal comes first, so a rename that differs only in case still leaves the new
				// attribute in place.
				element.RemoveAttribute(attrName);
				element.SetAttribute(attrReplace.Name, newValue);
			}
		}
		
		#endregion
		
		#region Converting ValdazaStudio V1 styles to corresponding V2 attributes.
		
		
		/// <summary>
		/// Convert 'style' element attribute to the ones used in ValdazaStudio V2
		/// </summary>
		/// <param name="element">XML element which style attribute has to be modified</param>
        internal static void _convertStyleAtb(XmlElement element)
		{
			XmlAttribute style = element.GetAttributeNode("style");
			if (style == null)
				return;
				
			string styleAttr = style.Value;
			if (styleAttr == null) 
				return ;
                
			int key_value_pos;
			for (key_value_pos=0; key_value_pos<styleAttr.Length; ) 
		    {
		    	// Pairs are separated by ';' and split at the first ':', e.g. "a:1;b:2" gives
		    	// a="1" and b="2".
		    	int value_end_pos = styleAttr.IndexOf(";", key_value_pos);
		    	if (value_end_pos == -1)
		    		value_end_pos = styleAttr.Length;
		    		
		    	// The third argument is an end position, not a length.
		    	string key_value_pair = UbiString.SubString(styleAttr, key_value_pos, value_end_pos);
		    	
		    	int key_end_pos = key_value_pair.IndexOf(":");
		    	if (key_end_pos == -1)
		    	{
		    		key_value_pos = value_end_pos + 1;
		    		continue;
		    	}
		    	string key = UbiString.SubString(key_value_pair, 0, key_end_pos).Trim();
		    	string val = UbiString.SubString(key_value_pair, key_end_pos + 1).Trim();
		    		
				element.SetAttribute(key, val);
				key_value_pos = value_end_pos + 1;
			}
			
			element.RemoveAttribute("style");
		}
		#endregion
		
		#region IXmlConversionHandler members
		
		/// <summary>
		/// Implement IXmlConversionHandler.Convert method
		/// </summary>
		/// <param name="element">converted XML element</param>
		public void Convert(XmlElement element)
		{
			string resourceType = element.LocalName;

	        //All the style elements have to be converted first.
	        //The reason is that all the other element's attributes conversion  
	        //are based on style, table, element and size attributes. 
	        if (resourceType.Equals ("styleElement") || resourceType.Equals ("element"))
	        { 
                // Style attributes are expanded first so the rename rules below also apply to
                // them.
                _convertStyleAtb(element);
           	}
			
			//get element name
			XmlAttribute resName = element.GetAttributeNode("name");
			if (resName == null)
				resName = element.GetAttributeNode("id");
				
			string elementName = null;
			if (resName != null)
				elementName = resName.Value;
				
			// vd-281 : cloning is required here since an XmlCollection has been retrieved through 
			// element.Attributes property, and any change to a XmlElement item of the collection impact
			// the collection and its the ability to get Next/Prev items (enumerator)
			IEnumerator i = element.Clone().Attributes.GetEnumerator();	
			while (i.MoveNext())
			{
				resName = (XmlAttribute) i.Current;
				_proceed(element, elementName, resName.Name, resName.Value, resourceType);
			}
		}
		
		#endregion
 	} //EOF ValdazaConverterV2toV2b
}
