using System.ComponentModel.Design;

namespace Valdera.Desktop.Design
{
    /// <summary>
    /// An object edited in the designer that offers verbs (commands of its context menu).
    /// </summary>
    public interface IUbiVerbSource
    {
        /// <summary>The verbs of the object.</summary>
        DesignerVerbCollection Verbs { get; }
    }
}
