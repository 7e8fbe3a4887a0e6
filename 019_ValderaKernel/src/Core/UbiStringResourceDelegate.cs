namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Gives a text when it is needed, in the language of the moment (a message of a resource).
    /// </summary>
    public delegate string UbiStringResourceDelegate();
}
