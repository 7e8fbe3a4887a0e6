//--------------------------------------------------------------------------
// File:    ValdazaConverterV1toV2.cs
// Content:	convert from v01 to v2 demo/convertService tool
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
	/// <code>ValdazaConverterV1toV2</code> class implement IXmlConversionHandler for conversion of via elements and tags via ValdazaXmlConverter	 
	/// </summary>
    public class ValdazaConverterV1toV2 : XmlConversionHandler
	{

		#region Construction
		
        /// <summary>
        /// Shared by all instances and filled by the first constructor. Two threads constructing at
        /// once could both fill it.
        /// </summary>
        private static UbiHashtable _attributesDict;
        
		/// <summary>
		/// Create new <code>ValdazaConverterV1toV2</code> object and initialize static dictionary of elements attributes conversions 
		/// </summary>
		public ValdazaConverterV1toV2() : base()
		{
			if(_attributesDict == null)
				_fillAttributesDictionary();
		}
		#endregion

		#region v01 to v2 convertation methods
        /// <summary>
		/// Fill attributes dictionary
		/// </summary>
		private void _fillAttributesDictionary()
		{			
			//convert entry attrs
			_attributesDict = new UbiHashtable();
	
			// Four-argument overload: element "entry", no name, attribute "Value", any value. The
			// key is lowercased, so this also matches "value".
			_addTranslation("entry", null, "Value", null, new ValdazaAttrReplace("value", null));
	
			//convert layoutCell attrs
			_addTranslation("layoutCell", "cell", null, "valign", "center", new ValdazaAttrReplace("valign", "middle"));
			// Replacing with a null name removes the attribute.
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

			// The table is frozen after filling, so lookups are the only later use.
			_attributesDict.SetReadOnly();
		}


        /// <summary>
        /// Calculate hash key for dictionary by element type, name, attribute name and attribute value
        /// </summary>
        /// <param name="elementType">element type</param>
        /// <param name="elementName">element name</param>
        /// <param name="attrName">attribute name</param>
        /// <param name="attrVal">attribute value</param>
        /// <returns>Calculated hash key</returns>
        private static string _calculateHashKey(string elementType, string elementName, string attrName,
                                                string attrVal)
        {
            // Key form is "type#name#attr#value#", all lowercased. A null part leaves an empty
            // slot, e.g. ("cell", null, "align", null) gives "cell##align##".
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
		/// Internal method used to add convers in the conversion dictionary
		/// </summary>
		/// <param name="elementType">element type for which attribute</param>
		/// <param name="elementName">element instance name (default: null)</param>
		/// <param name="attrName">name of the attribute to convert</param>
		/// <param name="attrVal">the value of the atribute  element</param>
		/// <param name="obj">ValdazaAttrReplace object that contain	a replace information for attributes and values</param>
		private static void _addTranslation(string elementType, string elementAlias, string elementName,
		                                    string attrName, string attrVal, Object obj)
		{
			// "resource" is not a real tag; it expands to each resource element type so one rule
			// covers all of them.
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
                // The rule is registered under both the type and its alias, e.g. layoutCell and
                // cell. The two keys must differ, or Add throws on a duplicate.
                _attributesDict.Add(_calculateHashKey(elementType, elementName, attrName, attrVal), obj);
                _attributesDict.Add(_calculateHashKey(elementAlias, elementName, attrName, attrVal), obj);
			}
		}

        /// <summary>
        /// Add translation to the conversion dictionary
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
		/// Replace element attribute value
		/// </summary>
		/// <param name="element">converted element</param>
		/// <param name="elementName">name element</param>
		/// <param name="attrName">attribute name</param>
		/// <param name="attrValue">attribute value</param>
		/// <param name="resourceType">resource type</param>
		private static void _proceed(XmlElement element, string elementName, string attrName, string attrValue,
		                             string resourceType)
		{
			ValdazaAttrReplace attrReplace = null;
			// This removes nothing new, since XmlElement.GetAttribute never yields null for an
			// existing attribute. The lookup still runs.
			if (attrValue == null)
				element.RemoveAttribute(attrName);
				
			string mapElementKey = null;
				
			//3 incoming parameters are				
			mapElementKey = _calculateHashKey(resourceType, elementName, attrName, attrValue);//search for: 'element_name#attribute_name#attribute_value
			// Lookups go from most to least specific: name plus value, name only, value only, then
			// the attribute alone. Value rules are matched case-insensitively.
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
				// For an element with a name, rules keyed on value are tried only after rules for
				// any value on that name.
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
				
			// A rule with a null value keeps the old text, so a rename carries the value across.
			string newValue = (string) attrReplace.Value;
			if (newValue == null)
				newValue = attrValue;
				
			if (attrReplace.Name == null) //we only need to remove attribute
				element.RemoveAttribute(attrName);
			else if (attrReplace.Name.Equals(attrName)) //we only need to change/replace attribute value
				element.SetAttribute(attrName, newValue);				
			else //we need to replace attribute name
			{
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
		    	// Style text is split on ';' into "key: value" pairs. Example: "color: red;
		    	// height:10" sets color="red" and height="10".
		    	int value_end_pos = styleAttr.IndexOf(";", key_value_pos);
		    	if (value_end_pos == -1)
		    		value_end_pos = styleAttr.Length;
		    		
		    	// UbiString.SubString takes a start index and an end index here, not a length,
		    	// since value_end_pos is an absolute position.
		    	string key_value_pair = UbiString.SubString(styleAttr, key_value_pos, value_end_pos);
		    	
		    	int key_end_pos = key_value_pair.IndexOf(":");
		    	// A pair with no ':' or with an empty key is skipped. An empty trailing pair after
		    	// a final ';' is never reached, because the loop ends at the string length.
		    	if (key_end_pos == -1)
		    	{
		    		key_value_pos = value_end_pos + 1;
		    		continue;
		    	}
		    	string key = UbiString.SubString(key_value_pair, 0, key_end_pos).Trim();
		    	string val = UbiString.SubString(key_value_pair, key_end_pos + 1).Trim();
		    		
				// Keys taken from the style replace any same-named attribute, and they then go
				// through the rename rules in Convert.
				if (key.Length > 0)
					element.SetAttribute(key, val);
				key_value_pos = value_end_pos + 1;
			}
			
			// Style is dropped only after all its pairs have become attributes.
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
                // This must run before the attribute walk, so that attributes taken from the style
                // also get renamed.
                _convertStyleAtb(element);
           	}
			
			//get element name
			XmlAttribute resName = element.GetAttributeNode("name");
			if (resName == null)
				resName = element.GetAttributeNode("id");
				
			// Rule lookup uses the name attribute, falling back to id; with neither, only rules
			// that have no name can match.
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
				// The clone still holds removed or renamed attributes, so each original attribute
				// is handled exactly once against the live element.
				_proceed(element, elementName, resName.Name, resName.Value, resourceType);
			}
		}
		
		#endregion
 	}
}
