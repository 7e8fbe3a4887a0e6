using System;
using System.Collections;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// An ordered collection of objects of one domain (usually a class), as returned by queries
    /// and index lookups. Filtering, sorting and paging return new collections of the same kind.
    /// </summary>
    public class UbiCollection : IEnumerable
    {
        /// <summary>
        /// The domain of collection properties whose element class is not given.
        /// </summary>
        public static readonly UbiDomain DefaultDomain = new Domain(null);

        /// <summary>
        /// The domain of collections of the element domain's values.
        /// </summary>
        public static UbiDomain MakeDomain(UbiDomain elementDomain)
        {
            return new Domain(elementDomain);
        }

        /// <summary>
        /// The domain of collection values (relation properties); they have no column.
        /// </summary>
        [Serializable]
        public sealed class Domain : UbiDomain
        {
            private readonly UbiDomain _elementDomain;

            public Domain(UbiDomain elementDomain)
                : base(typeof(UbiCollection), true)
            {
                _elementDomain = elementDomain;
            }

            public UbiDomain ElementDomain
            {
                get { return _elementDomain; }
            }
        }

        private readonly UbiDomain _elementDomain;
        private readonly List<object> _items;
        private readonly bool _readOnly;
        private UbiExpression[] _sortExpressions;
        private int _sortBits;
        private object[] _restrictingValues;
        private int _pagingTotalCount = -1;

        public UbiCollection(UbiDomain elementDomain)
            : this(elementDomain, null, null, 0, null, false)
        {
        }

        /// <summary>
        /// sortBits has bit i set when sortExpressions[i] sorts in descending order;
        /// restrictingValues are the index values the contents were selected by.
        /// </summary>
        public UbiCollection(UbiDomain elementDomain, object[] contents, UbiExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
        {
            _elementDomain = elementDomain;
            _items = contents == null ? new List<object>() : new List<object>(contents);
            _sortExpressions = sortExpressions;
            _sortBits = sortBits;
            _restrictingValues = restrictingValues;
            _readOnly = readOnly;
        }

        public UbiDomain ElementDomain
        {
            get { return _elementDomain; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public object this[int index]
        {
            get { return _items[index]; }
        }

        /// <summary>
        /// The number of objects before paging; the collection's own count when it was not paged.
        /// </summary>
        public int PagingTotalCount
        {
            get { return _pagingTotalCount < 0 ? Count : _pagingTotalCount; }
            set { _pagingTotalCount = value; }
        }

        public void Add(object item)
        {
            if (_readOnly)
            {
                throw new UbiException("The collection is read only");
            }
            _items.Add(item);
        }

        /// <summary>
        /// Adds the item, or puts it in place of the equal item the collection holds.
        /// </summary>
        public void AddOrReplaceObject(object item)
        {
            int index = _items.IndexOf(item);
            if (index < 0)
            {
                Add(item);
            }
            else if (_readOnly)
            {
                throw new UbiException("The collection is read only");
            }
            else
            {
                _items[index] = item;
            }
        }

        /// <summary>
        /// A read only collection of the same contents.
        /// </summary>
        public UbiCollection Freeze()
        {
            return new UbiCollection(_elementDomain, _items.ToArray(), _sortExpressions, _sortBits, _restrictingValues, true);
        }

        /// <summary>
        /// A hash of the items, in their order: two collections of the same items give the same.
        /// </summary>
        public int HashCode2()
        {
            int hash = 17;
            foreach (object item in _items)
            {
                hash = unchecked(hash * 31 + (item == null ? 0 : item.GetHashCode()));
            }
            return hash;
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// Records that the contents are the objects of the index restricted to the given values,
        /// in the order of its expressions.
        /// </summary>
        public void SetIndexInfo(UbiIndex index, UbiExpression[] expressions, int sortBits, object[] values)
        {
            _sortExpressions = expressions;
            _sortBits = sortBits;
            _restrictingValues = values;
        }

        /// <summary>
        /// The objects for which the condition is true.
        /// </summary>
        public UbiCollection SuchThat(SbfContext context, UbiExpression condition)
        {
            List<object> result = new List<object>();
            foreach (object item in _items)
            {
                if (UbiOperatorExpression.IsTrue(condition.GetValue(context, item)))
                {
                    result.Add(item);
                }
            }
            return Derive(result.ToArray(), _sortExpressions, _sortBits);
        }

        /// <summary>
        /// The objects sorted on the expressions, the first one first; bit i of sortBits set sorts
        /// on expression i in descending order. Equal objects keep their order.
        /// </summary>
        public UbiCollection Sorted(UbiExpression[] expressions, int sortBits)
        {
            int count = _items.Count;
            object[][] keys = new object[count][];
            int[] positions = new int[count];
            using (SbfContext context = SbfContext.FromLazyScopeEvaluator())
            {
                for (int i = 0; i < count; i++)
                {
                    positions[i] = i;
                    keys[i] = new object[expressions.Length];
                    for (int e = 0; e < expressions.Length; e++)
                    {
                        keys[i][e] = expressions[e].GetValue(context, _items[i]);
                    }
                }
            }
            Array.Sort(positions, (p1, p2) =>
            {
                for (int e = 0; e < expressions.Length; e++)
                {
                    int cmp = UbiExpression.CompareValues(keys[p1][e], keys[p2][e]);
                    if (cmp != 0)
                    {
                        return (sortBits & (1 << e)) != 0 ? -cmp : cmp;
                    }
                }
                return p1 - p2;
            });
            object[] contents = new object[count];
            for (int i = 0; i < count; i++)
            {
                contents[i] = _items[positions[i]];
            }
            return Derive(contents, expressions, sortBits);
        }

        /// <summary>
        /// Sorted on a sort expression of the element class, such as "Name,-Date" ('-' for a
        /// descending property); an empty expression leaves the order as it is.
        /// </summary>
        public UbiCollection SortedBy(string sortExpression)
        {
            if (String.IsNullOrEmpty(sortExpression))
            {
                return this;
            }
            UbiArrayList expressions = new UbiArrayList();
            int sortBits = ElementFactory.ParseSortExpressions(sortExpression, expressions);
            UbiExpression[] array = new UbiExpression[expressions.Count];
            expressions.CopyTo(array);
            return Sorted(array, sortBits);
        }

        /// <summary>
        /// Keeps the first object of each distinct value of the listed properties, such as
        /// "Code, Year"; an empty list keeps all the objects.
        /// </summary>
        public UbiCollection DistinctOn(string propertyNames)
        {
            if (String.IsNullOrEmpty(propertyNames))
            {
                return this;
            }
            UbiPropertyExpression[] expressions = UbiConditionParser.ParsePropertyList(ElementFactory, propertyNames);
            List<object> result = new List<object>();
            HashSet<string> seen = new HashSet<string>();
            using (SbfContext context = SbfContext.FromLazyScopeEvaluator())
            {
                foreach (object item in _items)
                {
                    object[] values = new object[expressions.Length];
                    for (int e = 0; e < expressions.Length; e++)
                    {
                        values[e] = expressions[e].GetValue(context, item);
                    }
                    if (seen.Add(UbiIndexMap.MakeKey(values)))
                    {
                        result.Add(item);
                    }
                }
            }
            return Derive(result.ToArray(), _sortExpressions, _sortBits);
        }

        /// <summary>
        /// The count objects from position start.
        /// </summary>
        public UbiCollection ExtractRange(int start, int count)
        {
            return Derive(_items.GetRange(start, count).ToArray(), _sortExpressions, _sortBits);
        }

        /// <summary>
        /// A collection of the same kind and index restriction with other contents: the element
        /// class makes it, so typed collections stay typed.
        /// </summary>
        internal UbiCollection Derive(object[] contents, UbiExpression[] sortExpressions, int sortBits)
        {
            UbiBaseObject.Factory factory = _elementDomain as UbiBaseObject.Factory;
            if (factory != null)
            {
                return factory.NewCollection(contents, sortExpressions, sortBits, _restrictingValues, false);
            }
            return new UbiCollection(_elementDomain, contents, sortExpressions, sortBits, _restrictingValues, false);
        }

        private UbiBaseObject.Factory ElementFactory
        {
            get { return (UbiBaseObject.Factory)_elementDomain; }
        }
    }
}
