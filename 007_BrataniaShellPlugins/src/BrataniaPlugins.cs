/*
 * Discovers plugin assemblies in a directory and creates extension objects from them on demand.
 * The loader loads every DLL in its path and collects the assembly-level FactoryAttribute
 * instances they declare. On the first GetPlugin call, each attribute builds its registered type
 * through a constructor that takes the loader. Lookups then return the first cached extension that
 * fits the requested type. Reload clears both caches, so extensions are rebuilt lazily afterwards.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;

namespace Bratania.Shell.Plugins {
	
	public class BrataniaPluginsLoader  {
		public const string DEFAULT_PATH = "Plugins";
		
		ArrayList _factoryAttributes;
		IntPtr _parentWindowHandle;
		ArrayList _extensions;
		string _path;
		
		public BrataniaPluginsLoader(string path) {
			// GetFullPath resolves a relative path against the current directory at construction
			// time, so later directory changes do not move the plugins folder.
			_path = Path.GetFullPath(path);
		}
		
		public BrataniaPluginsLoader() {
			_path = Path.GetFullPath(DEFAULT_PATH);
		}
		
		public string PluginsPath {
			get {
				return _path;
			}
		}
		
		public IntPtr ParentWindowHandle {
			get { return _parentWindowHandle; }
			set { _parentWindowHandle = value; }
		}

		/// <summary>
		/// Reload rescans assemblies right away, but extensions are only recreated on the next
		/// GetPlugin call.
		/// </summary>
		public void Reload() {
			_factoryAttributes = null;
			_extensions = null;
			_loadAssemblies();
		}
		
		/// <summary>
		/// Returns the first extension in creation order whose runtime type is baseType or derives
		/// from or implements it, or null if none matches.
		/// </summary>
		public object GetPlugin(Type baseType) {
			if( _extensions == null) {
				_loadExtensions();
			}				
			foreach(object ext in _extensions) {
				if (baseType.IsAssignableFrom(ext.GetType())) {
					return ext;
				}
			}
			return null;
		}
		
		public bool HasPlugin(Type baseType) {
			return GetPlugin(baseType) != null;
		}

		private void _loadExtensions() {
			if(_factoryAttributes == null) {
				_loadAssemblies();
			}
			
			_extensions =new ArrayList();
			foreach(BrataniaPluginsExtension.FactoryAttribute factory in _factoryAttributes) {
				// A factory whose type lacks a suitable constructor returns null and is skipped.
				BrataniaPluginsExtension ext = factory.CreateObject(this);
				if(ext != null) {
					_extensions.Add(ext);
				}
			}
		}

		private void _loadAssemblies() {

			DirectoryInfo pluginsDir = new DirectoryInfo(_path);
			// A missing plugins directory makes GetFiles throw, and nothing here catches it.
			FileInfo[] files = pluginsDir.GetFiles("*.dll");
			ArrayList asmList = new ArrayList();
			foreach(FileInfo fi in files) {
				try {
					AssemblyName asmName = AssemblyName.GetAssemblyName(fi.FullName);
					Assembly asm = Assembly.Load(asmName);
					asmList.Add(asm);
				}
				catch(Exception ex) {
					System.Diagnostics.Trace.TraceError(ex.StackTrace);
				}
			}
			_factoryAttributes = new ArrayList();
			foreach(Assembly asm in asmList) {
				try {
					object[] asmattrs = asm.GetCustomAttributes(true);
					object[] attrs = asm.GetCustomAttributes(typeof(BrataniaPluginsExtension.FactoryAttribute), true);
	
					foreach(BrataniaPluginsExtension.FactoryAttribute fa in attrs) {
						_factoryAttributes.Add(fa);
					}
				}
				catch(Exception ex) {
					System.Diagnostics.Trace.TraceError(ex.StackTrace);
				}
			}
		}
	}
	
	public class BrataniaPluginsExtension {
		/// <summary>
		/// Attribute class used to find all registered extensions.
		/// </summary>
		[System.AttributeUsage(System.AttributeTargets.Assembly, Inherited=false, AllowMultiple=true)]
			public sealed class FactoryAttribute : Attribute {
			private Type _type;

			public FactoryAttribute(Type type) { 
				_type = type; 
			}

			public Type Type {
				get { return _type; }
			}
	
			public BrataniaPluginsExtension CreateObject( BrataniaPluginsLoader loader) {
				// GetConstructor with a type array only finds public instance constructors, so a
				// plugin needs a public constructor taking the loader's runtime type.
				ConstructorInfo ci = _type.GetConstructor(new Type[] {loader.GetType()});
				if(ci == null) return null;
				// This cast throws if the registered type does not derive from
				// BrataniaPluginsExtension.
				return (BrataniaPluginsExtension) ci.Invoke(new object[] {loader});
			}
		}
		
		BrataniaPluginsLoader _loader;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="loader">Extension holder</param>
		protected BrataniaPluginsExtension(BrataniaPluginsLoader loader) {
			_loader = loader;
		}

		static BrataniaPluginsExtension() {
			// Runs once, when the extension class is first used, and hooks the domain's assembly
			// resolution.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnCurrentDomainAssemblyResolve);
		}

		private static Assembly OnCurrentDomainAssemblyResolve(object sender, ResolveEventArgs args) {
			return null;
		}

		public BrataniaPluginsLoader Loader {
			get {
				return _loader;
			}
		}
	}
}
