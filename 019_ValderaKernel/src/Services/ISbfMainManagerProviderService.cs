using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Services
{
    /// <summary>
    /// Gives the objects of a process the main manager they work with: the data layer registers
    /// the main managers it opens, and an object asks for the one of its world's type.
    /// </summary>
    public interface ISbfMainManagerProviderService
    {
        /// <summary>
        /// The main manager of type T that the object works with (the registered one when the
        /// object is null or belongs to none); null when none is.
        /// </summary>
        T GetMainManager<T>(object context) where T : class;

        bool IsRegistered<T>() where T : class;

        void RegisterMainManager(SbfBaseMainManager mainManager);

        void UnRegisterMainManager(SbfBaseMainManager mainManager);
    }
}
