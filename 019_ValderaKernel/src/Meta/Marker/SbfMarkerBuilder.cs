using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta.Marker
{
    /// <summary>
    /// Makes markers of a class from query rows whose columns are the given properties, in order.
    /// </summary>
    public class SbfMarkerBuilder
    {
        private readonly UbiBaseObject.Factory _factory;
        private readonly UbiProperty[] _properties;

        public SbfMarkerBuilder(UbiBaseObject.Factory factory, UbiProperty[] properties)
        {
            _factory = factory;
            _properties = properties;
        }

        public SbfMarker InitMarkerFromSql(UbiCache cache, SbfSqlDialect dialect, UbiSqlResultSet rs)
        {
            object[] values = new object[_properties.Length];
            for (int i = 0; i < _properties.Length; i++)
            {
                values[i] = _properties[i].Domain.GetSqlValue(cache, dialect, rs, i);
            }
            return new SbfMarker(_factory, values);
        }
    }
}
