namespace Valdaza.Kernel.Tags.Publications.Interface
{
    /// <summary>
    /// A heading of a paper, made of frames.
    /// </summary>
    public interface IHeading
    {
        int FrameCount { get; }

        IFrame GetFrame(int index);

        IFrame GetFrame(string frameName);
    }
}
