namespace Valdaza.Kernel.Core.Server
{
    using System;
    using System.Text;

    /// <summary>
    /// Master identification.
    /// </summary>
    [Serializable]
    public class ValdazaMasterInfo
    {
        /// <summary>
        /// Excluded from serialization, so a deserialized instance has a null EventCB. It is
        /// readonly and fixed by the constructor.
        /// </summary>
        [NonSerialized]readonly MasterEventCB _eventCB;
        /// <summary>
        /// The only state that can change after construction, through the UniqClientId setter;
        /// every other property has a private setter set once in the constructor.
        /// </summary>
        private string _uniqClientId;

        /// <summary>
        /// Extended constructor
        /// </summary>
        /// <param name="masterKey">masterKey</param>
        /// <param name="localBase">localBase</param>
        /// <param name="urlBase">urlBase</param>
        /// <param name="mainFile">mainFile</param>
        /// <param name="eventCB">eventCB</param>
        /// <param name="usePrefixDir">usePrefixDir</param>
        public ValdazaMasterInfo(string masterKey, string localBase, string urlBase, string mainFile, MasterEventCB eventCB, bool usePrefixDir)
        {
            MasterKey = masterKey;
            LocalBase = localBase;
            UrlBase = urlBase;
            MainFile = mainFile;
            _eventCB = eventCB;
            UsePrefixDir = usePrefixDir;
        }

        /// <summary>
        /// Master key.
        /// </summary>
        public string MasterKey { get; private set; }

        /// <summary>
        /// Local path for the current master.
        /// </summary>
        public string LocalBase { get; private set; }

        /// <summary>
        /// Url for the current path.
        /// </summary>
        public string UrlBase { get; private set; }

        /// <summary>
        /// Path  of main file
        /// </summary>
        public string MainFile { get; private set; }

        /// <summary>
        /// use or not prefix dir
        /// </summary>
        public bool UsePrefixDir { get; private set; }

        /// <summary>
        /// Gets the master event callback.
        /// </summary>
        public MasterEventCB EventCB { get { return _eventCB; } }

        /// <summary>
        /// Id used internally between client and master serveur to track the process. 
        /// </summary>
        public string UniqClientId { get { return _uniqClientId; } set { _uniqClientId = value; } }

        /// <summary>
        /// dump
        /// </summary>
        /// <returns>dump</returns>
        override
        public string ToString()
        {
            // Diagnostic dump: two blank lines, then one "label : value" line each for key, local
            // base, url base and main file. UsePrefixDir and UniqClientId are not included.
            var sb = new StringBuilder();
            sb.Append("\n");
            sb.Append("\n");
            sb.Append("masteKeyr : " + MasterKey);
            sb.Append("\n");
            sb.Append("localBase : " + LocalBase);
            sb.Append("\n");
            sb.Append("urlBase : " + UrlBase);
            sb.Append("\n");
            sb.Append("mainFile : " + MainFile);
            sb.Append("\n");
            sb.Append("\n");
            return sb.ToString();
        }
    }
}
