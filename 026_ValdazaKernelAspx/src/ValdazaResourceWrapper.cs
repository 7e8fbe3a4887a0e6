namespace Valdaza.Kernel.Aspx
{
    /// <summary>
    /// Marks the assembly that embeds the engine's client files (scripts, pictures): the file
    /// handler and the file manager read embedded resources from the assembly of this type.
    /// </summary>
    public sealed class ValdazaResourceWrapper
    {
    }
}
