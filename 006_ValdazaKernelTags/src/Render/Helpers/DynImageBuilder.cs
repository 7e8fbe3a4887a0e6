/*
 * Builds and caches state images under a theme, colour and language folder of the site, and
 * exposes their URLs and local paths. There is an over and an off image, or a single image when
 * NoSubState is set. The getters render lazily: the first call with an unset field runs
 * _preRender, which names the files and has _checkAndCreateImage rebuild a file only when its
 * metadata differs from what was saved for that path. A per-site cache in _needVerif lets each
 * output path skip that check after its first visit, until script or datasource versions change.
 * Subclasses supply the drawing, extra metadata, a file-name suffix and the background lookup
 * mode.
 */
namespace Valdaza.Kernel.Tags.Render.Helpers
{
    using Valdaza.Kernel.Core.Core;
    using Valdaza.Kernel.Core.FileManager;
    using Valdaza.Kernel.Core.Render;
    using Valdaza.Kernel.Tools.Image;
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Diagnostics;

    public abstract class DynImageBuilder
    {
        /// <summary>
        /// These are set in the static constructor. OFF_KEY and OVER_KEY are appended to ImageKey
        /// to form state file names and background keys. PNG_KEY and JPEG_KEY are the extensions,
        /// picked by device PNG support.
        /// </summary>
        protected static readonly string DYNAMIC_IMAGE_FOLDER;
        protected static readonly string DYNAMIC_IMAGE_PATH;
        protected static readonly string PNG_KEY;
        protected static readonly string JPEG_KEY;
        protected static readonly string TIF_KEY;
        protected static readonly string GIF_KEY;
        protected static readonly string OFF_KEY;
        protected static readonly string OVER_KEY;
        private string _name;
        private string _encodeName;
        private string _defImgKey;
        private string _missMode;
        private bool _invert;
        private string _onMouseOver;
        private string _onMouseOut;
        private string _onMouseOn;
        private string _onMouseOverLocalPath;
        private string _onMouseOutLocalPath;
        private string _onMouseOnLocalPath;
        /// <summary>
        /// Background path and key behind the current image. Subclasses set them in CreateImage,
        /// and _checkAndCreateImage records them in the metadata so that a changed background
        /// forces a rebuild.
        /// </summary>
        protected string _bgFilePath;
        protected string _bgFileKey;
        /// <summary>
        /// Shared by all instances; the Name setter locks it because Random is not thread-safe.
        /// </summary>
        private static readonly Random _rand = new Random();
        /// <summary>
        /// Maps each site name to a DynImageCacheEntry; access to the map itself is guarded by its
        /// SyncRoot.
        /// </summary>
        private static readonly UbiHashtable _dynImageCache;

        static DynImageBuilder()
        {
            DYNAMIC_IMAGE_FOLDER = FileManager.DIR_DYNIMAGES;
            // The trailing separator lets theme, colour and language folder names be appended
            // directly.
            DYNAMIC_IMAGE_PATH = DYNAMIC_IMAGE_FOLDER + Path.DirectorySeparatorChar;
            PNG_KEY = ".png";
            JPEG_KEY = ".jpg";
            TIF_KEY = ".tif";
            GIF_KEY = ".gif";
            OFF_KEY = "_off";
            OVER_KEY = "_over";
            _dynImageCache = new UbiHashtable();
        }

        protected abstract void PreRenderInit();
        /// <summary>
        /// Each URL and path getter runs _preRender while its field is still null, and _preRender
        /// fills all six fields at once. So the first getter call on a builder may create image
        /// files.
        /// </summary>
        public string GetOnMouseOverUrl(RenderingContext ctx)
        {
            if (this._onMouseOver == null)
            {
                this._preRender(ctx);
            }
            return this._onMouseOver;
        }

        public string GetOnMouseOnUrl(RenderingContext ctx)
        {
            if (this._onMouseOn == null)
            {
                this._preRender(ctx);
            }
            return this._onMouseOn;
        }

