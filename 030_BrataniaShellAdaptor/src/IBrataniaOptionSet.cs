namespace Bratania.Shell.Adaptor
{
    /// <summary>
    /// Named options a caller gives an adaptor manager, e.g. "launchArgs", the arguments the
    /// Bratania application is started with.
    /// </summary>
    public interface IBrataniaOptionSet
    {
        void SetOption(string name, string value);
    }
}
