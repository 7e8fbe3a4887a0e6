using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Streams the rows of an open result set as objects of a factory, each built when reached.
    /// Disposing it closes the result set.
    /// </summary>
    public class UbiSqlIterator : UbiIterator
    {
        private readonly SbfSqlDialect _dialect;
        private readonly UbiCache _cache;
        private readonly UbiBaseObject.Factory _factory;
        private readonly UbiSqlResultSet _resultSet;
        private object _current;

        public UbiSqlIterator(SbfSqlDialect dialect, UbiCache cache, UbiBaseObject.Factory factory, UbiSqlResultSet resultSet)
        {
            _dialect = dialect;
            _cache = cache;
            _factory = factory;
            _resultSet = resultSet;
        }

        public override bool MoveNext()
        {
            _current = _resultSet.MoveNext() ? _factory.NewInstance(_cache, _dialect, _resultSet) : null;
            return _current != null;
        }

        public override object Current
        {
            get { return _current; }
        }

        public override void Dispose()
        {
            _resultSet.Dispose();
        }
    }
}
