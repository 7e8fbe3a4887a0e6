/*
 * Wraps a content identifier as a file entry whose file name, project path, URL path and local
 * path all return that identifier string unchanged.
 */
namespace Valdaza.Kernel.Core.FileManager
{
    public sealed class CidEntry : FileEntry
    {
        readonly string _cid;

        public CidEntry(string cid)
        {
            _cid = cid;
        }

        public override string FileName => _cid;

        public override string ProjectPath => _cid;

        protected override string UrlPath => _cid;

        public override string LocalPath => _cid;
    }
}
