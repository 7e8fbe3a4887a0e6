using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Valdaza.Kernel.Core.ResourceManager
{
	/// <summary>
	/// Returns strongly typed strings from the ResourceLocalizedStrings resources.
	/// </summary>
	[GeneratedCode("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.0.0.0")]
	[DebuggerNonUserCode]
	internal class ResourceLocalizedStringsBase
	{
		static private System.Resources.ResourceManager _resourceManager;
		static private CultureInfo _resourceCulture;


		protected internal ResourceLocalizedStringsBase()
		{ }



		/// <summary>
		/// Returns the cached ResourceLocalizedStrings ResourceManager instance used by this class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (_resourceManager == null)
					_resourceManager = new System.Resources.ResourceManager("Valdaza.Kernel.Core.ResourceManager.ResourceLocalizedStringsBase", typeof(ResourceLocalizedStringsBase).Assembly);

				return _resourceManager;
			}
		}


		/// <summary>
		/// Overrides the current thread's CurrentUICulture property for all resource
		/// lookups using this strongly typed resource class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get { return _resourceCulture; }
			set { _resourceCulture = value; }
		}


		/// <summary>
		/// Looks up a localized string similar to Impossible to select the datasource.
		/// </summary>
		internal static string ERR_BAD_DATASOURCE
		{
			get
			{
				return ResourceManager.GetString("ERR_BAD_DATASOURCE", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to Line : {0}, Column : {1}.
		/// </summary>
		internal static string ERR_BAD_FORMAT
		{
			get
			{
				return ResourceManager.GetString("ERR_BAD_FORMAT", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to Cannot find the {0} element having the tagID {1}. (into {2}).
		/// </summary>
		internal static string ERR_CANT_FIND_TAG
		{
			get
			{
				return ResourceManager.GetString("ERR_CANT_FIND_TAG", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to Cannot find the tag "{0}" (for a "{1}" element) in its childs.
		/// </summary>
		internal static string ERR_CANT_FIND_TAG_INCHILD
		{
			get
			{
				return ResourceManager.GetString("ERR_CANT_FIND_TAG_INCHILD", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to The {0} component has failed to initialize in {1}.
		/// </summary>
		internal static string ERR_CANT_INIT
		{
			get
			{
				return ResourceManager.GetString("ERR_CANT_INIT", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to {0} resource factory {1} not found.
		/// </summary>
		internal static string ERR_FACTORY_MISSING
		{
			get
			{
				return ResourceManager.GetString("ERR_FACTORY_MISSING", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to Failed to allocate {0} resource {1}.
		/// </summary>
		internal static string ERR_FAILED_ALLOC_RES
		{
			get
			{
				return ResourceManager.GetString("ERR_FAILED_ALLOC_RES", _resourceCulture);
			}
		}



		/// <summary>
		/// Looks up a localized string similar to The "{0}" attribute is mandatory.
		/// </summary>
		internal static string ERR_FILE_ATTRIBUTE_MANDATORY
		{
			get
			{
				return ResourceManager.GetString("ERR_FILE_ATTRIBUTE_MANDATORY", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to Internal error.
		/// </summary>
		internal static string ERR_INTERNAL_ERROR
		{
			get
			{
				return ResourceManager.GetString("ERR_INTERNAL_ERROR", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to Invalid XML Document (.xml) file.
		/// </summary>
		internal static string ERR_INVALID_XMLDOC
		{
			get
			{
				return ResourceManager.GetString("ERR_INVALID_XMLDOC", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to Missing description.
		/// </summary>
		internal static string ERR_MISSING_DESC
		{
			get
			{
				return ResourceManager.GetString("ERR_MISSING_DESC", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to Missing TagId.
		/// </summary>
		internal static string ERR_MISSING_ID
		{
			get
			{
				return ResourceManager.GetString("ERR_MISSING_ID", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to Internal DataSet not created into Freezer component.
		/// </summary>
		internal static string ERR_MISSING_INTERNAL
		{
			get
			{
				return ResourceManager.GetString("ERR_MISSING_INTERNAL", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to Resource not found into {0} {1} collection.
		/// </summary>
		internal static string ERR_MISSING_RESOURCE
		{
			get
			{
				return ResourceManager.GetString("ERR_MISSING_RESOURCE", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to File {0} was not found in {1}.
		/// </summary>
		internal static string ERR_RESOURCE_WITHOUT_FILE
		{
			get
			{
				return ResourceManager.GetString("ERR_RESOURCE_WITHOUT_FILE", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to Object "{0}" is not valid. Resources may be corrupt.
		/// </summary>
		internal static string ERR_RESOURCE_CORRUPT
		{
			get
			{
				return ResourceManager.GetString("ERR_RESOURCE_CORRUPT", _resourceCulture);
			}
		}


		/// <summary>
		/// Looks up a localized string similar to Corrupt resource.
		/// </summary>
		internal static string ERR_RESOURCE_CORRUPT_TITLE
		{
			get
			{
				return ResourceManager.GetString("ERR_RESOURCE_CORRUPT_TITLE", _resourceCulture);
			}
		}
	}
}
