namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Gives the values of named domain parameters (e.g. scales).
    /// </summary>
    public interface IUbiDomainParameterValueManager
    {
        int GetDomainParameterValue(string parameterName);
    }
}