        public string GetOnMouseOutUrl(RenderingContext ctx)
        {
            if (this._onMouseOut == null)
            {
                this._preRender(ctx);
            }
            return this._onMouseOut;
        }

        public string GetDefaultUrl(RenderingContext ctx) =>
            this.GetOnMouseOutUrl(ctx);

        public string GetOnMouseOverPath(RenderingContext ctx)
        {
            if (this._onMouseOverLocalPath == null)
            {
                this._preRender(ctx);
            }
            return this._onMouseOverLocalPath;
        }

        public string GetOnMouseOnPath(RenderingContext ctx)
        {
            if (this._onMouseOnLocalPath == null)
            {
                this._preRender(ctx);
            }
            return this._onMouseOnLocalPath;
        }

        public string GetOnMouseOutPath(RenderingContext ctx)
        {
            if (this._onMouseOutLocalPath == null)
            {
                this._preRender(ctx);
            }
            return this._onMouseOutLocalPath;
        }

        public string GetDefaultPath(RenderingContext ctx) =>
            this.GetOnMouseOutPath(ctx);

        /// <summary>
        /// Mangles the name and keeps at most 8 characters, passing a null result through
        /// unchanged. The output becomes part of every generated file name.
        /// </summary>
        public static string _encodeNameFunc(string name)
        {
            string mangled = UbiString.Mangle(name);
            if ((mangled != null) && (mangled.Length > 8))
            {
                mangled = mangled.Substring(0, 8);
            }
            return mangled;
        }

        /// <summary>
        /// PreRenderInit runs first, then the over image is checked before the off image. Only
        /// after that are the URLs and paths built, using the same names _getKey produced for the
        /// files.
        /// </summary>
        protected void _preRender(RenderingContext ctx)
        {
            this.PreRenderInit();
            string createdFile = null;
            // The folders nest as theme, then colour, then language. Each ends with a separator,
            // and languagePath is where the files are written.
            string themePath = DYNAMIC_IMAGE_PATH + ctx.Session.ThemeName + Path.DirectorySeparatorChar;
            string colorPath = themePath + ctx.Session.ThemeColor + Path.DirectorySeparatorChar;
            string languagePath = colorPath + ctx.Session.Language + Path.DirectorySeparatorChar;
            if (this.ImageKey != null)
            {
                if (!this.NoSubState)
                {
                    this._checkAndCreateImage(DYNAMIC_IMAGE_PATH, themePath, colorPath, languagePath, OVER_KEY, OVER_KEY, ctx);
                    createdFile = this._checkAndCreateImage(DYNAMIC_IMAGE_PATH, themePath, colorPath, languagePath, OFF_KEY, OFF_KEY, ctx);
                }
                else
                {
                    createdFile = this._checkAndCreateImage(DYNAMIC_IMAGE_PATH, themePath, colorPath, languagePath, string.Empty, string.Empty, ctx);
                }
                if (createdFile == null)
                {
                    this._onMouseOver = null;
                    this._onMouseOut = null;
                    this._onMouseOn = null;
                    return;
                }
            }
            else
            {
                // Without ImageKey no file name can be built, so a missing ImageKey is reported as
                // an error.
                throw new UbiException("All dynimage must have a image-key attribut. ");
            }
            string overFile = null;
            string outFile = null;
            // With Invert set, the over URL points at the file made with OFF_KEY and the out URL
            // at the OVER_KEY file. The on URL and path always equal the over ones.
            if (!this.NoSubState)
            {
                if (this._invert)
                {
                    overFile = this._getKey(ctx, OFF_KEY);
                    outFile = this._getKey(ctx, OVER_KEY);
                }
                else
                {
                    overFile = this._getKey(ctx, OVER_KEY);
                    outFile = this._getKey(ctx, OFF_KEY);
                }
            }
            else
            {
                outFile = this._getKey(ctx, string.Empty);
            }
            // URLs are built from the site URL path with FSc, and local paths from the site local
            // path with BSc. Both are followed by the same languagePath and file name.
            string urlPath = FileManager.FormatURI(ctx.Site.UrlPath + FileManager.FSc + languagePath);
            this._onMouseOver = urlPath + overFile;
            this._onMouseOut = urlPath + outFile;
            this._onMouseOn = urlPath + overFile;
            string localPath = ctx.Site.LocalPath + FileManager.BSc + languagePath;
            this._onMouseOverLocalPath = localPath + overFile;
            this._onMouseOutLocalPath = localPath + outFile;
            this._onMouseOnLocalPath = localPath + overFile;
        }

