namespace Bratania.Shell.Kernel
{
    /// <summary>
    /// The operating company a product belongs to, as sent to the portals. The first members
    /// carry the names of the portals' own codes, so a code converts to theirs by name.
    /// </summary>
    public enum ServiceOpCoCodeEnum
    {
        Unknown,
        Ciel,
        SageFrance,
        SageExpert,
        PaieSaas,
        SageLive,
        SageEM,
        Localhost,
        SageKoala,
        SagePME
    }
}
