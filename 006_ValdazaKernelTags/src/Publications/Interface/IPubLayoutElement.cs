namespace Valdaza.Kernel.Tags.Publications.Interface
{
    /// <summary>
    /// An element of a publication that is laid out (a frame is its own layout element).
    /// </summary>
    public interface IPubLayoutElement
    {
    }
}
