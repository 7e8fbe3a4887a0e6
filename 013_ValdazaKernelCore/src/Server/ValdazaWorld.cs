/*
 * Keeps the world's registry of resource factories and helpers for building resource XML
 * documents. Init must run first: it fills ResourceFactories, which stays null until then, and
 * GetResourceFactory and FillRootElm both depend on it. Factories are looked up by resource name,
 * and FillRootElm declares one XML namespace per registered factory on a root element.
 */
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.ResourceManager;
using Valdaza.Kernel.Tools.Error;
using System;
using System.Collections;
using System.Xml;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Xml;

namespace Valdaza.Kernel.Core.Server
{
    public sealed class ValdazaWorld : UbiBaseWorld
    {
        public ValdazaWorld()
            : base(typeof(ValdazaWorld))
        {
        }

        public void Init()
        {
            // Called separately from the constructor, so a world that is built but not initialised
            // has no factories.
            _initFactories();
        }

        public UbiOrderedMap ResourceFactories { get; private set; }

        public ValdazaResourceFactory GetResourceFactory(string name)
        {
            // "render" is an old alias for the page resource, so both names return the same
            // factory. A null name throws on Equals before any lookup.
            if (name.Equals("render"))
            {
                name = ValdazaResourceStrings.PAGE_RESOURCE; // for backward compatibility
            }

            var factory = (ValdazaResourceFactory)ResourceFactories.Lookup(name);

            if (factory == null)
            {
                // An unknown name throws a Valdaza error built from the localized allocation
                // message and the name, rather than returning null.
                throw ErrorHelper.GetValdazaError(null, UbiString.Format(ResourceLocalizedStringsBase.ERR_FAILED_ALLOC_RES, name));
            }

            return factory;
        }

        private void _initFactories()
        {
            // Uses the same domain settings as the ScriptDevice function map. The builder collects
            // entries, and its Snapshot supplies the map the other methods read.
            var mapBuilder = new UbiOrderedMap.Builder(UbiMap.MakeDomain(UbiString.DefaultDomain, UbiString.DefaultDomain, true));

            // Thirteen factories are registered. Each carries a resource prefix, package and class
            // prefix, and the prefixes later become namespace declarations in FillRootElm.
            _registerFactory(mapBuilder, new ValdazaResourceFactory(ValdazaResourceStrings.PAGE_RESOURCE, ValdazaResourceStrings.PAGE_RESOURCE_PREFIX, ValdazaResourceStrings.PAGE_PACKAGE, ValdazaResourceStrings.PAGE_CLASS_PREFIX));
            _registerFactory(mapBuilder, new ValdazaResourceFactory(ValdazaResourceStrings.PROG_RESOURCE, ValdazaResourceStrings.PROG_RESOURCE_PREFIX, ValdazaResourceStrings.PROG_PACKAGE, ValdazaResourceStrings.PROG_CLASS_PREFIX));
            _registerFactory(mapBuilder, new ValdazaResourceFactory(ValdazaResourceStrings.LIST_RESOURCE, ValdazaResourceStrings.LIST_RESOURCE_PREFIX, ValdazaResourceStrings.LIST_PACKAGE, ValdazaResourceStrings.LIST_CLASS_PREFIX));
            _registerFactory(mapBuilder, new ValdazaResourceFactory(ValdazaResourceStrings.STYLE_RESOURCE, ValdazaResourceStrings.STYLE_RESOURCE_PREFIX, ValdazaResourceStrings.STYLE_PACKAGE, ValdazaResourceStrings.STYLE_CLASS_PREFIX));
            _registerFactory(mapBuilder, new ValdazaResourceFactory(ValdazaResourceStrings.LAYOUT_RESOURCE, ValdazaResourceStrings.LAYOUT_RESOURCE_PREFIX, ValdazaResourceStrings.LAYOUT_PACKAGE, ValdazaResourceStrings.LAYOUT_CLASS_PREFIX));
            _registerFactory(mapBuilder, new ValdazaResourceFactory(ValdazaResourceStrings.MENU_RESOURCE, ValdazaResourceStrings.MENU_RESOURCE_PREFIX, ValdazaResourceStrings.MENU_PACKAGE, ValdazaResourceStrings.MENU_CLASS_PREFIX));
            _registerFactory(mapBuilder, new ValdazaResourceFactory(ValdazaResourceStrings.SCRIPT_RESOURCE, ValdazaResourceStrings.SCRIPT_RESOURCE_PREFIX, ValdazaResourceStrings.SCRIPT_PACKAGE, ValdazaResourceStrings.SCRIPT_CLASS_PREFIX));
            _registerFactory(mapBuilder, new ValdazaResourceFactory(ValdazaResourceStrings.PUBLICATIONS_RESOURCE, ValdazaResourceStrings.PUBLICATIONS_RESOURCE_PREFIX, ValdazaResourceStrings.PUBLICATIONS_PACKAGE, ValdazaResourceStrings.PUBLICATIONS_CLASS_PREFIX));
            _registerFactory(mapBuilder, new ValdazaResourceFactory(ValdazaResourceStrings.DATASOURCE_RESOURCE, ValdazaResourceStrings.DATASOURCE_RESOURCE_PREFIX, ValdazaResourceStrings.DATASOURCE_PACKAGE, ValdazaResourceStrings.DATASOURCE_CLASS_PREFIX));
            _registerFactory(mapBuilder, new ValdazaResourceFactory(ValdazaResourceStrings.DATASOURCE_EXT_RESOURCE, ValdazaResourceStrings.DATASOURCE_EXT_RESOURCE_PREFIX, ValdazaResourceStrings.DATASOURCE_EXT_PACKAGE, ValdazaResourceStrings.DATASOURCE_EXT_CLASS_PREFIX));
            _registerFactory(mapBuilder, new ValdazaResourceFactory(ValdazaResourceStrings.DICTIONARY_RESOURCE, ValdazaResourceStrings.DICTIONARY_RESOURCE_PREFIX, ValdazaResourceStrings.DICTIONARY_PACKAGE, ValdazaResourceStrings.DICTIONARY_CLASS_PREFIX));
            _registerFactory(mapBuilder, new ValdazaResourceFactory(ValdazaResourceStrings.CACHE_RESOURCE, ValdazaResourceStrings.CACHE_RESOURCE_PREFIX, ValdazaResourceStrings.CACHE_PACKAGE, ValdazaResourceStrings.CACHE_CLASS_PREFIX));
            _registerFactory(mapBuilder, new ValdazaResourceFactory(ValdazaResourceStrings.TAB_RESOURCE, ValdazaResourceStrings.TAB_RESOURCE_PREFIX, ValdazaResourceStrings.TAB_PACKAGE, ValdazaResourceStrings.TAB_CLASS_PREFIX));

            // Assigned only after every factory is added, so ResourceFactories is either null or
            // fully filled.
            ResourceFactories = mapBuilder.Snapshot;
        }

