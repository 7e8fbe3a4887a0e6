using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Tags.Publications.Interface
{
    /// <summary>
    /// An object of a publication (group, paper, heading, frame), from the markup or from the
    /// publication store, known by its name.
    /// </summary>
    public interface IPubObject
    {
        string GetName(ProgEvalContext ctx);
    }
}
