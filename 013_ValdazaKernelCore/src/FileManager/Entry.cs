/*
 * Provides the shared base for file-manager nodes. It holds the raw path and the parent directory
 * link, while subclasses supply the project, URL and local paths and the mapping and embedding
 * flags. GetUrlPath turns a node's URL into the address to serve: either the plain URL, or a
 * request to the application's file handler carrying the local path or the resource URL. A
 * reference counter and a text dump used by the directory tree dump complete the type.
 */
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tools.Log;
using Valdera.Kernel.Http;

namespace Valdaza.Kernel.Core.FileManager
{
	/// <summary>
	/// Represents an entry (file or directory) in the file manager
	/// </summary>
	public abstract class Entry
	{
        protected string _path;
        protected  DirEntry _parentEntry;
        public Entry()
        {
            _path = null;
        }
        public Entry(string path, DirEntry parentEntry)
        {
            _path = path;
            _parentEntry = parentEntry;
        }
        public virtual string FileName => FileManager.GetFileName(_path);

        public virtual string Ext => FileManager.GetExtension(_path);

        /// <summary>
        /// The checks run in order: an empty or null URL is returned as it is before any flag is
        /// read; mapping is tested before embedding, so an entry with both flags set is sent in
        /// mapped mode using its local path. Example: an embedded entry with URL "x/y.js" yields
        /// FileHandlerUrl + "?path=x/y.js&amp;mode=ressource".
        /// </summary>
        public string GetUrlPath(RenderingContext ctx)
        {
            var url = UrlPath;
            if (string.IsNullOrEmpty(url))
                return url;
            if (IsNeedMapping)
                return FileHandlerUrl + "?path=" + LocalPath + "&mode=mapped";
            if (IsEmbeddedResource)
                return FileHandlerUrl + "?path=" + url + "&mode=ressource";
            return url;
        }

        /// <summary>
        /// The file handler of the web application (web.config), under its virtual directory.
        /// </summary>
        public static string FileHandlerUrl => FileManager.AppendUrlPath(UbiServlet.VirtualDirectory ?? "/", "ValdazaFileHandler.axd", false);

        /// <summary>
        /// Exposes the protected UrlPath without the file-handler routing; DirEntry builds its
        /// children's URLs from the root's value.
        /// </summary>
        public string CanonicalUrlPath => UrlPath;


		public virtual string Path
		{ 
			set
			{
                _path = value; 
			}
		}
		public bool IsFile
		{ 
			get
			{
				return this is FileEntry;
			}
		} 
		public bool IsDirectory
		{ 
			get
			{
				return this is DirEntry;
			}
		} 

		public virtual DirEntry ParentEntry
		{ 
			set
			{
				_parentEntry = value;
			}
        }
        /// <summary>
        /// Changed only by the two methods below, by one each time; nothing in this type acts on
        /// the value.
        /// </summary>
        public int RefCount { get; private set; }

        public void IncRefCount()
        {
            RefCount++;
        }
        public void DecRefCount()
        {
            RefCount--;
        }
        
        public abstract string ProjectPath { get; }

        protected abstract string UrlPath { get; }
        public abstract bool IsNeedMapping { get; set; }
        public abstract bool IsEmbeddedResource { get; set; }

        public abstract string LocalPath { get; }

        public override string ToString()
        {
            var sb = new LogHelper(4);
            ToString(true, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Long mode writes one labelled line each for the name and the three paths. Short mode
        /// writes only the name.
        /// </summary>
        public virtual void ToString(bool shortMode, LogHelper log)
        {
            if (!shortMode)
            {
                log.Append(20, "Name : ");
                log.AppendLn(FileName);
                log.Append(20, "LocalPath : ");
                log.AppendLn(LocalPath);
                log.Append(20, "ProjectPath : ");
                log.AppendLn(ProjectPath);
                log.Append(20, "UrlPath : ");
                log.AppendLn(UrlPath);
                log.NewLine();
            }
            else
            {
                log.AppendLn("FileEntry: " + FileName);
            }
        }
	}

}