        /// <summary>
        /// Builds the file name from ImageKey with slashes turned into underscores, then the state
        /// key, an underscore and the encoded name. The optional Key and the session version key
        /// follow, then an extension picked by PNG support. For example, ImageKey "btn/save", state
        /// "_over", encoded name "ab12", Key null, version "v3" and PNG support give
        /// "btn_save_over_ab12_v3.png".
        /// </summary>
        private string _getKey(RenderingContext ctx, string stateKey)
        {
            StringBuilder builder = new StringBuilder(0x64);
            builder.Append(this.ImageKey.Replace('/', '_') + stateKey + "_" + this._encodeName);
            string key = this.Key;
            if (key != null)
            {
                builder.Append("_" + key);
            }
            string versionKey = ctx.Session.CurrentVersionSecKey;
            if (versionKey != null)
            {
                builder.Append("_" + versionKey);
            }
            if (ctx.DeviceCapabilities.HasPngSupport)
            {
                builder.Append(PNG_KEY);
            }
            else
            {
                builder.Append(JPEG_KEY);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the site-relative path of the state image, creating or rebuilding the file when
        /// needed. storePath1 to storePath4 are nested folders, with storePath4 the deepest. On
        /// every path it leaves _width and _height set, either through CreateImage or from the
        /// existing file's image info.
        /// </summary>
        private string _checkAndCreateImage(string storePath1, string storePath2, string storePath3, string storePath4, string stateKey, string stateKeyBis, RenderingContext context)
        {
            ValdazaCounter counter = context.Session.Counters;
            string relativePath = storePath4 + this._getKey(context, stateKey);
            string outputPath = context.Site.LocalPath + Path.DirectorySeparatorChar + relativePath;
            // A missing file forces creation even when the cache says this path was already
            // checked.
            bool create = !File.Exists(outputPath);
            if (DynImageBuilder._needVerif(context, outputPath) || create)
            {
                if (counter != null)
                {
                    counter.DoGlobalEvent(ValdazaCounter.EVT_CHECK_DYNIMAGE);
                }
                UbiValdazaPerfMonitor.IncrementCheckDynimage(context.Site.SiteName);
                // The current metadata holds the builder settings, the state and any subclass
                // extras, plus the background's path, key, size and date added below. Any
                // difference from the stored metadata triggers a rebuild.
                FileMetaInfo metaInfo = new FileMetaInfo();
                metaInfo.SetProperties("name", this._encodeName);
                metaInfo.SetProperties("missMode", this._missMode);
                metaInfo.SetProperties("defImg", this._defImgKey);
                metaInfo.SetProperties("imageKey", this.ImageKey);
                metaInfo.SetProperties("stateKey", stateKey);
                this.FillMetaInfo(metaInfo, stateKey);
                FileMetaInfo storedMetaInfo = new FileMetaInfo();
                storedMetaInfo.LoadFromFile(outputPath);
                // This starts from the background recorded last time. A recorded key is resolved
                // again, so a moved file is followed. A key with no entry gives an empty path,
                // which fails File.Exists and records -1 for size and date.
                this._bgFilePath = storedMetaInfo.GetProperties("oldBgFilePath");
                this._bgFileKey = storedMetaInfo.GetProperties("oldBgFileKey");
                if (this._bgFileKey != null)
                {
                    FileEntry bgEntry = context.TryGetFileEntry(this._bgFileKey);
                    if (bgEntry == null)
                    {
                        this._bgFilePath = "";
                    }
                    else
                    {
                        this._bgFilePath = bgEntry.LocalPath;
                    }
                }
                if (this._bgFilePath != null)
                {
                    metaInfo.SetProperties("oldBgFilePath", this._bgFilePath);
                    metaInfo.SetProperties("oldBgFileKey", this._bgFileKey);
                    if (File.Exists(this._bgFilePath))
                    {
                        FileInfo bgInfo = new FileInfo(this._bgFilePath);
                        metaInfo.SetProperties("fileSize", bgInfo.Length.ToString());
                        metaInfo.SetProperties("fileDate", bgInfo.LastWriteTime.ToString());
                    }
                    else
                    {
                        metaInfo.SetProperties("fileSize", "-1");
                        metaInfo.SetProperties("fileDate", "-1");
                    }
                }
                // For example, a background rewritten since the last build has a new size or date,
                // so the two metadata sets differ.
                if (!metaInfo.Equals(storedMetaInfo))
                {
                    create = true;
                }
                if (create)
                {
                    string sitePath = context.Site.LocalPath + Path.DirectorySeparatorChar;
                    // The folders are created from the outermost inward, and only when the deepest
                    // one is missing.
                    if (!Directory.Exists(sitePath + storePath4))
                    {
                        Directory.CreateDirectory(sitePath + storePath1);
                        Directory.CreateDirectory(sitePath + storePath2);
                        Directory.CreateDirectory(sitePath + storePath3);
                        Directory.CreateDirectory(sitePath + storePath4);
                    }
                    if (counter != null)
                    {
                        counter.DoGlobalEvent(ValdazaCounter.EVT_CREATE_DYNIMAGE);
                    }
                    UbiValdazaPerfMonitor.IncrementCreateDynimage(context.Site.SiteName);
                    // CreateImage may set _bgFilePath and _bgFileKey to the background it actually
                    // used, so the background details are written again afterwards. The metadata
                    // is saved only after the image exists.
                    this.CreateImage(context, stateKey, stateKeyBis, outputPath);
                    if (this._bgFilePath != null)
                    {
                        FileInfo createdBgInfo = new FileInfo(this._bgFilePath);
                        metaInfo.SetProperties("fileSize", createdBgInfo.Length.ToString());
                        metaInfo.SetProperties("fileDate", createdBgInfo.LastWriteTime.ToString());
                        metaInfo.SetProperties("oldBgFilePath", this._bgFilePath);
                        metaInfo.SetProperties("oldBgFileKey", this._bgFileKey);
                    }
                    metaInfo.SaveToFile(outputPath);
                }
                else
                {
                    // With no rebuild, the size is read from the existing file through the file
                    // manager, which must have an entry for it.
                    FileEntry entry = context.GetFileEntry(outputPath);
                    if (entry == null)
                    {
                        throw new UbiException("internal error");
                    }
                    ImageInfo imageInfo = entry.GetImageInfo(context);
                    this._width = imageInfo.Width;
                    this._height = imageInfo.Height;
                }
            }
            else
            {
                // The path was already checked since the last invalidation, so only the size is
                // read.
                FileEntry entry = context.GetFileEntry(outputPath);
                if (entry == null)
                {
                    throw new UbiException("internal error");
                }
                ImageInfo imageInfo = entry.GetImageInfo(context);
                this._width = imageInfo.Width;
                this._height = imageInfo.Height;
            }
            return relativePath;
        }

        protected abstract void FillMetaInfo(FileMetaInfo fmInfo, string stateKey);
        protected abstract void CreateImage(RenderingContext context, string stateKey, string stateKeyBis, string outputFile);
        protected abstract bool UseSeparateBackgroundImage();

        public int Width => this._width;

        public int Height => this._height;

        public string MissMode
        {
            set
            {
                this._missMode = value;
            }
        }

        /// <summary>
        /// When true, a single image with no state key is made, and only the out URL and path name
        /// a file.
        /// </summary>
        public bool NoSubState { get; set; }

        public string DefImageKey
        {
            set
            {
                this._defImgKey = value;
            }
        }

        public string Name
        {
            // Setting null generates a random name: "X" plus part of a random double's text, with
            // '.' replaced by 'x'. The encoded name is recomputed on every set.
            set
            {
                this._name = value;
                if (this._name == null)
                {
                    string random;
                    lock (_rand)
                    {
                        random = _rand.NextDouble().ToString();
                    }
                    this._name = "X" + UbiString.SubString(random.Replace('.', 'x'), 1, 8);
                }
                this._encodeName = DynImageBuilder._encodeNameFunc(this._name);
            }
        }

        public string ImageKey { get; set; }

        public bool Invert
        {
            set
            {
                this._invert = value;
            }
        }

        /// <summary>
        /// These are the default sizes before any image is checked. They are overwritten by
        /// CreateImage or read from the existing file, so Width and Height are meaningful after a
        /// getter has run _preRender.
        /// </summary>
        protected int _height = 0x10;

        protected int _width = 0x10;

        /// <summary>
        /// With separate backgrounds, the lookup tries ImageKey plus stateKey, then ImageKey plus
        /// stateKeyBis; otherwise it tries ImageKey alone. If nothing is found, missMode decides:
        /// "none" returns null, "empty" retries with the key "empty", and "default" retries with
        /// DefImageKey, which must be set. For example, ImageKey "btn" with state "_over" tries
        /// "btn_over", and on a miss with mode "empty" it tries "empty_over".
        /// </summary>
        protected BgGetResult _getStdBased(RenderingContext context, string stateKey, string stateKeyBis)
        {
            string bgKey;
            bool separateBackground = this.UseSeparateBackgroundImage();
            FileEntry bgEntry = null;
            if (separateBackground)
            {
                bgKey = this.ImageKey + stateKey;
                bgEntry = context.TryGetFileEntry(bgKey);
                if (bgEntry == null)
                {
                    bgKey = this.ImageKey + stateKeyBis;
                    bgEntry = context.TryGetFileEntry(bgKey);
                }
            }
            else
            {
                bgKey = this.ImageKey;
                bgEntry = context.TryGetFileEntry(bgKey);
            }
            if (bgEntry == null)
            {
                if (this._missMode != null)
                {
                    string missKey = null;
                    if (this._missMode.Equals("none"))
                    {
                        return null;
                    }
                    if (this._missMode.Equals("empty"))
                    {
                        missKey = "empty";
                    }
                    else if (this._missMode.Equals("default"))
                    {
                        if (this._defImgKey == null)
                        {
                            throw new UbiException(RenderLocalizedStringsBase.ERR_MISSING_DEFIMG);
                        }
                        missKey = this._defImgKey;
                    }
                    if (separateBackground)
                    {
                        bgKey = missKey + stateKey;
                        bgEntry = context.TryGetFileEntry(bgKey);
                        if (bgEntry == null)
                        {
                            bgKey = missKey + stateKeyBis;
                            bgEntry = context.TryGetFileEntry(bgKey);
                        }
                    }
                    else
                    {
                        bgKey = missKey;
                        bgEntry = context.TryGetFileEntry(bgKey);
                    }
                }
                // Reached when no lookup succeeded, including when no missMode is set.
                if (bgEntry == null)
                {
                    throw new UbiException("can\'t find an image to construct this dynimage with key " + this.ImageKey + "/" + stateKey);
                }
            }
            return new BgGetResult(bgEntry, bgEntry.LocalPath, bgKey);
        }

        /// <summary>
        /// Returns true the first time a site sees outputFile since that site's cache was last
        /// invalidated. The global lock is held only to find or add the site's entry. The version
        /// check and lookup run under that entry's own lock, so different sites don't wait on each
        /// other.
        /// </summary>
        private static bool _needVerif(RenderingContext context, string outputFile)
        {
            DynImageCacheEntry entry;
            object cacheLock = _dynImageCache.SyncRoot;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(cacheLock, ref lockTaken);
                string siteName = context.Site.SiteName;
                entry = (DynImageCacheEntry)_dynImageCache[siteName];
                if (entry == null)
                {
                    entry = new DynImageCacheEntry();
                    _dynImageCache[siteName] = entry;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(cacheLock);
                }
            }
            UbiLock entryLock = entry.Lock;
            lockTaken = false;
            bool needVerif;
            try
            {
                Monitor.Enter(entryLock, ref lockTaken);
                FileManager fileManager = context.FileManager;
                string siteName = context.Site.SiteName;
                entry.CheckInvalidation(fileManager, siteName);
                needVerif = entry.NeedVerif(outputFile);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(entryLock);
                }
            }
            return needVerif;
        }

