namespace Valdaza.Kernel.Core.FileManager
{
    /// <summary>
    /// How a mapped directory of masterMapping.xml is served.
    /// </summary>
    public enum ValdazaMappingMode
    {
        /// <summary>Files are embedded resources of an assembly.</summary>
        EmbeddedResource,
        /// <summary>Files are served through the file handler.</summary>
        MapToHandler
    }
}
