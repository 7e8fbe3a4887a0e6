using System;

using Valdera.Kernel.Core;

using Valdaza.Kernel.Tools.Config;

using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Globalization;

namespace Valdaza.Kernel.Core.Compiler
{
	///<summary>
	///The class represents localized strings for the Expressions Module.
	///</summary>
	///<label language="en_US">This class represents localized strings for the Expressions Module.</label>
	///<label language="fr_FR">Cette classe represente les String localisées pour le module Expression.</label>
  public sealed class ProgsStrings
  {
    /// <summary>
    /// Constructor of ProgsStrings
    /// </summary>
    public ProgsStrings() 
    {
    }
    

    ///<summary>
	///prefix of the prog resources
	///</summary> 
	///<label language="en_US">PROG_RESOURCE_PREFIX</label>
	///<label language="fr_FR">PROG_RESOURCE_PREFIX</label>
    public static string 
	PROG_RESOURCE_PREFIX = "valdaza-prog:";


    ///<summary>
	///prefix of the page resources
	///</summary> 
	///<label language="en_US">PAGE_RESOURCE_PREFIX</label>
	///<label language="fr_FR">PAGE_RESOURCE_PREFIX</label>
    public static string 
	PAGE_RESOURCE_PREFIX = "valdaza-page:";

    ///<summary>
	///resource type prog
	///</summary> 
	///<label language="en_US">RESOURCE_TYPE_PROG</label>
	///<label language="fr_FR">RESOURCE_TYPE_PROG</label>
    public static string 
    RESOURCE_TYPE_PROG = "prog";
	

	///<summary>
	///attribute condition
	///</summary> 
	///<label language="en_US">ATTR_CONDITION</label>
	///<label language="fr_FR">ATTR_CONDITION</label>
    public static string ATTR_CONDITION = "condition";

	///<summary>
	///attribute collection
	///</summary> 
	///<label language="en_US">ATTR_COLLECTION</label>
	///<label language="fr_FR">ATTR_COLLECTION</label>
	public static string ATTR_COLLECTION = "collection";
	
	///<summary>
	///attribute datasourcetype
	///</summary> 
	///<label language="en_US">ATTR_DATASOURCE_TYPE</label>
	///<label language="fr_FR">ATTR_DATASOURCE_TYPE</label>
	public static string ATTR_DATASOURCE_TYPE = "datasourcetype";

	///<summary>
	///attribute event
	///</summary> 
	///<label language="en_US">ATTR_EVENT</label>
	///<label language="fr_FR">ATTR_EVENT</label>
	public static string ATTR_EVENT = "event";
	
	///<summary>
	///attribute expression
	///</summary> 
	///<label language="en_US">ATTR_EXPRESSION</label>
	///<label language="fr_FR">ATTR_EXPRESSION</label>
	public static string ATTR_EXPRESSION = "expression";

	///<summary>
	///attribute exception
	///</summary> 
	///<label language="en_US">ATTR_EXCEPTION</label>
	///<label language="fr_FR">ATTR_EXCEPTION</label>
	public static string ATTR_EXCEPTION = "exception";
	
	///<summary>
	///attribute firstIndex
	///</summary> 
	///<label language="en_US">ATTR_FIRSTINDEX</label>
	///<label language="fr_FR">ATTR_FIRSTINDEX</label>
	public static string ATTR_FIRSTINDEX = "firstIndex";

	///<summary>
	///attribute lastIndex
	///</summary> 
	///<label language="en_US">ATTR_LASTINDEX</label>
	///<label language="fr_FR">ATTR_LASTINDEX</label>
	public static string ATTR_LASTINDEX = "lastIndex";
	
	///<summary>
	///attribute id
	///</summary> 
	///<label language="en_US">ATTR_ID</label>
	///<label language="fr_FR">ATTR_ID</label>
	public static string ATTR_ID = "id";

	///<summary>
	///attribute name
	///</summary> 
	///<label language="en_US">ATTR_NAME</label>
	///<label language="fr_FR">ATTR_NAME</label>
	public static string ATTR_NAME = "name";
	
	///<summary>
	///attribute readonly
	///</summary> 
	///<label language="en_US">ATTR_READONLY</label>
	///<label language="fr_FR">ATTR_READONLY</label>
	public static string ATTR_READONLY = "readonly";

	///<summary>
	///attribute returnType
	///</summary> 
	///<label language="en_US">ATTR_RETURNTYPE</label>
	///<label language="fr_FR">ATTR_RETURNTYPE</label>
	public static string ATTR_RETURNTYPE = "returnType";
	
	///<summary>
	///attribute resource
	///</summary> 
	///<label language="en_US">ATTR_RESOURCE</label>
	///<label language="fr_FR">ATTR_RESOURCE</label>
	public static string ATTR_RESOURCE = "resource";


	///<summary>
	///attribute scope
	///</summary> 
	///<label language="en_US">ATTR_SCOPE</label>
	///<label language="fr_FR">ATTR_SCOPE</label>
	public static string ATTR_SCOPE = "scope";
	
	///<summary>
	///attribute target
	///</summary> 
	///<label language="en_US">ATTR_TARGET</label>
	///<label language="fr_FR">ATTR_TARGET</label>
	public static string ATTR_TARGET = "target";

	///<summary>
	///attribute this
	///</summary> 
	///<label language="en_US">ATTR_THIS</label>
	///<label language="fr_FR">ATTR_THIS</label>
	public static string ATTR_THIS = "this";
	
	///<summary>
	///attribute type
	///</summary> 
	///<label language="en_US">ATTR_TYPE</label>
	///<label language="fr_FR">ATTR_TYPE</label>
	public static string ATTR_TYPE = "type";
	
	///<summary>
	///attribute value
	///</summary> 
	///<label language="en_US">ATTR_VALUE</label>
	///<label language="fr_FR">ATTR_VALUE</label>
	public static string ATTR_VALUE = "value";

	///<summary>
	///attribute variable
	///</summary> 
	///<label language="en_US">ATTR_VARIABLE</label>
	///<label language="fr_FR">ATTR_VARIABLE</label>
	public static string ATTR_VARIABLE = "variable";
    
  }
}
