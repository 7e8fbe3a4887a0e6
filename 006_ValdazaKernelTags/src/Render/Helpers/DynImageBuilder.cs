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

    /// <summary>
    /// Base for images generated per theme, colour and language and cached on disk under the site's
    /// local path. Each output file keeps a sidecar of metadata so it can be rebuilt when its
    /// background source changes.
    /// </summary>
    public abstract class DynImageBuilder
    {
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
        protected string _bgFilePath;
        protected string _bgFileKey;
        private static readonly Random _rand = new Random();
        private static readonly UbiHashtable _dynImageCache;

        static DynImageBuilder()
        {
            DYNAMIC_IMAGE_FOLDER = FileManager.DIR_DYNIMAGES;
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
        /// The URL and path getters build their values on first use; when creation yields no image,
        /// the URLs stay null and every later call tries again.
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
        /// Mangled names are cut to at most 8 characters so generated file names stay short; a null
        /// result is passed through as null.
        /// </summary>
        public static string _encodeNameFunc(string name)
        {
            string text1 = UbiString.Mangle(name);
            if ((text1 != null) && (text1.Length > 8))
            {
                text1 = text1.Substring(0, 8);
            }
            return text1;
        }

        /// <summary>
        /// Output folder nests theme, then colour, then language, so every combination gets its own
        /// image set.
        /// </summary>
        protected void _preRender(RenderingContext ctx)
        {
            this.PreRenderInit();
            string text1 = null;
            string text2 = DYNAMIC_IMAGE_PATH + ctx.Session.ThemeName + Path.DirectorySeparatorChar;
            string text3 = text2 + ctx.Session.ThemeColor + Path.DirectorySeparatorChar;
            string text4 = text3 + ctx.Session.Language + Path.DirectorySeparatorChar;
            if (this.ImageKey != null)
            {
                if (!this.NoSubState)
                {
                    // The over image is built before off, and only the off result decides whether
                    // any URL is set.
                    this._checkAndCreateImage(DYNAMIC_IMAGE_PATH, text2, text3, text4, OVER_KEY, OVER_KEY, ctx);
                    text1 = this._checkAndCreateImage(DYNAMIC_IMAGE_PATH, text2, text3, text4, OFF_KEY, OFF_KEY, ctx);
                }
                else
                {
                    text1 = this._checkAndCreateImage(DYNAMIC_IMAGE_PATH, text2, text3, text4, string.Empty, string.Empty, ctx);
                }
                if (text1 == null)
                {
                    this._onMouseOver = null;
                    this._onMouseOut = null;
                    this._onMouseOn = null;
                    return;
                }
            }
            else
            {
                // An image key is required because it is the start of every generated file name
                // and the lookup for the background.
                throw new UbiException("All dynimage must have a image-key attribut. ");
            }
            string text5 = null;
            string text6 = null;
            if (!this.NoSubState)
            {
                // Invert swaps which file serves the hover and the rest URLs; the files built on
                // disk stay the same.
                if (this._invert)
                {
                    text5 = this._getKey(ctx, OFF_KEY);
                    text6 = this._getKey(ctx, OVER_KEY);
                }
                else
                {
                    text5 = this._getKey(ctx, OVER_KEY);
                    text6 = this._getKey(ctx, OFF_KEY);
                }
            }
            else
            {
                text6 = this._getKey(ctx, string.Empty);
            }
            // Over and on always share the same file; only out differs.
            string text7 = FileManager.FormatURI(ctx.Site.UrlPath + FileManager.FSc + text4);
            this._onMouseOver = text7 + text5;
            this._onMouseOut = text7 + text6;
            this._onMouseOn = text7 + text5;
            string text8 = ctx.Site.LocalPath + FileManager.BSc + text4;
            this._onMouseOverLocalPath = text8 + text5;
            this._onMouseOutLocalPath = text8 + text6;
            this._onMouseOnLocalPath = text8 + text5;
        }

        /// <summary>
        /// File name is the image key with slashes turned to underscores, then state, encoded name,
        /// the optional subclass key and the session version key, so a new version gives new names
        /// and fresh images. Example: key "btn/ok", state "_over", name "ab12cd34", PNG gives
        /// "btn_ok_over_ab12cd34.png" when both optional parts are null.
        /// </summary>
        private string _getKey(RenderingContext ctx, string stateKey)
        {
            StringBuilder builder1 = new StringBuilder(0x64);
            builder1.Append(this.ImageKey.Replace('/', '_') + stateKey + "_" + this._encodeName);
            string text1 = this.Key;
            if (text1 != null)
            {
                builder1.Append("_" + text1);
            }
            string text2 = ctx.Session.CurrentVersionSecKey;
            if (text2 != null)
            {
                builder1.Append("_" + text2);
            }
            if (ctx.DeviceCapabilities.HasPngSupport)
            {
                builder1.Append(PNG_KEY);
            }
            else
            {
                builder1.Append(JPEG_KEY);
            }
            return builder1.ToString();
        }

        /// <summary>
        /// Returns the path relative to the site root. The file is rebuilt when it is missing or
        /// its metadata differs from what it would be now. Otherwise its size is read from the
        /// existing file, which must be known to the file manager or an error is thrown.
        /// </summary>
        private string _checkAndCreateImage(string storePath1, string storePath2, string storePath3, string storePath4, string stateKey, string stateKeyBis, RenderingContext context)
        {
            ValdazaCounter counter1 = context.Session.Counters;
            string text1 = storePath4 + this._getKey(context, stateKey);
            string text2 = context.Site.LocalPath + Path.DirectorySeparatorChar + text1;
            bool flag1 = !File.Exists(text2);
            // The per-site cache allows one full check per output file until the site's script or
            // data source versions change; after that the disk metadata is not compared again.
            if (DynImageBuilder._needVerif(context, text2) || flag1)
            {
                if (counter1 != null)
                {
                    counter1.DoGlobalEvent(ValdazaCounter.EVT_CHECK_DYNIMAGE);
                }
                UbiValdazaPerfMonitor.IncrementCheckDynimage(context.Site.SiteName);
                FileMetaInfo info1 = new FileMetaInfo();
                info1.SetProperties("name", this._encodeName);
                info1.SetProperties("missMode", this._missMode);
                info1.SetProperties("defImg", this._defImgKey);
                info1.SetProperties("imageKey", this.ImageKey);
                info1.SetProperties("stateKey", stateKey);
                this.FillMetaInfo(info1, stateKey);
                FileMetaInfo info2 = new FileMetaInfo();
                info2.LoadFromFile(text2);
                this._bgFilePath = info2.GetProperties("oldBgFilePath");
                this._bgFileKey = info2.GetProperties("oldBgFileKey");
                // When a background key was stored it is looked up again, so a moved source file
                // gets its new path; an empty path means the key no longer resolves, and that
                // mismatch forces a rebuild.
                if (this._bgFileKey != null)
                {
                    FileEntry entry1 = context.TryGetFileEntry(this._bgFileKey);
                    if (entry1 == null)
                    {
                        this._bgFilePath = "";
                    }
                    else
                    {
                        this._bgFilePath = entry1.LocalPath;
                    }
                }
                if (this._bgFilePath != null)
                {
                    info1.SetProperties("oldBgFilePath", this._bgFilePath);
                    info1.SetProperties("oldBgFileKey", this._bgFileKey);
                    // Size and last write time of the background go into the metadata, so editing
                    // the source image makes the comparison below fail and triggers regeneration.
                    if (File.Exists(this._bgFilePath))
                    {
                        FileInfo info3 = new FileInfo(this._bgFilePath);
                        info1.SetProperties("fileSize", info3.Length.ToString());
                        info1.SetProperties("fileDate", info3.LastWriteTime.ToString());
                    }
                    else
                    {
                        info1.SetProperties("fileSize", "-1");
                        info1.SetProperties("fileDate", "-1");
                    }
                }
                if (!info1.Equals(info2))
                {
                    flag1 = true;
                }
                if (flag1)
                {
                    string text3 = context.Site.LocalPath + Path.DirectorySeparatorChar;
                    // All four levels are created in turn whenever the deepest folder is missing.
                    if (!Directory.Exists(text3 + storePath4))
                    {
                        Directory.CreateDirectory(text3 + storePath1);
                        Directory.CreateDirectory(text3 + storePath2);
                        Directory.CreateDirectory(text3 + storePath3);
                        Directory.CreateDirectory(text3 + storePath4);
                    }
                    if (counter1 != null)
                    {
                        counter1.DoGlobalEvent(ValdazaCounter.EVT_CREATE_DYNIMAGE);
                    }
                    UbiValdazaPerfMonitor.IncrementCreateDynimage(context.Site.SiteName);
                    // CreateImage may set a new background path and key, so the metadata is
                    // refreshed from them after creation before it is saved next to the image.
                    this.CreateImage(context, stateKey, stateKeyBis, text2);
                    if (this._bgFilePath != null)
                    {
                        FileInfo info4 = new FileInfo(this._bgFilePath);
                        info1.SetProperties("fileSize", info4.Length.ToString());
                        info1.SetProperties("fileDate", info4.LastWriteTime.ToString());
                        info1.SetProperties("oldBgFilePath", this._bgFilePath);
                        info1.SetProperties("oldBgFileKey", this._bgFileKey);
                    }
                    info1.SaveToFile(text2);
                }
                else
                {
                    FileEntry entry2 = context.GetFileEntry(text2);
                    if (entry2 == null)
                    {
                        throw new UbiException("internal error");
                    }
                    ImageInfo info5 = entry2.GetImageInfo(context);
                    this._width = info5.Width;
                    this._height = info5.Height;
                }
            }
            else
            {
                FileEntry entry3 = context.GetFileEntry(text2);
                if (entry3 == null)
                {
                    throw new UbiException("internal error");
                }
                ImageInfo info6 = entry3.GetImageInfo(context);
                this._width = info6.Width;
                this._height = info6.Height;
            }
            return text1;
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

        public bool NoSubState { get; set; }

        public string DefImageKey
        {
            set
            {
                this._defImgKey = value;
            }
        }

        /// <summary>
        /// A null name is replaced by "X" plus digits from a random number, so unnamed builders
        /// still get distinct file names.
        /// </summary>
        public string Name
        {
            set
            {
                this._name = value;
                if (this._name == null)
                {
                    string text1;
                    lock (_rand)
                    {
                        text1 = _rand.NextDouble().ToString();
                    }
                    this._name = "X" + UbiString.SubString(text1.Replace('.', 'x'), 1, 8);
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

        protected int _height = 0x10;

        protected int _width = 0x10;

        /// <summary>
        /// Looks up the background by key, first with the state suffix, then with the alternate
        /// suffix when separate images are used. On a miss, missMode "none" returns null, "empty"
        /// uses the "empty" key, and "default" needs a default image key or throws. When nothing is
        /// found the lookup throws.
        /// </summary>
        protected BgGetResult _getStdBased(RenderingContext context, string stateKey, string stateKeyBis)
        {
            string text1;
            bool flag1 = this.UseSeparateBackgroundImage();
            FileEntry entry1 = null;
            if (flag1)
            {
                text1 = this.ImageKey + stateKey;
                entry1 = context.TryGetFileEntry(text1);
                if (entry1 == null)
                {
                    text1 = this.ImageKey + stateKeyBis;
                    entry1 = context.TryGetFileEntry(text1);
                }
            }
            else
            {
                text1 = this.ImageKey;
                entry1 = context.TryGetFileEntry(text1);
            }
            if (entry1 == null)
            {
                if (this._missMode != null)
                {
                    string text2 = null;
                    if (this._missMode.Equals("none"))
                    {
                        return null;
                    }
                    if (this._missMode.Equals("empty"))
                    {
                        text2 = "empty";
                    }
                    else if (this._missMode.Equals("default"))
                    {
                        if (this._defImgKey == null)
                        {
                            throw new UbiException(RenderLocalizedStringsBase.ERR_MISSING_DEFIMG);
                        }
                        text2 = this._defImgKey;
                    }
                    if (flag1)
                    {
                        text1 = text2 + stateKey;
                        entry1 = context.TryGetFileEntry(text1);
                        if (entry1 == null)
                        {
                            text1 = text2 + stateKeyBis;
                            entry1 = context.TryGetFileEntry(text1);
                        }
                    }
                    else
                    {
                        text1 = text2;
                        entry1 = context.TryGetFileEntry(text1);
                    }
                }
                if (entry1 == null)
                {
                    throw new UbiException("can\'t find an image to construct this dynimage with key " + this.ImageKey + "/" + stateKey);
                }
            }
            return new BgGetResult(entry1, entry1.LocalPath, text1);
        }

        /// <summary>
        /// The global lock is held only to find or create the site's entry; the version check and
        /// file test run under that entry's own lock, so different sites do not block each other.
        /// </summary>
        private static bool _needVerif(RenderingContext context, string outputFile)
        {
            DynImageCacheEntry entry1;
            object obj1 = _dynImageCache.SyncRoot;
            bool flag1 = false;
            try
            {
                Monitor.Enter(obj1, ref flag1);
                string text1 = context.Site.SiteName;
                entry1 = (DynImageCacheEntry)_dynImageCache[text1];
                if (entry1 == null)
                {
                    entry1 = new DynImageCacheEntry();
                    _dynImageCache[text1] = entry1;
                }
            }
            finally
            {
                if (flag1)
                {
                    Monitor.Exit(obj1);
                }
            }
            UbiLock lock1 = entry1.Lock;
            flag1 = false;
            bool flag2;
            try
            {
                Monitor.Enter(lock1, ref flag1);
                FileManager manager1 = context.FileManager;
                string text2 = context.Site.SiteName;
                entry1.CheckInvalidation(manager1, text2);
                flag2 = entry1.NeedVerif(outputFile);
            }
            finally
            {
                if (flag1)
                {
                    Monitor.Exit(lock1);
                }
            }
            return flag2;
        }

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

        protected abstract string Key { get; }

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
            /// Clears the record of checked files whenever the global or site script or data source
            /// version changes; all four start at -1, so the first call always clears.
            /// </summary>
            internal void CheckInvalidation(FileManager fm, string siteName)
            {
                int num1 = fm.GetScriptVersion("_global");
                int num2 = fm.GetDataSourceVersion("_global");
                int num3 = fm.GetScriptVersion(siteName);
                int num4 = fm.GetDataSourceVersion(siteName);
                if ((((this._masterDatasourceVersion != num2) || (this._masterScriptVersion != num1)) || (this._siteDatasourceVersion != num4)) || (this._siteScriptVersion != num3))
                {
                    this._fileEntry.Clear();
                }
                this._masterScriptVersion = num1;
                this._masterDatasourceVersion = num2;
                this._siteScriptVersion = num3;
                this._siteDatasourceVersion = num4;
            }

            /// <summary>
            /// True only the first time a file is asked about since the last clear; the entry is
            /// marked at once, so later callers skip the check even while the first one is still
            /// building.
            /// </summary>
            internal bool NeedVerif(string outputFile)
            {
                object obj1 = this._fileEntry[outputFile];
                this._fileEntry[outputFile] = false;
                if (obj1 != null)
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
