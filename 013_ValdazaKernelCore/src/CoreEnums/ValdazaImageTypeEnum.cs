namespace Valdaza.Kernel.Core.CoreEnums
{
    /// <summary>
    /// Kind of a generated image: User (the default), an image from the user's key and prompt.
    /// </summary>
    public enum ValdazaImageTypeEnum
    {
        User
    }
}
