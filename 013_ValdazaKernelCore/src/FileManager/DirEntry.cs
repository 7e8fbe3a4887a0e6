/*
 * Keeps a tree of directory entries, each holding its child directories and files in an ordered
 * map keyed by lowercased name, so lookups ignore case. The map is created only on the first add,
 * and readers treat a missing map as empty. Paths use backslash separators: SearchDir walks them
 * one segment at a time, CreateDirs builds any missing segments through AddSubDir, and GetDirEntry
 * runs a search first and then a create. Each entry caches its top-most ancestor, and its local
 * and URL paths are built by appending its own path to that ancestor's.
 */
using Valdaza.Kernel.Tools.Log;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Tools.Error;

namespace Valdaza.Kernel.Core.FileManager
{
	/// <summary>
	/// Represents a directory entry in the file manager
	/// </summary>
	public class DirEntry : Entry
	{
        /// <summary>
        /// Passed on to every child created by AddSubDir, so the whole tree shares one lock; when
        /// it is null the map is built without one.
        /// </summary>
        readonly UbiLock _lock;
        protected UbiOrderedMap.Builder _components;
        /// <summary>
        /// Top-most ancestor, recomputed whenever the parent link is set through the constructor or
        /// ParentEntry.
        /// </summary>
        DirEntry _rootEntry; 

		
		/// <summary>
		/// Root constructor: with no path and no parent, _rootEntry stays null, so LocalPath and
		/// UrlPath return their fixed placeholders.
		/// </summary>
		public DirEntry(UbiLock lck) : base()
		{ 
            _lock = lck;
		}
        /// <summary>
        /// The parent must already hold its own links, because the root is found by climbing the
        /// chain at this point.
        /// </summary>
        public DirEntry(UbiLock lck, string path, DirEntry parentEntry)
            : base(path,parentEntry)
		{
            _lock = lck;
		    _rootEntry = _getRootEntry(this);
		}
        void _initComponent()
        {
            if (_components == null)
            {
                var domain = UbiMap.MakeDomain(UbiString.DefaultDomain, UbiString.DefaultDomain, true);
                if (_lock != null)
                    _components = new UbiOrderedMap.Builder(domain, _lock);
                else
                    _components = new UbiOrderedMap.Builder(domain);
            }
        }

        /// <summary>
        /// Climbs _parentEntry links recursively and returns the first entry with no parent, which
        /// is the entry itself when it has none.
        /// </summary>
        public static DirEntry _getRootEntry(DirEntry entry)
        {
            if (entry._parentEntry != null)
                return _getRootEntry(entry._parentEntry);
            return entry;
        }
        /// <summary>
        /// Names are lowercased for the key, so "Img" and "img" resolve to the same child. If that
        /// child already exists as a directory it is returned and the path argument is ignored. If
        /// the name belongs to a file, an error is thrown.
        /// </summary>
        public DirEntry AddSubDir(string dirName, string path)
        {
            _initComponent();
            var comp = (Entry)_components.Lookup(dirName.ToLower());
            if (comp == null)
            {
                comp = new DirEntry(_lock, path, this);
                _components.Add(dirName.ToLower(), comp);
            }
            else
            {
                if (!(comp is DirEntry))
                {
                    throw ErrorHelper.GetValdazaError(null,"Entry already exist, but is not of DirEntry type");
                }
            }
            return (DirEntry)comp;
        }
        /// <summary>
        /// The key is lowercased just as in AddSubDir, so a file shares its namespace with
        /// subdirectories.
        /// </summary>
        public void AddFileEntry(string fileName, FileEntry subEntry)
        {
            _initComponent();
            _components.Add(fileName.ToLower(),subEntry);
        }
        /// <summary>
        /// The key comes from the entry's own FileName, lowercased, so it must match the name the
        /// entry was added under. Nothing happens if no child has been added yet.
        /// </summary>
        public void RemoveEntry(Entry entry)
        {
            if (_components != null)
                _components.Remove(entry.FileName.ToLower());
        }

        public DirEntry SearchDir(string projectPath)
        {
            return SearchDir(projectPath, true);
        }

        /// <summary>
        /// The argument is expected already lowercased, because only ProjectPath is lowered before
        /// the self-comparison. Trace for "a\\b": split at the first backslash gives "a" and the
        /// remainder "b", "a" is looked up, and that child is searched for "b" with matchSelf
        /// false, since the remainder is relative to the child and not a full project path. An
        /// empty remainder means the last segment has been found.
        /// </summary>
        DirEntry SearchDir(string projectPath, bool matchSelf)
        {
            if (matchSelf && ProjectPath.ToLower().Equals(projectPath))
                return this;
            if (_components == null)
                return null;
            var searchName = projectPath;
            var newProjectpath = projectPath;
            var i = searchName.IndexOf('\\');
            if (i >= 0)
            {
                newProjectpath = searchName.Substring(i + 1);
                searchName = searchName.Substring(0, i);
            }
            else
                newProjectpath = "";
            // Any segment that is missing or that names a file ends the search with null.
            var dir = (Entry)_components.Lookup(searchName.ToLower());
            if (dir != null && dir is DirEntry)
            {
                if (string.IsNullOrEmpty(newProjectpath))
                    return (DirEntry)dir;
                return ((DirEntry)dir).SearchDir(newProjectpath, false);
            }
            return null;
        }

        /// <summary>
        /// Indexes the ordered map by position; returns null before any child has been added.
        /// </summary>
        public Entry GetEntry(int i)
        {
            if (_components == null)
                return null;
            return (Entry) _components[i];
        }

