namespace Valdaza.Kernel.Core.Render
{
    /// <summary>
    /// Marker of a device layout class ("Layout.&lt;Prefix&gt;Device&lt;name&gt;layout") that the render
    /// engine allocates per device and layout name.
    /// </summary>
    public interface IBaseDeviceLayout
    {
    }
}
