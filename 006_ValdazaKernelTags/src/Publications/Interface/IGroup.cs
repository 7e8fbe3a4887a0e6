namespace Valdaza.Kernel.Tags.Publications.Interface
{
    /// <summary>
    /// A group of papers.
    /// </summary>
    public interface IGroup
    {
        string DefaultPaper { get; }

        int PaperCount { get; }

        IPaper GetPaper(int index);

        IPaper GetPaper(string paperName);
    }
}
