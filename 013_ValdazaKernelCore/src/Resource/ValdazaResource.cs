/*
 * Represents a loadable, compilable resource whose identity and variant keys (site, theme, locale,
 * device, version) are held in a ValdazaResourceDescriptor, and most key properties read or write
 * through it. The constructor's _init creates that descriptor, so it exists before any property is
 * used. Reload and the ReloadFlag setter raise IsNeedCompilation. Compile then checks that flag
 * and the site rules in ShouldCompile under a lock before handing off to the base class, and the
 * CompileI override counts and logs the compile and clears the reload flag afterwards. Saving goes
 * through the attached FileEntry, and cloning copies the descriptor and resets the per-instance
 * load and save state.
 */
#region

using System;
using System.ComponentModel;
using System.Text;
using System.Xml;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.ResourceManager;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Tools.Log;
using Valdera.Desktop.Design;
using Valdera.Kernel;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.IO;
using Valdera.Kernel.Meta;

#endregion

/*
 * ATTENTION : Ajouter tout nouveau attribut dans l'operation de clonage
 */

namespace Valdaza.Kernel.Core.Resource {
    /// <summary>
    /// Instances link into a singly linked list through NextNode, and their equality test
    /// (valdazaEquals) compares only their descriptors.
    /// </summary>
    public class ValdazaResource : ValdazaRenderChainedElement, UbiCustomizable, UbiLinkedNode {
        [NonSerialized]
        private FileEntry _fileEntry;
        /// <summary>
        /// _isNeedReload starts true in _init, is cleared by Reload and at the end of CompileI, and
        /// is latched true by the ReloadFlag getter; _markForRemoval is read only through IsValid.
        /// </summary>
        private bool _markForRemoval, _isNeedReload;

        /// <summary>
        /// Backing store for NextNode and SetNextNode; both cast to ValdazaResource, so passing a
        /// node of another UbiLinkedNode type throws InvalidCastException, while null is accepted.
        /// </summary>
        private ValdazaResource _nextResource;

        /// <summary>
        /// Created in _init only when ValdazaEnvironment.CheckElementId is on; while it is null,
        /// CheckNameUniq records nothing.
        /// </summary>
        private UbiHashtable _nameElementCheck;

        /// <summary>
        /// These stamps are only written here (LoadChilds, CompileI) and are read back only by the
        /// diagnostic ToString(bool, LogHelper).
        /// </summary>
        private UbiTimestamp _loadChildStamp;
        private UbiTimestamp _lastCompileStamp;


        [ReadOnly(true)]
        [Browsable(false)]
        public UbiLinkedNode NextNode {
            get => _nextResource;
            // The cast here fails for any node that is not a ValdazaResource.
            set => _nextResource = (ValdazaResource) value;
        }

