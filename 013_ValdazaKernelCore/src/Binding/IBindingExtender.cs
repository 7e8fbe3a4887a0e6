namespace Valdaza.Kernel.Core.Binding
{
    /// <summary>
    /// Finds the object a form binding name refers to, before the global binding manager is asked.
    /// </summary>
    public interface IBindingExtender
    {
        /// <summary>Returns the bound object, or null when the name is unknown.</summary>
        object Find(string bindingName);
    }
}
