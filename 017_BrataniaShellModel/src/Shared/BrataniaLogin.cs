namespace Bratania.Shell.Model.Shared
{
    /// <summary>
    /// Interim copy of BrataniaLogin (BrataniaShared.cs), with only the members the declarations
    /// desktop reads, built while BrataniaShared.cs is not: drop it once BrataniaShared.cs is built.
    /// </summary>
    public interface BrataniaLogin
    {
        string SBMId { get; set; }

        string ServiceName { get; set; }

        string Login { get; set; }
    }
}
