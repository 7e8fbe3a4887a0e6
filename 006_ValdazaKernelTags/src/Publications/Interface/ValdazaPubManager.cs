namespace Valdaza.Kernel.Tags.Publications.Interface
{
    /// <summary>
    /// What holds the items of a publication: finds and deletes them by id.
    /// </summary>
    public interface ValdazaPubManager
    {
        IPubObject GetItem(string id);

        void DeleteItem(string id);
    }
}