        /// <summary>
        /// The format follows the same HasPngSupport test that _getKey uses for the extension, so
        /// the file name and its content agree.
        /// </summary>
        protected static void SaveToFile(RenderingContext context, Image image, string outputFile)
        {
            if (context.DeviceCapabilities.HasPngSupport)
            {
                ImageHelper.SaveToFile(image, outputFile, "png");
            }
            else
            {
                ImageHelper.SaveToFile(image, outputFile, "jpeg");
            }
        }

        /// <summary>
        /// Optional extra segment for file names; null adds none.
        /// </summary>
        protected abstract string Key { get; }

        /// <summary>
        /// Per-site record of the output paths checked since the master ("_global") and site script
        /// and datasource versions were last seen.
        /// </summary>
        private class DynImageCacheEntry
        {
            public DynImageCacheEntry()
            {
                this.Lock = new UbiLock();
                this._masterScriptVersion = -1;
                this._masterDatasourceVersion = -1;
                this._siteScriptVersion = -1;
                this._siteDatasourceVersion = -1;
                this._fileEntry = new UbiHashtable(this.Lock);
            }

            /// <summary>
            /// Any change among the four versions clears the checked paths. The fields start at -1
            /// and take the current versions on every call.
            /// </summary>
            internal void CheckInvalidation(FileManager fm, string siteName)
            {
                int masterScriptVersion = fm.GetScriptVersion("_global");
                int masterDatasourceVersion = fm.GetDataSourceVersion("_global");
                int siteScriptVersion = fm.GetScriptVersion(siteName);
                int siteDatasourceVersion = fm.GetDataSourceVersion(siteName);
                if ((((this._masterDatasourceVersion != masterDatasourceVersion) || (this._masterScriptVersion != masterScriptVersion)) || (this._siteDatasourceVersion != siteDatasourceVersion)) || (this._siteScriptVersion != siteScriptVersion))
                {
                    this._fileEntry.Clear();
                }
                this._masterScriptVersion = masterScriptVersion;
                this._masterDatasourceVersion = masterDatasourceVersion;
                this._siteScriptVersion = siteScriptVersion;
                this._siteDatasourceVersion = siteDatasourceVersion;
            }

            /// <summary>
            /// Marks the path as checked, with the stored value serving only as a marker. Returns
            /// true only if the path was not marked before.
            /// </summary>
            internal bool NeedVerif(string outputFile)
            {
                object checkedMark = this._fileEntry[outputFile];
                this._fileEntry[outputFile] = false;
                if (checkedMark != null)
                {
                    return false;
                }
                return true;
            }

            internal UbiLock Lock { get; }

            private readonly UbiHashtable _fileEntry;
            private int _masterScriptVersion;
            private int _masterDatasourceVersion;
            private int _siteScriptVersion;
            private int _siteDatasourceVersion;
        }

        /// <summary>
        /// Result of _getStdBased: the background entry, its local path and the key it was found
        /// under.
        /// </summary>
        protected class BgGetResult
        {
            public BgGetResult(FileEntry bgFileEntry, string bgFilePath, string bgFileKey)
            {
                this.BgFileEntry = bgFileEntry;
                this.BgFilePath = bgFilePath;
                this.BgFileKey = bgFileKey;
            }
            public string BgFilePath { get; }
            public string BgFileKey { get; }
            public FileEntry BgFileEntry { get; }
        }
    }
}
