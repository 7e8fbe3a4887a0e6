namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// An object a form binds to, which keeps the key it was bound under.
    /// </summary>
    public interface UbiBindable
    {
        object BindingKey { get; set; }
    }
}
