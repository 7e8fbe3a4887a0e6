namespace Bratania.Shell.Kernel
{
    /// <summary>
    /// The product line a product belongs to.
    /// </summary>
    public enum BrataniaServiceCapabilitiesProductTypeEnum
    {
        SageLigne100
    }
}
