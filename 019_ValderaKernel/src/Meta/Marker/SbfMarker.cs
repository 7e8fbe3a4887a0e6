namespace Valdera.Kernel.Meta.Marker
{
    /// <summary>
    /// A light stand-in for a row: the values of some properties of an object of a class, read
    /// without building the object itself.
    /// </summary>
    public class SbfMarker
    {
        public SbfMarker(UbiBaseObject.Factory factory, object[] values)
        {
            Factory = factory;
            Values = values;
        }

        public UbiBaseObject.Factory Factory { get; private set; }

        /// <summary>
        /// One value per property of the builder that made the marker, in the same order.
        /// </summary>
        public object[] Values { get; private set; }
    }
}
