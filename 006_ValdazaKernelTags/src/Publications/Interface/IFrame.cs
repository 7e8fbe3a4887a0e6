namespace Valdaza.Kernel.Tags.Publications.Interface
{
    /// <summary>
    /// A frame of a heading: the leaf of a publication.
    /// </summary>
    public interface IFrame : IPubObject
    {
    }
}
