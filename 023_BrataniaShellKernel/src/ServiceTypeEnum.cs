namespace Bratania.Shell.Kernel
{
    /// <summary>
    /// The services of the shell that notifications and logins belong to.
    /// </summary>
    public enum ServiceTypeEnum
    {
        Archives,
        Declarations,
        BankEbics
    }
}
