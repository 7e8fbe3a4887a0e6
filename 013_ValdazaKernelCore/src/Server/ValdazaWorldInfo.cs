/*
 * Describes a world by name, version and master key, and records which world replaces it.
 */
namespace Valdaza.Kernel.Core.Server
{
    public class ValdazaWorldInfo
    {
        public ValdazaWorldInfo(string worldName, string worldVersion, string masterKey)
            : this(worldName, worldVersion, masterKey, null)
        {
        }

        public ValdazaWorldInfo(string worldName, string worldVersion, string masterKey, ValdazaWorldInfo replaceBy)
        {
            WorldName = worldName;
            WorldVersion = worldVersion;
            MasterKey = masterKey;
            ReplaceBy = replaceBy;
        }

        public string WorldName { get; set; }

        public string WorldVersion { get; set; }

        public string MasterKey { get; set; }

        public bool IsActive
        {
            // Active only while no replacement is set. ReplaceBy is fixed at construction, so the
            // three-argument constructor always gives an active world.
            get { return ReplaceBy == null; }
        }

        public ValdazaWorldInfo ReplaceBy { get; }
    }
}