        public void SetNextNode(UbiLinkedNode node) {
            _nextResource = (ValdazaResource) node;
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public ValdazaFactory ValdazaFactory { get; set; }

        public void LoadChilds() {
            // Only records when children were last loaded; no loading work happens in this method.
            _loadChildStamp = new UbiTimestamp();
        }

         /// <summary>
         /// Stamps the load, counts it, clears the pending reload and requests a recompile before
         /// the base reload runs, so the next Compile call does not return early on
         /// IsNeedCompilation.
         /// </summary>
         public override void Reload(){
            LastLoadingHeaderDate = new UbiTimestamp();
            LoadCount++;
            _isNeedReload = false;
            IsNeedCompilation = true;
            base.Reload();
         }
        public void MarkForRemoval() {
            // One-way flag that makes IsValid false; only Clone resets it, and only on the copy.
            _markForRemoval = true;
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public bool IsValid => !_markForRemoval;

        [ReadOnly(true)]
        [Browsable(false)]
        public bool ReloadFlag {
            get {
                // The getter has a side effect: once the file entry reports NeedsReload, the flag
                // stays true even if the entry stops reporting it, until Reload, CompileI or the
                // setter clears it.
                if (_fileEntry != null && _fileEntry.NeedsReload) _isNeedReload = true;

                return _isNeedReload;
            }
            set {
                _isNeedReload = value;
                // Setting true also requests compilation; setting false leaves IsNeedCompilation
                // as it was.
                if (_isNeedReload) IsNeedCompilation = true;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public bool DelayLoad { get; set; }

        public virtual bool IsDesignTimeFiltered() {
            return false;
        }

        [ReadOnly(true)]
        public string Chain { get; set; }


        [ReadOnly(true)]
        [Browsable(false)]
        public FileEntry FileEntry {
            get => _fileEntry;
            // Copies only the non-null values of the entry onto the descriptor, so null fields
            // keep the descriptor's earlier values; value itself must not be null, because its
            // members are read here.
            set {
                _fileEntry = value;

                if (value.SiteName != null) ValdazaResourceDescriptor.SiteName = value.SiteName;
                if (value.ThemeColor != null) ValdazaResourceDescriptor.ThemeColor = value.ThemeColor;
                if (value.ThemeName != null) ValdazaResourceDescriptor.ThemeName = value.ThemeName;
                if (value.Locale != null) ValdazaResourceDescriptor.Locale = value.Locale;
                if (value.VersionSecondaryKey != null) ValdazaResourceDescriptor.VersionSecKey = value.VersionSecondaryKey;
            }
        }

        // Ce fameux Key qui a fait ses preuves : Il permet de faire un hashcode et un equals

        [ReadOnly(true)]
        [Browsable(false)]
        public ValdazaResourceDescriptor ValdazaResourceDescriptor { get; private set; }

        /// <summary>
        /// Always null for this type.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public string DataSourceAttrib => null;

        /// <summary>
        /// This and the following key properties are read-only views of the descriptor, so they
        /// change whenever the descriptor's fields change.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public string FullKey => ValdazaResourceDescriptor.FullKey;

        [Browsable(false)]
        [ReadOnly(true)]
        public override string Key => ValdazaResourceDescriptor.Key;

        [Browsable(false)]
        [ReadOnly(true)]
        public string VariantKey => ValdazaResourceDescriptor.VariantKey;

        [Browsable(false)]
        [ReadOnly(true)]
        public string ShortFullKey => ValdazaResourceDescriptor.ShortFullKey;

        [Browsable(false)]
        [ReadOnly(true)]
        public string ShortVariantKey => ValdazaResourceDescriptor.ShortVariantKey;

        [Browsable(false)]
        [ReadOnly(true)]
        public string VersionSecKey => ValdazaResourceDescriptor.VersionSecKey;
        
        [ReadOnly(true)]
        public string SiteName {
            get => ValdazaResourceDescriptor.SiteName;
            set => ValdazaResourceDescriptor.SiteName = value;
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public string Location {
            get => ValdazaResourceDescriptor.Location;
            set => ValdazaResourceDescriptor.Location = value;
        }

        /// <summary>
        /// The getter reads the descriptor's Type while the setter writes its ResourceType, which
        /// are two different members of the descriptor.
        /// </summary>
        [ReadOnly(true)]
        public override string ResourceType {
            get => ValdazaResourceDescriptor.Type;
            set => ValdazaResourceDescriptor.ResourceType = value;
        }


        public override string CountableType => "ValdazaResource";


        [Browsable(false)]
        [ReadOnly(true)]
        public string ResType => ResourceType;

        /// <summary>
        /// Forwards dataSource to the single-argument overload; the name argument is not passed on.
        /// </summary>
        public void SetDataSource(string name, object dataSource) {
            SetDataSource(dataSource);
        }

        /// <summary>
        /// For the master site (null or "_global"), this allows compiling when the master is not
        /// read-only, and otherwise only while CompileCount is 0, that is, for the first compile.
        /// For any other site it needs full master overload or IsProductionOverloadable. For
        /// example, site "shop" with neither setting returns false.
        /// </summary>
        public bool ShouldCompile() {
            bool fullReadOnly = ValdazaServer.IsMasterReadOnlyS;
            bool fullOverloadable = ValdazaServer.FullMasterOverloadS;
            string sn = ValdazaResourceDescriptor.SiteName;
            if (sn == null || sn.Equals("_global")) {
                if (fullReadOnly) return CompileCount == 0;

                return true;
            }

            if (fullOverloadable) return true;

            if (IsProductionOverloadable()) return true;

            return false;
        }


        public override void Compile(ProgCompileContext compileContext, bool ignoreChild) {

            // Both gates are checked under Lock, so concurrent callers see the flags and the
            // counter consistently with the compile itself.
            lock (Lock) {
                if (!IsNeedCompilation)
                    return;

                if (!ShouldCompile())
                    return;


                base.Compile(compileContext, ignoreChild);
            }
        }

        public override void CompileI(ProgCompileContext compileContext, bool ignoreChild) {
            // The stamp is taken before any work, so it marks when the last compile started.
            _lastCompileStamp = new UbiTimestamp();

            ValdazaServer.DisplayValdazaStateLn("Compile ressource : " + FullKey);

            // Makes sure the resource is loaded before the base compile runs.
            compileContext.EnsureLoad(this, true);

            ValdazaLoaderMonitor loadMon = compileContext.ResourceManager.LoaderMonitor;
            // The loader monitor is optional and is notified only when the resource manager has
            // one.
            if (loadMon != null) loadMon.CompileResource(GetNameOrId(ProgEvalContext.Ctx));


            // Counted before the base compile runs, so a compile that throws still counts toward
            // the first-compile rule in ShouldCompile.
            CompileCount++;

            // Counters
            if (ValdazaEnvironment.CountersEnabled) {
                // The choice between master and site counters uses the compile context's SiteName,
                // not the descriptor's, and that SiteName must be non-null.
                if (compileContext.SiteName.Equals("_global"))
                    compileContext.CounterAcc.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_RESOURCE_MASTER);
                else
                    compileContext.CounterAcc.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_RESOURCE_SITE);
            }

            UbiValdazaPerfMonitor.IncrementCompileResource(compileContext.SiteName);

            base.CompileI(compileContext, ignoreChild);

            // Cleared only after base.CompileI returns, so if it throws, the resource still
            // reports that it needs a reload.
            _isNeedReload = false;
        }


        public override void InvalidateCache() {
            // Logs the full key, then defers to the base invalidation.
            ValdazaServer.DisplayValdazaStateLn("Invalidate Resource : " + FullKey);
            base.InvalidateCache();
        }


        /// <summary>
        /// Incremented by Reload and reset to 0 by _init and by Clone.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public int LoadCount { get; set; }

        /// <summary>
        /// Only CompileI increments it, and Clone does not reset it here.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public int CompileCount { get; private set; }

        [Browsable(false)]
        [ReadOnly(true)]
        public string DisplayLocale {
            // Builds a culture from the language plus a country, supplying one when it is missing:
            // en becomes GB, pt becomes PT, da becomes DK, and any other language gets an empty
            // country. For example, "en" with no country yields the display name of en-GB. A null
            // language gives an empty string, and any exception falls back to the raw language
            // code.
            get {
                string lang = Language;
                if (lang == null) return "";

                try {
                    string country = LanguageCountry;

                    if (country == null) {
                        if (lang.Equals("en"))
                            country = "GB";
                        else if (lang.Equals("pt"))
                            country = "PT";
                        else if (lang.Equals("da"))
                            country = "DK";
                        else
                            country = "";
                    }
                    return new UbiLocale(lang, country).GetCulture().DisplayName;
                }
                catch (Exception) {
                    return lang;
                }
            }
        }


        [ReadOnly(true)]
        public string Language => ValdazaResourceDescriptor.Language;

        [ReadOnly(true)]
        [Browsable(false)]
        public string LanguageCountry => ValdazaResourceDescriptor.LanguageCountry;

        [ReadOnly(true)]
        [Browsable(false)]
        public string LanguageVariant => ValdazaResourceDescriptor.LanguageVariant;

        /// <summary>
        /// Joins the non-empty parts with ", ", and each "first" flag comes from the current
        /// builder length, so separators appear only between present values. For example, no
        /// locale, theme "dark" and device "mobile" give "dark, mobile".
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public string VariantString {
            get {
                StringBuilder builder = new StringBuilder(100);

                // NullIfEmpty turns an empty DisplayLocale (a null language) into a skipped part.
                _addParameter(builder, UbiString.NullIfEmpty(DisplayLocale), true);
                _addParameter(builder, ThemeName, builder.Length == 0);
                _addParameter(builder, ThemeColor, builder.Length == 0);
                _addParameter(builder, Device, builder.Length == 0);
                _addParameter(builder, Version, builder.Length == 0);

                return builder.ToString();
            }
        }

        [ReadOnly(true)]
        public string Device {
            get => ValdazaResourceDescriptor.Device;
            set => ValdazaResourceDescriptor.Device = value;
        }


        [ReadOnly(true)]
        public string Version {
            get => ValdazaResourceDescriptor.Version;
            set => ValdazaResourceDescriptor.Version = value;
        }

        [ReadOnly(true)]
        public string ThemeName {
            get => ValdazaResourceDescriptor.ThemeName;
            set => ValdazaResourceDescriptor.ThemeName = value;
        }


        [ReadOnly(true)]
        public string ThemeColor {
            get => ValdazaResourceDescriptor.ThemeColor;
            set => ValdazaResourceDescriptor.ThemeColor = value;
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public string Locale {
            get => ValdazaResourceDescriptor.Locale;
            set => ValdazaResourceDescriptor.Locale = value;
        }

        /// <summary>
        /// Only the setter is overridden; it also mirrors the name into the descriptor's
        /// ResourceName so the descriptor stays in step.
        /// </summary>
        public override string Name {
            set {
                base.Name = value;
                ValdazaResourceDescriptor.ResourceName = value;
            }
        }
// ReSharper disable once VirtualMemberNeverOverridden.Global
        public virtual bool MayDoDirectPostLoad() {
            return true;
        }

        /// <summary>
        /// Returns false for null or non-ValdazaResource arguments; otherwise the result depends
        /// only on descriptor equality, not on file entry, counters or children.
        /// </summary>
        public bool valdazaEquals(object obj) {
            if (!(obj is ValdazaResource)) return false;

            // la key doit etre egalle par hypothese : on fait un test d'egalite quand mm pour verif.

            ValdazaResource res = (ValdazaResource) obj;

            if (ValdazaResourceDescriptor.Equals(res.ValdazaResourceDescriptor)) return true;

            return false;
        }


        #region implements ValdazaEngineInterface


        /// <summary>
        /// Property lookup is answered entirely by the descriptor.
        /// </summary>
        public string GetProperties(string pName) {
            return ValdazaResourceDescriptor.GetProperties(pName);
        }

        /// <summary>
        /// Both render hooks do nothing and report success.
        /// </summary>
        public ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm) {
            return ValdazaRenderResult.Ok;
        }

        public ValdazaRenderResult EndRender(RenderingContext ctx, DeviceElement elm) {
            return ValdazaRenderResult.Ok;
        }


        public ValdazaResource ResourceClone { get; set; }

        /// <summary>
        /// Throws the second time the same name is recorded. For example, "a", "b" and then "a"
        /// throws on the third call. Names are never removed here, so uniqueness holds for this
        /// resource's whole lifetime, and when the check is off or the table was not created,
        /// nothing happens.
        /// </summary>
        public void CheckNameUniq(string name) {
            if (!ValdazaEnvironment.CheckElementId) return;

            if (_nameElementCheck != null) {
                if (_nameElementCheck[name] != null) {
                    throw new UbiException("Element name are not uniq in this context: " + name);
                }

                _nameElementCheck[name] = UbiBoolean.True;
            }
        }

        public bool GetHiddenFlag(ProgEvalContext ctx) {
            // When DesignTimeHidden is unset, the value defaults to true, which means hidden.
            return ValdazaElement.GetBooleanValue(DesignTimeHidden, ctx, true); // default true for resource
        }


        // retourne le display Id ou l'id si il est absent
        public string GetDisplayId(ProgEvalContext ctx) {
            // Falls back to the element's name or id when no display id evaluates to a value.
            string res = ValdazaElement.GetStringValue(DesignTimeDisplayId, ctx);
            if (res == null) res = GetNameOrId(ctx);
            return res;
        }


        #endregion


        #region implements UbiCustomizable


        /// <summary>
        /// Reset to false by both Clone and UpdateFromClone.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public bool HasChangedBeforeSaving { set; get; }

        #region File Operation


        /// <summary>
        /// Requires an attached file entry and throws otherwise; the removal itself is done by the
        /// entry.
        /// </summary>
        public void DeleteFile() {
            if (_fileEntry == null)
                throw new UbiException(ResourceLocalizedStringsBase.ERR_RESOURCE_WITHOUT_FILE);

            _fileEntry.RemoveFileEntry();
        }


        #endregion


        #region XMLSerializable

        /// <summary>
        /// Uses the existing file entry; this throws when there is none, because no path is given.
        /// </summary>
        public void SaveResource(ValdazaWorld world) {
            SaveResource(world, null, false, false);
        }

        public void SaveResource(ValdazaWorld world, string path) {
            SaveResource(world, path, false, false);
        }

        // Si l'on a creer une nouvelle entry feuille de chaine (cas par ex, d'un page transforme partiellement/totalement en layout)
        // on utilise pas la chaine dans les composant xml, go + simple
        public void SaveResource(ValdazaWorld world, string path, bool isBackup, bool isChain) {
            // Without an entry, a path is required: a new entry is created there, this resource is
            // registered in it and, when isChain is set, becomes the entry's chain resource. The
            // path is then cleared so it is not passed again to SaveFileEntry. With an existing
            // entry, the given path is passed through unchanged.
            if (_fileEntry == null) {
                if (path == null) {
                    throw new UbiException("SaveResource : path is null, & no file entry");
                }

                _fileEntry = new FileEntry(path, null);
                _fileEntry.AddResource(this);
                if (isChain) _fileEntry.ChainResource = this;
                path = null;
            }


            _fileEntry.SaveFileEntry(world, path, isBackup);

            // Only a real save (not a backup) clears the fresh-clone markers on the entry and on
            // the resource.
            if (!isBackup) {
                _fileEntry.IsFreshClone = false;
                IsFreshClone = false;
            }
        }


        public override void UpdateXml(ValdazaWorld world, XmlDocument doc, XmlNode parentNode, string subResourceType,
                                       string prefix, string classPrefix) {
            // The incoming prefix and classPrefix arguments are replaced: the prefix is always the
            // short resource prefix, and the class prefix comes from the factory registered for
            // ResourceType.
            prefix = ValdazaResourceStrings.RESOURCE_PREFIX_SHORT;
            classPrefix = world.GetResourceFactory(ResourceType).ClassPrefix;

            base.UpdateXml(world, doc, parentNode, subResourceType, prefix, classPrefix);
        }


        /// <summary>
        /// Needs an attached file entry. The kernel node is nested under the resource element only
        /// when the entry has no chain resource. In that case the resource element is returned;
        /// otherwise the detached kernel node is returned, so a chained save emits only the forward
        /// content.
        /// </summary>
        public XmlElement UpdateXml(ValdazaWorld world, XmlDocument doc) {
            string prefix = ValdazaResourceStrings.RESOURCE_PREFIX_SHORT;
            string prefixKernel = world.GetResourceFactory(ResourceType).ResourcePrefix;
            string classPrefix = world.GetResourceFactory(ResourceType).ClassPrefix;

            // l'element courant
            XmlElement resource = doc.CreateElement(prefix, ResourceType, prefix);
            // The name attribute carries Identifier.
            resource.SetAttribute(ValdazaResourceStrings.ATTR_NAME, Identifier);

            // Ajout dans l'arbre
            XmlElement kernelNode = doc.CreateElement(prefixKernel, ResourceType, prefixKernel);
            if (_fileEntry.ChainResource == null) resource.AppendChild(kernelNode);

            // Update enfants
            base.UpdateXml(world, doc, resource, kernelNode, ResourceType, prefixKernel, classPrefix);

            // si on a fait une chaine on introduit juste forward
            if (_fileEntry.ChainResource == null) return resource;
            // Chained case: the caller receives the kernel node alone.
            return kernelNode;
        }

        #endregion

        [ReadOnly(true)]
        [Browsable(false)]
        public bool IsFreshClone { get; set; }

        [Browsable(false)]
        [ReadOnly(true)]
        public override bool IsResourceEditable => true;

        #region private

        /// <summary>
        /// Must run before any descriptor-backed property is used, because it creates the
        /// descriptor. ResourceType is then copied into it through the virtual getter, and
        /// _isNeedReload starts true, so a new resource reports that it needs loading.
        /// </summary>
        private void _init() {
            if (ValdazaEnvironment.CheckElementId) _nameElementCheck = new UbiHashtable();

            LoadCount = 0;
            CompileCount = 0;

            ValdazaResourceDescriptor = new ValdazaResourceDescriptor();
            ValdazaResourceDescriptor.ResourceType = ResourceType;

            _isNeedReload = true;
        }

        #endregion
        #endregion


        #region UI




        /// <summary>
        /// Null or empty values are skipped entirely; a ", " separator is written only when first
        /// is false.
        /// </summary>
        private void _addParameter(StringBuilder builder, string str, bool first) {
            if (string.IsNullOrEmpty(str)) return;
            if (!first) builder.Append(", ");

            builder.Append(str);
        }


        /// <summary>
        /// Formats the output as "type : name" and adds the non-empty variant parts in parentheses,
        /// for example "T : home (fr, dark)". The secondary version key is shown only when it
        /// equals "upload".
        /// </summary>
        public override string ToString() {
            string display = ResourceType + " : " + GetName(null);

            StringBuilder variantBuffer = new StringBuilder();

            _addParameter(variantBuffer, Language, variantBuffer.Length == 0);
            _addParameter(variantBuffer, ThemeName, variantBuffer.Length == 0);
            _addParameter(variantBuffer, ThemeColor, variantBuffer.Length == 0);
            _addParameter(variantBuffer, Device, variantBuffer.Length == 0);
            _addParameter(variantBuffer, Version, variantBuffer.Length == 0);

            string vss = VersionSecKey;
            if (vss != null && vss.Equals("upload"))
                _addParameter(variantBuffer, vss, variantBuffer.Length == 0);

            if (variantBuffer.Length > 0) display = display + " (" + variantBuffer + ")";

            return display;
        }

        /// <summary>
        /// Layout and style resources show the theme name and color. Dictionaries show the theme
        /// when IsThemeObject is true, and otherwise their name and language. Other types keep the
        /// plain "type : name" text, and an empty variant list still leaves the trailing text in
        /// place.
        /// </summary>
        public string ToSDString() {
            string display = ResourceType + " : " + GetName(null);
            StringBuilder variantBuffer = new StringBuilder();
            if (ResourceType.Equals(ValdazaResourceStrings.LAYOUT_RESOURCE)) {
                _addParameter(variantBuffer, ThemeName, variantBuffer.Length == 0);
                _addParameter(variantBuffer, ThemeColor, variantBuffer.Length == 0);
                display = EngineLocalizedStringsBase.THEME_STRING + " : " + variantBuffer + ".";
            }
            else if (ResourceType.Equals(ValdazaResourceStrings.DICTIONARY_RESOURCE)) {
                if (IsThemeObject()) {
                    _addParameter(variantBuffer, ThemeName, variantBuffer.Length == 0);
                    _addParameter(variantBuffer, ThemeColor, variantBuffer.Length == 0);
                    display = EngineLocalizedStringsBase.THEME_STRING + " : " + variantBuffer + ".";
                }
                else {
                    _addParameter(variantBuffer, Language, variantBuffer.Length == 0);
                    display = EngineLocalizedStringsBase.DICT_STRING + " : " + GetName(null) + " / " +
                              variantBuffer;
                }
            }
            else if (ResourceType.Equals(ValdazaResourceStrings.STYLE_RESOURCE)) {
                _addParameter(variantBuffer, ThemeName, variantBuffer.Length == 0);
                _addParameter(variantBuffer, ThemeColor, variantBuffer.Length == 0);
                display = EngineLocalizedStringsBase.STYLE_STRING + " : " + variantBuffer + ".";
            }
            return display;
        }

        /// <summary>
        /// Full mode writes one labelled line per value, including the stamps; short mode writes
        /// the counters, flags and keys on a single line and ends it with NewLine.
        /// </summary>
        public void ToString(bool shortMode, LogHelper log) {
            if (!shortMode) {
                log.Append(30, "Key");
                log.AppendLn(Key);

                log.Append(30, "Var Key : ");
                log.AppendLn(VariantKey);

                log.Append(30, "Load");
                log.AppendLn(LoadCount.ToString());

                log.Append(30, "Compile");
                log.AppendLn(CompileCount.ToString());

                log.Append(30, "Delay");
                log.AppendLn(DelayLoad.ToString());

                log.Append(30, "IsNeed");
                log.AppendLn(_isNeedReload.ToString());

                log.Append(30, "LoadHeaderStamp");
                log.AppendLn(Convert.ToString(LastLoadingHeaderDate));

                log.Append(30, "LoadChildStamp");
                log.AppendLn(Convert.ToString(_loadChildStamp));

                log.Append(30, "LastCompileStamp");
                log.AppendLn(Convert.ToString(_lastCompileStamp));
            }
            else {
                log.Append("Load: ");
                log.Append(10, LoadCount.ToString());

                log.Append("Comp: ");
                log.Append(10, CompileCount.ToString());

                log.Append("Delay: ");
                log.Append(10, DelayLoad.ToString());

                log.Append("NeedRel: ");
                log.Append(10, _isNeedReload.ToString());

                log.Append("NeedComp: ");
                log.Append(10, IsNeedCompilation.ToString());

                log.Append("Key : ");
                log.Append(50, Key);

                log.Append("Var Key : ");
                log.Append(100, VariantKey);

                log.NewLine();
            }
        }

        #endregion


        #region IObject implementation

        /// <summary>
        /// The unique id is the Identifier.
        /// </summary>
        public override string UniqId => Identifier;

        /// <summary>
        /// Clones with no parent element.
        /// </summary>
        public object Clone() {
            return Clone(null);
        }

        /// <summary>
        /// After the base copies the clone's content back, the resource counts as unchanged.
        /// </summary>
        public override void UpdateFromClone(ValdazaResource clone) {
            base.UpdateFromClone(clone);

            HasChangedBeforeSaving = false;
        }


        /// <summary>
        /// The descriptor is cloned separately, so key edits on the copy do not affect the
        /// original. The copy has no file entry, so it needs a path on its first SaveResource, and
        /// it stays marked as fresh until a non-backup save. CompileCount is not reset here.
        /// </summary>
        public override object Clone(ValdazaElement parentElement) {
            ValdazaResource res = (ValdazaResource) base.Clone(parentElement);


            res.ValdazaResourceDescriptor = (ValdazaResourceDescriptor) ValdazaResourceDescriptor.Clone();

            res._fileEntry = null;
            res.LoadCount = 0;
            res._markForRemoval = false;
            res._isNeedReload = true;
            res.HasChangedBeforeSaving = false;
            res.IsFreshClone = true;


            return res;
        }

        /// <summary>
        /// LoadXml throws an XmlException on malformed input before any child is reset.
        /// </summary>
        public void UpdateFromString(ValdazaResourceManager rm, string xmlString) {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlString);
            UpdateFromXmlNode(rm, doc.DocumentElement);
        }

        /// <summary>
        /// Children are reset first and then fully reloaded from the XML. A node whose name
        /// contains "resource" is treated as a wrapper: its first child holds the control
        /// information and that child's first child starts the content. Any other node is itself
        /// the control information.
        /// </summary>
        public void UpdateFromXmlNode(ValdazaResourceManager rm, XmlNode node) {
            UnconditionalResetChild();

            string name = node.Name;
            XmlNode controlInformation = null;
            XmlNode firstChildNode = null;

            if (name.IndexOf("resource") >= 0) {
                // un node resource, il ressemble cependant a tout les autres
                controlInformation = node.FirstChild;
                if (controlInformation != null) {
                    firstChildNode = controlInformation.FirstChild;
                }
            }
            else {
                // on veut plus t'avoir a montrer le node "resource" 
                controlInformation = node;
                firstChildNode = node.FirstChild;
            }

            rm.Parser.LoadResourceChilds(this, this, ValdazaResourceDescriptor.Type, firstChildNode, controlInformation);
        }

        #endregion

        /// <summary>
        /// _init runs after the base constructor, so the descriptor does not exist yet while the
        /// base constructor runs.
        /// </summary>
        public ValdazaResource(Factory factory, object parent) : base(factory, parent) {
            _init();
        }

        /// <summary>
        /// Registered with empty tag name and prefix; because the factory is abstract, it cannot
        /// create instances.
        /// </summary>
        public static Factory FACTORY = new Factory("ValdazaResource", "", "", typeof(ValdazaResource));


        #region Factory


        /// <summary>
        /// Declares the resource-level properties, each built with this factory, two names and a
        /// value domain. The locale property is the only one whose two names differ ("locale" and
        /// "language").
        /// </summary>
        public new class Factory : ValdazaRenderChainedElement.Factory {
            public readonly UbiValdazaProperty LocaleProperty;

            public readonly UbiValdazaProperty DeviceProperty;

            public readonly UbiValdazaProperty VersionProperty;

            public readonly UbiValdazaProperty ThemeNameProperty;

            public readonly UbiValdazaProperty ThemeColorProperty;

            public readonly UbiValdazaProperty DesignTimeHiddenProperty;

            public readonly UbiValdazaProperty DesignTimeDisplayIdProperty;

            public readonly UbiValdazaProperty DesignTimeDisplayModeProperty;

            public readonly UbiValdazaProperty DesignTimePreExecProperty;

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) :
                base(name, valdazaTagName, valdazaTagPrefix, tp) {
                LocaleProperty = new UbiValdazaProperty(this, "locale", "language",
                    UbiString.DefaultDomain);

                DeviceProperty = new UbiValdazaProperty(this, "device", "device",
                    UbiString.DefaultDomain);

                VersionProperty = new UbiValdazaProperty(this, "version", "version",
                    UbiString.DefaultDomain);

                ThemeNameProperty = new UbiValdazaProperty(this, "themeName", "themeName",
                    UbiString.DefaultDomain);

                ThemeColorProperty = new UbiValdazaProperty(this, "themeColor",
                    "themeColor",
                    UbiString.DefaultDomain);

                DesignTimeHiddenProperty = new UbiValdazaProperty(this, "designTimeHidden",
                    "designTimeHidden", UbiBoolean.DefaultDomain);

                DesignTimeDisplayIdProperty = new UbiValdazaProperty(this, "designTimeDisplayId",
                    "designTimeDisplayId", UbiString.DefaultDomain);

                DesignTimeDisplayModeProperty = new UbiValdazaProperty(this,
                    "designTimeDisplayMode", "designTimeDisplayMode",
                    UbiCSharpEnum.Domain.MakeDomain(typeof(DesignTimeDisplayModeEnum), true));

                DesignTimePreExecProperty = new UbiValdazaProperty(this, "designTimePreExec",
                    "designTimePreExec",
                    UbiString.DefaultDomain);
            }

            /// <summary>
            /// Marked abstract, and CreateObject always throws, so only concrete subclass factories
            /// can produce objects.
            /// </summary>
            public override bool IsAbstract => true;

            public override bool IsEditEnabled => false;


            public override UbiSerializableObject CreateObject(object parent) {
                throw new UbiException(" class");
            }
        }

        #endregion


        #region design time overload

        /// <summary>
        /// Kept as object so that an unset value (null) can be told apart from an explicit false.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [Category("DesignTime")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public object DesignTimeHidden { get; set; }

        /// <summary>
        /// An unset value means hidden (true); otherwise the boxed boolean is unboxed.
        /// </summary>
        public bool GetDesignTimeHidden() {
            if (DesignTimeHidden == null) return true;

            return UbiBoolean.Unbox(DesignTimeHidden);
        }

        [Browsable(false)]
        [ReadOnly(true)]
        [Category("DesignTime")]
        public string DesignTimeDisplayId { get; set; }

        public string GetDesignTimeDisplayId() {
            return DesignTimeDisplayId;
        }


        [Browsable(false)]
        [ReadOnly(true)]
        [Category("DesignTime")]
        [TypeConverter(typeof(UbiNullEnumConverter))]
        public DesignTimeDisplayModeEnum? DesignTimeDisplayMode { get; set; }

        /// <summary>
        /// An unset mode defaults to Hier, so this never returns null.
        /// </summary>
        public DesignTimeDisplayModeEnum? GetDesignTimeDisplayMode() {
            if (DesignTimeDisplayMode == null) return DesignTimeDisplayModeEnum.Hier;

            return DesignTimeDisplayMode;
        }

        [Browsable(false)]
        [ReadOnly(true)]
        [Category("DesignTime")]
        public string DesignTimePreExec { get; set; }

        public string GetDesignTimePreExec() {
            return DesignTimePreExec;
        }

        #endregion

        /// <summary>
        /// Pure pass-through to the base compile of expressions.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext) {
            base.CompileExpression(compileContext);
        }


        /// <summary>
        /// Pure pass-through to the base propagation.
        /// </summary>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter) {
            return base.PropagateOperationToExpression(operation, parameter);
        }

        /// <summary>
        /// No resolver at this level; returns null unless overridden.
        /// </summary>
        public virtual IResolve Resolver => null;


        /// <summary>
        /// Set only by Reload, so it stays null until the first reload.
        /// </summary>
        public UbiTimestamp LastLoadingHeaderDate { get; private set; }
    }
}