        private static void _registerFactory(UbiOrderedMap.Builder factories, ValdazaResourceFactory factory)
        {
            // Keyed by the factory's own ResourceName, which is the name GetResourceFactory finds
            // it under.
            factories.Add(factory.ResourceName, factory);
        }

        internal static XmlDocument InitValdazaDocument()
        {
            string defaultPrefix = ValdazaResourceStrings.RESOURCE_PREFIX_SHORT;
            // The document gets the short resource prefix and an XML 1.0 header set through
            // UbiXml; no root element is added here.
            var doc = new XmlDocument { Prefix = defaultPrefix };
            UbiXml.SetHeader(doc, "1.0", null);

            return doc;
        }

        public void FillRootElm(XmlDocument doc, XmlElement rootElm, string name, string description, string version)
        {
            // Name, description and version are each written only when non-null, so callers can
            // omit any of them.
            if (name != null)
            {
                rootElm.SetAttribute("name", name);
            }
            if (description != null)
            {
                rootElm.SetAttribute("description", description);
            }
            if (version != null)
            {
                rootElm.SetAttribute("version", version);
            }

            // namespaces...
            var attr = doc.CreateAttribute("xmlns:xsi");
            // CreateAttribute with an "xmlns:" prefix yields a namespace declaration, which is
            // appended to the root element.
            attr.Value = "http://www.w3.org/2001/XMLSchema-instance";
            rootElm.Attributes.Append(attr);

            rootElm.SetAttribute("xmlns:valdaza-resource", "valdaza-resource");

            IEnumerator enumerator = ResourceFactories.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var factory = (ValdazaResourceFactory)enumerator.Current;
                // Each factory prefix is used as both the prefix and the namespace URI, so a
                // prefix p yields xmlns:p="p". Two factories with the same prefix leave a single
                // attribute, since SetAttribute overwrites.
                rootElm.SetAttribute("xmlns:" + factory.ResourcePrefix, factory.ResourcePrefix);
            }
        }
    }
}
