namespace Valdaza.Kernel.Tags.Publications.Interface
{
    /// <summary>
    /// A paper of a group, made of headings.
    /// </summary>
    public interface IPaper
    {
        string CurrentHeading { get; }

        int HeadingCount { get; }

        IHeading GetHeading(int index);

        IHeading GetHeading(string headingName);
    }
}
