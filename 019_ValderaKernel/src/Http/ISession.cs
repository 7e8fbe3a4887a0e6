namespace Valdera.Kernel.Http
{
    /// <summary>
    /// A session kept by a session handler (e.g. a page engine session), as listed by
    /// ISessionHandler.GetSessionList.
    /// </summary>
    public interface ISession
    {
    }
}
