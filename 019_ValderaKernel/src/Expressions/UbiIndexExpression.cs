using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// Looks up the objects of an index whose key is given by the argument expressions, evaluated
    /// on the "this" object; for example "Signature.ByTransfer(InstanceId)".
    /// </summary>
    public class UbiIndexExpression : UbiExpression
    {
        private readonly UbiIndex _index;
        private readonly UbiExpression[] _args;

        public UbiIndexExpression(UbiIndex index, UbiExpression[] args)
        {
            _index = index;
            _args = args;
        }

        public UbiIndex Index
        {
            get { return _index; }
        }

        public UbiExpression[] Args
        {
            get { return _args; }
        }

        /// <summary>
        /// A unique index given its whole key yields one object (or null); otherwise the
        /// collection of matching objects, through the cache of the "this" object (in the proxy
        /// layer, which has none, through the agent its relay reaches).
        /// </summary>
        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            object[] values = new object[_args.Length];
            for (int i = 0; i < _args.Length; i++)
            {
                values[i] = _args[i].GetValue(context, thisObj);
            }
            UbiBaseObject obj = (UbiBaseObject)thisObj;
            bool single = _index.IsUnique && values.Length == _index.Properties.Length;
            if (obj.Layer == UbiBaseObject.LayerEnum.Proxy)
            {
                UbiCollection found = obj.ProxyContext.Relay.LookupInstances(_index, values);
                return single ? (found.Count > 0 ? found[0] : null) : found;
            }
            UbiCache cache = obj.MainManager.Cache;
            if (single)
            {
                return cache.BizlogLookupObject(_index, UbiBaseObject.PositionEnum.Equal, values);
            }
            return cache.BizlogLookupObjects(_index, UbiBaseObject.PositionEnum.Equal, values, -1);
        }
    }
}
