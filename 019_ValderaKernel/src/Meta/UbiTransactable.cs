namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A business object saved by the transaction scopes of its main manager.
    /// </summary>
    public interface UbiTransactable
    {
        /// <summary>
        /// Deletes the object, with the objects that belong to it, when the open transaction scope
        /// commits.
        /// </summary>
        void Delete();
    }
}
