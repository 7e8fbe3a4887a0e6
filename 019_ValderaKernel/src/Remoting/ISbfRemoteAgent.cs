namespace Valdera.Kernel.Remoting
{
    /// <summary>
    /// What every remote agent serves besides its own methods: the objects of its main manager,
    /// read by the proxy layer of another process. An object's values are those of its class's
    /// columns, in their order.
    /// </summary>
    public interface ISbfRemoteAgent : UbiRemoteService
    {
        /// <summary>
        /// The values of the objects of the class for which the condition suchThat holds (all
        /// when empty), the first of each distinct value of distinctOn, sorted by sortedBy.
        /// </summary>
        object[][] QueryInstances(UbiRemotingContext context, string className, string suchThat, string distinctOn, string sortedBy);

        /// <summary>
        /// The values of the objects of the class whose first values of its index are values.
        /// </summary>
        object[][] LookupInstances(UbiRemotingContext context, string className, string indexName, object[] values);

        /// <summary>
        /// The values of the object the key designates; null when there is none.
        /// </summary>
        object[] GetValues(UbiRemotingContext context, UbiRemoteKey key);
    }
}
