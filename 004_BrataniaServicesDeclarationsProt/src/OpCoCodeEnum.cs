namespace Bratania.Services.Declarations.Protocol
{
    /// <summary>
    /// Sociétés opérationnelles à l'origine de l'activité et concernées par la prise en charge de la requête.
    /// </summary>
    public enum OpCoCodeEnum
    {
        /// <summary>
        /// Unknown = 0 is the value a new DeclarationInfo carries until OpCoCode is set.
        /// </summary>
        Unknown,
        Ciel,
        SageFrance
    }
}