        public Entry LookupEntry(string entryName)
        {
            if (_components == null)
                return null;
            return (Entry)_components.Lookup(entryName.ToLower());
        }

        public DirEntry ParentDir => _parentEntry;

        /// <summary>
        /// Counts files and directories together.
        /// </summary>
        public int NbEntry => _components?.Count ?? 0;

        /// <summary>
        /// Returns null, not an empty array, when no child has ever been added, so callers must
        /// handle both cases.
        /// </summary>
        public DirEntry[] Directories
        {
            get
            {
                if (_components == null)
                    return null;
                var ar = new UbiArrayList();
                foreach(Entry ent in _components)
                { 
                    if (ent is DirEntry)
                        ar.Add(ent);
                }
                var ret = new DirEntry[ar.Count];
                ar.CopyTo(ret);
                return ret;
            }
        }

        /// <summary>
        /// Includes every FileEntry subtype, such as CidEntry.
        /// </summary>
        public FileEntry[] Files
        {
            get
            {
                if (_components == null)
                    return null;
                var ar = new UbiArrayList();
                foreach (Entry ent in _components)
                {
                    if (ent is FileEntry)
                        ar.Add(ent);
                }
                var ret = new FileEntry[ar.Count];
                ar.CopyTo(ret);
                return ret;
            }
        }


        public override string ToString()
        {
            var sb = new LogHelper(4);
            ToString(true, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Long mode writes a header and the base fields; short mode writes one line with the
        /// local, project and URL paths. Each child is indented one level. Subdirectories keep the
        /// caller's mode, but files are always written in short mode.
        /// </summary>
        public override void ToString(bool shortMode, LogHelper log)
        {
            if (!shortMode)
            {
                log.AppendLn("DirEntry :");
                log.IncIndent();
                base.ToString(shortMode, log);
                log.DecIndent();
            }
            else
            {
                log.NewLine();
                log.AppendLn("DirEntry: " + LocalPath + ", " + ProjectPath + ", " + UrlPath);
                log.NewLine();
            }
            if (_components != null)
            {
                foreach (Entry entry in _components)
                {
                    log.IncIndent();
                    if (entry is DirEntry)
                        entry.ToString(shortMode, log);
                    else
                        entry.ToString(true, log);
                    log.DecIndent();
                }
            }
            log.NewLine();
        }

        public override string ProjectPath => _path;

        /// <summary>
        /// In debug mode the local path doubles as the URL. Otherwise the root's URL is joined with
        /// this entry's own path, not with the parent's, because _path already holds the full
        /// project path.
        /// </summary>
        protected override string UrlPath
        {
            get
            {
                if (FileManager.IsDebugMode)
                    return LocalPath;
                if (_rootEntry == null)
                    return "theroot/";
                return FileManager.AppendUrlPath(_rootEntry.CanonicalUrlPath,_path,IsEmbeddedResource);
            }
        }

        public override string LocalPath
        {
            get
            {
                if (_rootEntry == null)
                    return "theroot\\";
                return FileManager.AppendLocalPath(_rootEntry.LocalPath, _path, IsEmbeddedResource);
            }
        }


        /// <summary>
        /// Recomputes the cached root so that it follows the new parent chain.
        /// </summary>
        public override DirEntry ParentEntry
        {
            set
            {
                base.ParentEntry = value;
                _rootEntry = _getRootEntry(this);
            }
        }

        public DirEntry RootEntry
        {
            set
            {
                _rootEntry = value;
            }
        }

        /// <summary>
        /// When there is no backslash, or the backslash is the first character, the whole string
        /// becomes a single subdirectory name. Trace for "a\\b" from a directory with ProjectPath
        /// "p": the backslash is at index 1, so "a" is added with AppendPath("p", "a"), and then
        /// CreateDirs("b") runs on that child. Segments that already exist are reused through
        /// AddSubDir.
        /// </summary>
        public DirEntry CreateDirs(string projectPath)
        {
            var idx = projectPath.IndexOf("\\");
            if (idx <= 0)
            {
                var path = FileManager.AppendPath(ProjectPath, projectPath, FileManager.BSc);
                return AddSubDir(projectPath, path);
            }
            var dirName = UbiString.SubString(projectPath, 0, idx);
            var path2 = FileManager.AppendPath(ProjectPath, dirName, FileManager.BSc);
            var dir = AddSubDir(dirName, path2);
            return dir.CreateDirs(UbiString.SubString(projectPath, idx + 1));
        }

        /// <summary>
        /// Directories never take the mapped or embedded routes in GetUrlPath, because both flags
        /// read false and their setters discard the value.
        /// </summary>
        public override bool IsNeedMapping
		{ 
			get
			{
				return false;
			}
            set
            {
            }
        }

        public override bool IsEmbeddedResource
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        public DirEntry GetDirEntry(string path)
        {
            return GetDirEntry(path, true);
        }
        /// <summary>
        /// Strips one leading '/' and then one leading '\\'. The search runs on the lowercased
        /// path, but creation receives the original casing, so new directories keep the caller's
        /// casing in ProjectPath while their keys are lowercased.
        /// </summary>
        public DirEntry GetDirEntry(string path,bool shouldCreate)
        {
            if (path.StartsWith("/"))
                path = UbiString.SubString(path, 1);
            if (path.StartsWith("\\"))
                path = UbiString.SubString(path, 1);
            var sd = SearchDir(path.ToLower());
            if (sd == null && shouldCreate)
                sd = CreateDirs(path);
            return sd;
        }
	}
}
