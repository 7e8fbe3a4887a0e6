namespace Valdaza.Kernel.Core.CoreEnums
{
    /// <summary>
    /// Page or device orientation.
    /// </summary>
    public enum ValdazaOrientationEnum
    {
        Portrait
    }
}
