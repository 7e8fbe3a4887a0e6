using System;
using System.Collections.Generic;
using System.Text;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// An index of a business class on some of its properties, declared by the factory's
    /// constructor: objects are looked up through it, in the cache or in the database, where it is
    /// created as a SQL index.
    /// </summary>
    [Serializable]
    public class UbiIndex
    {
        private readonly UbiBaseObject.Factory _declaringClass;
        private readonly string _name;
        private readonly UbiProperty[] _properties;
        private readonly bool _isUnique;
        private readonly bool _useAscendingSortOrder;
        private UbiExpression[] _expressions;
        private UbiIndex _uniqueIndex;

        public UbiIndex(UbiBaseObject.Factory owner, string name, UbiProperty[] properties, bool isUnique, bool useAscendingSortOrder)
        {
            _declaringClass = owner;
            _name = name;
            _properties = properties;
            _isUnique = isUnique;
            _useAscendingSortOrder = useAscendingSortOrder;
            owner.AddIndex(this);
        }

        /// <summary>
        /// The form of the generated models; the description and the last flag are not used by
        /// the kernel.
        /// </summary>
        public UbiIndex(UbiBaseObject.Factory owner, string name, UbiProperty[] properties, bool isUnique, bool useAscendingSortOrder, string description, bool sqlIndex)
            : this(owner, name, properties, isUnique, useAscendingSortOrder)
        {
        }

        /// <summary>
        /// The unique extension of a non-unique index; it is not one of the class's indices.
        /// </summary>
        private UbiIndex(UbiIndex source, UbiProperty[] properties)
        {
            _declaringClass = source._declaringClass;
            _name = source._name;
            _properties = properties;
            _isUnique = true;
            _useAscendingSortOrder = source._useAscendingSortOrder;
        }

        public string Name
        {
            get { return _name; }
        }

        public UbiProperty[] Properties
        {
            get { return _properties; }
        }

        public UbiBaseObject.Factory DeclaringClass
        {
            get { return _declaringClass; }
        }

        /// <summary>
        /// True when one set of values designates at most one object.
        /// </summary>
        public bool IsUnique
        {
            get { return _isUnique; }
        }

        /// <summary>
        /// True for the index made by the factory's MakeSecondaryKey.
        /// </summary>
        public bool IsSecondaryKey { get; internal set; }

        public bool UseAscendingSortOrder
        {
            get { return _useAscendingSortOrder; }
        }

        /// <summary>
        /// The properties of the index as expressions, in the index's order.
        /// </summary>
        public UbiExpression[] Expressions
        {
            get
            {
                if (_expressions == null)
                {
                    UbiExpression[] expressions = new UbiExpression[_properties.Length];
                    for (int i = 0; i < _properties.Length; i++)
                    {
                        expressions[i] = new UbiPropertyExpression(_properties[i], null);
                    }
                    _expressions = expressions;
                }
                return _expressions;
            }
        }

        /// <summary>
        /// True when a lookup of full values finds at most one object, which the cache can then
        /// return alone.
        /// </summary>
        public bool CanQueryClassMap
        {
            get { return _isUnique; }
        }

        /// <summary>
        /// The object of the cache whose properties have these values, or null.
        /// </summary>
        public UbiBaseObject QueryClassMap(UbiCache cache, object[] values)
        {
            if (values == null || values.Length != _properties.Length)
            {
                return null;
            }
            return cache.GetClassMap(_declaringClass).GetIndexMap(this).BizlogLookupObject(UbiBaseObject.PositionEnum.Equal, values, false);
        }

        /// <summary>
        /// The first object of the main manager's cache whose first values of the index are
        /// values, or null.
        /// </summary>
        public UbiBaseObject GetFirstThat(UbiMainManager mainManager, params object[] values)
        {
            UbiCollection objects = mainManager.Cache.BizlogLookupObjects(this, UbiBaseObject.PositionEnum.Equal, values, -1);
            return objects.Count == 0 ? null : (UbiBaseObject)objects[0];
        }

        /// <summary>
        /// This index when it is unique; otherwise the same index followed by the properties of
        /// the primary key it lacks, which is unique.
        /// </summary>
        public UbiIndex MakeUnique()
        {
            if (_isUnique)
            {
                return this;
            }
            if (_uniqueIndex == null)
            {
                UbiIndex primaryKey = _declaringClass.PrimaryKey;
                if (primaryKey == null)
                {
                    throw new UbiException("Index " + _declaringClass.Name + "." + _name + " cannot be made unique: the class has no primary key");
                }
                List<UbiProperty> properties = new List<UbiProperty>(_properties);
                foreach (UbiProperty property in primaryKey.Properties)
                {
                    if (!properties.Contains(property))
                    {
                        properties.Add(property);
                    }
                }
                _uniqueIndex = new UbiIndex(this, properties.ToArray());
            }
            return _uniqueIndex;
        }

        /// <summary>
        /// The objects of the cache of the context's main manager whose properties have the
        /// context's values for this index.
        /// </summary>
        public UbiCollection EvalCollection(SbfContext context)
        {
            UbiCache cache = context.QueryContext.MainManager.Cache;
            return cache.GetClassMap(_declaringClass).GetIndexMap(this).BizlogLookupObjects(context, false);
        }

        /// <summary>
        /// CREATE [UNIQUE] INDEX name ON table (columns), with the cache's prefixed names (the
        /// table after its schema), columns in descending order when the index sorts that way.
        /// </summary>
        public string GetSqlCreateString(SbfSqlDialect dialect, UbiCache cache)
        {
            StringBuilder sb = new StringBuilder("CREATE ");
            if (_isUnique)
            {
                sb.Append("UNIQUE ");
            }
            sb.Append("INDEX ").Append(dialect.BracketName(cache.GetIndexName(this, true)));
            sb.Append(" ON ").Append(_declaringClass.SqlTableName(dialect, cache)).Append(" (");
            for (int i = 0; i < _properties.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(dialect.BracketName(_properties[i].ColumnName));
                if (!_useAscendingSortOrder)
                {
                    sb.Append(" DESC");
                }
            }
            return sb.Append(')').ToString();
        }
    }
}
