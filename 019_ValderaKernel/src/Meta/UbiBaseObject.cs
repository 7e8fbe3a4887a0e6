using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Resources;
using System.Text;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta.Information;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Sql;
using Valdera.Proxy.Main;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A business object: an instance of the class its factory describes. The values of its
    /// properties are held in an array indexed by <see cref="UbiProperty.Index"/>, with a dirty
    /// bit for each value changed since the object was last read from or written to the database.
    /// </summary>
    [Serializable]
    public abstract class UbiBaseObject : UbiObject, UbiTransactable
    {
        public enum PositionEnum
        {
            Equal
        }

        /// <summary>
        /// Where the object lives: in the data layer of this process (Bizlog), or in another
        /// process that a relay reaches (Proxy).
        /// </summary>
        public enum LayerEnum
        {
            Bizlog,
            Proxy
        }

        /// <summary>
        /// The declared domain of relations to an object of a class the model does not name.
        /// </summary>
        public static readonly UbiDomain DefaultDomain = new AnyClassDomain();

        [Serializable]
        private sealed class AnyClassDomain : UbiDomain
        {
            internal AnyClassDomain()
                : base(typeof(UbiBaseObject), true)
            {
            }
        }

        private readonly Factory _factory;
        private readonly UbiMainManager _mainManager;
        private readonly object[] _values;
        private readonly BitArray _dirty;
        private readonly BizlogObjectContext _bizlogContext;

        /// <summary>
        /// A new object of the factory's class, its properties at their default values.
        /// </summary>
        protected UbiBaseObject(Factory factory, UbiMainManager mainManager)
        {
            _factory = factory;
            _mainManager = mainManager;
            UbiProperty[] properties = factory.Properties;
            _values = new object[properties.Length];
            _dirty = new BitArray(properties.Length);
            foreach (UbiProperty property in properties)
            {
                _values[property.Index] = property.DefaultValue;
            }
            _bizlogContext = new BizlogObjectContext(this);
            RelationsAreAllowed = true;
        }

        public Factory GetFactory()
        {
            return _factory;
        }

        /// <summary>
        /// The main manager the object belongs to; a main manager belongs to itself.
        /// </summary>
        public UbiMainManager MainManager
        {
            get { return ProtectedMainManager; }
        }

        protected virtual UbiMainManager ProtectedMainManager
        {
            get { return OwnMainManager; }
        }

        /// <summary>
        /// The object's state as the data layer sees it: its key and its changes.
        /// </summary>
        public BizlogObjectContext BizlogContext
        {
            get { return _bizlogContext; }
        }

        /// <summary>
        /// True for an object that may not be changed nor saved, such as one read outside the
        /// instance cache.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// False when the relations of the object may not be followed.
        /// </summary>
        public bool RelationsAreAllowed { get; set; }

        /// <summary>
        /// Checks that the object can be written to the database: it is not read only and its
        /// class has a table.
        /// </summary>
        public void AssertBizlogLayer()
        {
            if (IsReadOnly)
            {
                throw new UbiException("The " + _factory.Name + " object is read only: it cannot be saved");
            }
            UbiCore.Assert(_factory.HasTable);
        }

        /// <summary>
        /// The value of the property; for a relation, the object or collection it finds in the
        /// cache of the object's main manager.
        /// </summary>
        public object GetPropertyValue(UbiProperty property)
        {
            if (property.ExpressionString == null)
            {
                return _values[IndexOf(property)];
            }
            if (!RelationsAreAllowed)
            {
                throw new UbiException("The relations of this " + _factory.Name + " object may not be followed (" + property.Name + ")");
            }
            using (SbfContext context = SbfContext.FromMainManager(MainManager))
            {
                return property.Expression.GetValue(context, this);
            }
        }

        /// <summary>
        /// Sets a value, converted by the property's domain. A null value of a NotNull property
        /// is refused, and so is a relation. A changed value marks the property dirty.
        /// </summary>
        public void SetPropertyValue(UbiProperty property, object value)
        {
            if (IsReadOnly)
            {
                throw new UbiException("The " + _factory.Name + " object is read only: " + property.Name + " cannot be set");
            }
            if (property.ExpressionString != null)
            {
                SetRelation(property, (UbiBaseObject)value);
                return;
            }
            if (value != null)
            {
                value = property.Domain.ConvertValue(value);
            }
            if (value == null && property.IsMandatory)
            {
                throw new UbiException(_factory.Name + "." + property.Name + " cannot be null");
            }
            int index = IndexOf(property);
            if (!Equals(_values[index], value))
            {
                _values[index] = value;
                _dirty[index] = true;
                TrackChange();
            }
        }

        /// <summary>
        /// Sets a relation to one object: the properties of this object that the relation looks
        /// the index up with take that object's values of the index (null clears them).
        /// </summary>
        private void SetRelation(UbiProperty property, UbiBaseObject target)
        {
            UbiIndexExpression lookup = property.Expression.SubExpression as UbiIndexExpression;
            if (lookup == null || !lookup.Index.IsUnique || lookup.Args.Length != lookup.Index.Properties.Length)
            {
                throw new UbiException(_factory.Name + "." + property.Name + " is a relation to several objects: it cannot be set");
            }
            for (int i = 0; i < lookup.Args.Length; i++)
            {
                UbiPropertyExpression arg = lookup.Args[i] as UbiPropertyExpression;
                if (arg == null)
                {
                    throw new UbiException(_factory.Name + "." + property.Name + " is computed: it cannot be set");
                }
                SetPropertyValue(arg.Property, target == null ? null : target.GetPropertyValue(lookup.Index.Properties[i]));
            }
        }

        /// <summary>
        /// A change to a saved object of a class with a table is written by the innermost
        /// transaction scope open on the thread, if any.
        /// </summary>
        private void TrackChange()
        {
            UbiTransactionScope scope = UbiTransactionScope.Current;
            if (scope != null && !_bizlogContext.IsNew && !_factory.IsManager && _factory.HasTable)
            {
                scope.Builder.Update(this);
            }
        }

        /// <summary>
        /// Gives a new object its first values: a new Guid to each Guid property of its primary
        /// key. Classes override it to set their own values, after calling it.
        /// </summary>
        public virtual void FillDefaultValues()
        {
            if (_factory.PrimaryKey == null)
            {
                return;
            }
            foreach (UbiProperty property in _factory.PrimaryKey.Properties)
            {
                if (property.Domain == UbiGuid.DefaultDomain)
                {
                    SetPropertyValue(property, Guid.NewGuid());
                }
            }
        }

        /// <summary>
        /// Deletes the object, and the objects that belong to it, when the transaction scope open
        /// on the thread commits.
        /// </summary>
        public void Delete()
        {
            UbiTransactionScope scope = UbiTransactionScope.Current;
            if (scope == null)
            {
                throw new UbiException("The " + _factory.Name + " object can only be deleted in a transaction scope");
            }
            using (SbfContext context = SbfContext.FromMainManager(MainManager))
            {
                scope.Builder.Delete(context, this, true);
            }
        }

        #region Typed values

        protected string StringPropertyValue(UbiProperty property)
        {
            return (string)GetPropertyValue(property);
        }

        protected void SetStringPropertyValue(UbiProperty property, string value)
        {
            SetPropertyValue(property, value);
        }

        protected bool BooleanPropertyValue(UbiProperty property)
        {
            object value = GetPropertyValue(property);
            return value != null && (bool)value;
        }

        protected void SetBooleanPropertyValue(UbiProperty property, bool value)
        {
            SetPropertyValue(property, value);
        }

        protected Enum EnumPropertyValue(UbiProperty property)
        {
            return (Enum)GetPropertyValue(property);
        }

        protected void SetEnumPropertyValue(UbiProperty property, Enum value)
        {
            SetPropertyValue(property, value);
        }

        protected UbiTimestamp TimestampPropertyValue(UbiProperty property)
        {
            return (UbiTimestamp)GetPropertyValue(property);
        }

        protected void SetTimestampPropertyValue(UbiProperty property, UbiTimestamp value)
        {
            SetPropertyValue(property, value);
        }

        protected Guid GuidPropertyValue(UbiProperty property)
        {
            object value = GetPropertyValue(property);
            return value == null ? Guid.Empty : (Guid)value;
        }

        protected int IntPropertyValue(UbiProperty property)
        {
            object value = GetPropertyValue(property);
            return value == null ? 0 : (int)value;
        }

        protected UbiCollection CollectionPropertyValue(UbiProperty property)
        {
            return (UbiCollection)GetPropertyValue(property);
        }

        #endregion

        #region Layers

        /// <summary>
        /// The main manager given at creation, or the object itself for a main manager, whatever
        /// a class makes of ProtectedMainManager.
        /// </summary>
        internal UbiMainManager OwnMainManager
        {
            get { return _mainManager ?? this as UbiMainManager; }
        }

        /// <summary>
        /// Proxy for the objects of a main manager that works through a relay.
        /// </summary>
        public LayerEnum Layer
        {
            get { return OwnMainManager != null && OwnMainManager.Relay != null ? LayerEnum.Proxy : LayerEnum.Bizlog; }
        }

        /// <summary>
        /// How a proxy object reaches the process that holds it: the relay of its main manager.
        /// </summary>
        public ProxyObjectContext ProxyContext
        {
            get { return Layer == LayerEnum.Proxy ? new ProxyObjectContext(OwnMainManager.Relay) : null; }
        }

        /// <summary>
        /// Designates the object for another process: its class and its primary key.
        /// </summary>
        public UbiRemoteKey RemoteKey
        {
            get { return new UbiRemoteKey(_factory.Name, null, Convert.ToString(BizlogContext.PrimaryKey, System.Globalization.CultureInfo.InvariantCulture)); }
        }

        public sealed class ProxyObjectContext
        {
            internal ProxyObjectContext(SbfRelay relay)
            {
                Relay = relay;
            }

            public SbfRelay Relay { get; private set; }
        }

        #endregion

        /// <summary>
        /// Stamps an object about to be written when its class supports system timestamps: its
        /// modification stamp, and its creation stamp when it is inserted. With properties (the
        /// columns an update writes), the stamp is added to them.
        /// </summary>
        internal void StampSystemTimestamps(bool inserted, BitArray properties)
        {
            if (!_factory.SupportsSystemTimestamps)
            {
                return;
            }
            UbiTimestamp now = new UbiTimestamp();
            if (inserted && _factory.CreationStampProperty != null)
            {
                SetPropertyValue(_factory.CreationStampProperty, now);
            }
            if (_factory.ModificationStampProperty != null)
            {
                SetPropertyValue(_factory.ModificationStampProperty, now);
                if (properties != null)
                {
                    properties[IndexOf(_factory.ModificationStampProperty)] = true;
                }
            }
        }

        /// <summary>
        /// Sets a value read from the database, which leaves the property clean.
        /// </summary>
        internal void LoadPropertyValue(UbiProperty property, object value)
        {
            _values[IndexOf(property)] = value;
        }

        /// <summary>
        /// The position of the property's value; a property of another factory of the class is
        /// found by its name.
        /// </summary>
        private int IndexOf(UbiProperty property)
        {
            if (property.DeclaringClass == _factory)
            {
                return property.Index;
            }
            UbiProperty own = _factory.GetProperty(property.Name);
            if (own == null)
            {
                throw new UbiException("Class " + _factory.Name + " has no property " + property.Name);
            }
            return own.Index;
        }

        /// <summary>
        /// Creates the sub-objects the object's mandatory vital relationships lack; the classes
        /// that have such relationships override it.
        /// </summary>
        public virtual void CreateVitalSubObjects(UbiObjectBuilder builder, UbiErrorContainer errorContainer)
        {
        }

        /// <summary>
        /// Called on the main manager of a cache when the cache becomes active.
        /// </summary>
        public virtual void CacheActivated()
        {
        }

        /// <summary>
        /// Drops what the object keeps in memory besides its values (a manager's objects); the
        /// objects that keep something override it.
        /// </summary>
        public virtual void ReleaseMemory()
        {
        }

        /// <summary>
        /// Puts the values of all the columns (an insert) in the command's parameters from index
        /// on, the object stamped first; returns the index that follows.
        /// </summary>
        public int PutSqlValues(SbfContext context, SbfSqlDialect dialect, IDbCommand command, int index, bool keys, bool nonKeys)
        {
            StampSystemTimestamps(true, null);
            return PutSqlValues(dialect, command, index, keys, nonKeys, null);
        }

        public int PutSqlValues(SbfSqlDialect dialect, IDbCommand command, int index, bool keys, bool nonKeys)
        {
            return PutSqlValues(dialect, command, index, keys, nonKeys, null);
        }

        /// <summary>
        /// Puts the values of the columns of the primary key (keys) and of the others (nonKeys),
        /// restricted to the given properties when not null, in the command's parameters "@p"
        /// + index on, in the order of the factory's SQL strings; missing parameters are created.
        /// Returns the index that follows.
        /// </summary>
        public int PutSqlValues(SbfSqlDialect dialect, IDbCommand command, int index, bool keys, bool nonKeys, BitArray properties)
        {
            foreach (UbiProperty property in _factory.SelectColumns(keys, nonKeys, properties))
            {
                IDbDataParameter parameter;
                if (index < command.Parameters.Count)
                {
                    parameter = (IDbDataParameter)command.Parameters[index];
                }
                else
                {
                    parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + index;
                    property.Domain.FillDbParameter(dialect, parameter);
                    command.Parameters.Add(parameter);
                }
                object value = _values[property.Index];
                if (value == null)
                {
                    parameter.Value = DBNull.Value;
                }
                else
                {
                    property.Domain.PutSqlValue(dialect, value, parameter);
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// The state of an object as the data layer sees it.
        /// </summary>
        [Serializable]
        public sealed class BizlogObjectContext
        {
            private readonly UbiBaseObject _owner;

            internal BizlogObjectContext(UbiBaseObject owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// The value of the primary key: the value of its property, or the array of the
            /// values of its properties when it has several; null when the class has none.
            /// </summary>
            public object PrimaryKey
            {
                get
                {
                    UbiIndex primaryKey = _owner._factory.PrimaryKey;
                    if (primaryKey == null)
                    {
                        return null;
                    }
                    UbiProperty[] properties = primaryKey.Properties;
                    if (properties.Length == 1)
                    {
                        return _owner.GetPropertyValue(properties[0]);
                    }
                    object[] values = new object[properties.Length];
                    for (int i = 0; i < properties.Length; i++)
                    {
                        values[i] = _owner.GetPropertyValue(properties[i]);
                    }
                    return values;
                }
            }

            /// <summary>
            /// The properties changed since the object was last read or saved, by index: what an
            /// update has to write.
            /// </summary>
            public BitArray DirtyProperties
            {
                get { return new BitArray(_owner._dirty); }
            }

            /// <summary>
            /// True for an object created in this process and not inserted yet.
            /// </summary>
            public bool IsNew { get; internal set; }

            /// <summary>
            /// The commit tick of the cache when the object was read from the database.
            /// </summary>
            public long Tick { get; internal set; }

            /// <summary>
            /// Marks every property clean, once the object is saved.
            /// </summary>
            public void ResetDirty()
            {
                _owner._dirty.SetAll(false);
            }
        }

        /// <summary>
        /// A business class: its properties, indexes and table, and the creation of its objects.
        /// A model's constructor declares them, registering each with this factory; the factory
        /// registers itself with its world.
        /// </summary>
        [Serializable]
        public abstract class Factory : UbiClass
        {
            private readonly UbiBaseWorld _world;
            private readonly Type _type;
            private readonly string _name;
            private readonly string _externalName;
            private string _tableName;
            private readonly List<UbiProperty> _properties = new List<UbiProperty>();
            private readonly List<UbiIndex> _indices = new List<UbiIndex>();
            private readonly Dictionary<UbiSequenceObject.SequenceContext, UbiProperty> _sequences = new Dictionary<UbiSequenceObject.SequenceContext, UbiProperty>();
            private readonly List<UbiHistorizedObject.Factory> _historizedObjectFactories = new List<UbiHistorizedObject.Factory>();
            private UbiProperty[] _propertyArray;
            private UbiProperty[] _columnArray;
            private UbiIndex _primaryKey;
            private bool _isManager;
            private bool _isRoot;

            protected Factory(UbiBaseWorld world, Type type, string name)
                : this(world, type, name, null)
            {
            }

            /// <summary>
            /// The factory of the objects of type, a class named name in the world; its table
            /// has the class's name until TableName is set.
            /// </summary>
            protected Factory(UbiBaseWorld world, Type type, string name, string externalName)
                : base(type, true)
            {
                _world = world;
                _type = type;
                _name = name;
                _externalName = externalName;
                _tableName = name;
                world.AddClass(this);
            }

            /// <summary>
            /// What the model's generated code keeps about the class, besides its properties.
            /// </summary>
            public FactoryContext Context { get; protected set; }

            /// <summary>
            /// Base of the contexts the models' generated code keeps about their class.
            /// </summary>
            [Serializable]
            public abstract class FactoryContext
            {
                protected FactoryContext(Factory model)
                {
                    Model = model;
                }

                public Factory Model { get; private set; }
            }

            public override string Name
            {
                get { return _name; }
            }

            /// <summary>
            /// The short name the model gives the class.
            /// </summary>
            public string ExternalName
            {
                get { return _externalName; }
            }

            public UbiBaseWorld WorldObject
            {
                get { return _world; }
            }

            /// <summary>
            /// The table of the class, without the cache's prefix.
            /// </summary>
            public string TableName
            {
                get { return _tableName; }
                set { _tableName = value; }
            }

            /// <summary>
            /// The name of the class's table in the database of the connection, with its prefix
            /// when prefixed.
            /// </summary>
            public string GetTableName(SbfSqlConnectionInfo connectionInfo, bool prefixed)
            {
                return prefixed ? connectionInfo.TablePrefix + _tableName : _tableName;
            }

            public override string ToString()
            {
                return _name;
            }

            /// <summary>
            /// The key the class is known by outside its world: by default the full name of its
            /// type; the models give the full name of their interface.
            /// </summary>
            public string RegistrationKey
            {
                get { return GetDefaultRegistrationKey(); }
            }

            protected virtual string GetDefaultRegistrationKey()
            {
                return _type.FullName;
            }

            /// <summary>
            /// The resources holding the texts of the class (labels, messages); null when it has
            /// none.
            /// </summary>
            public virtual ResourceManager GetResourceManager()
            {
                return null;
            }

            /// <summary>
            /// True when the kernel stamps the objects as they are written: CreationStampProperty
            /// when inserted, ModificationStampProperty at every write.
            /// </summary>
            public bool SupportsSystemTimestamps { get; protected set; }

            public UbiProperty CreationStampProperty { get; protected set; }

            public UbiProperty ModificationStampProperty { get; protected set; }

            #region Kind of class

            /// <summary>
            /// True when the class has no objects of its own, only those of its subclasses.
            /// </summary>
            public override bool IsAbstract
            {
                get { return _type.IsAbstract; }
            }

            public bool IsManager
            {
                get { return _isManager; }
            }

            /// <summary>
            /// True for the class of a world's root main manager.
            /// </summary>
            public bool IsRoot
            {
                get { return _isRoot; }
            }

            /// <summary>
            /// True for the kernel's own classes, whose factories are ISbfSystemFactory.
            /// </summary>
            public bool IsSystem
            {
                get { return this is ISbfSystemFactory; }
            }

            /// <summary>
            /// True when the objects are stored in a table: concrete classes that are neither
            /// managers nor the root.
            /// </summary>
            public bool HasTable
            {
                get { return !IsAbstract && !_isManager && !_isRoot; }
            }

            /// <summary>
            /// True when the cache may keep the whole table of the class in memory.
            /// </summary>
            public virtual bool CanHaveFactoryPatcher
            {
                get { return HasTable; }
            }

            protected void SetIsManager()
            {
                _isManager = true;
            }

            protected void SetIsRoot()
            {
                _isRoot = true;
            }

            #endregion

            #region Properties and indexes

            /// <summary>
            /// Registers a property of the class; returns its index.
            /// </summary>
            internal override int AddProperty(UbiProperty property)
            {
                _properties.Add(property);
                _propertyArray = null;
                _columnArray = null;
                return _properties.Count - 1;
            }

            internal void AddIndex(UbiIndex index)
            {
                _indices.Add(index);
            }

            /// <summary>
            /// The properties, in the order they were declared.
            /// </summary>
            public UbiProperty[] Properties
            {
                get { return _propertyArray ?? (_propertyArray = _properties.ToArray()); }
            }

            /// <summary>
            /// The properties stored in the columns of the table, in the order the SQL strings
            /// and NewInstance list them.
            /// </summary>
            public UbiProperty[] ColumnProperties
            {
                get { return _columnArray ?? (_columnArray = _properties.FindAll(p => p.HasColumn).ToArray()); }
            }

            internal UbiProperty GetProperty(string name)
            {
                return _properties.Find(p => p.Name == name);
            }

            /// <summary>
            /// The indexes, primary and secondary keys included.
            /// </summary>
            public UbiIndex[] Indices
            {
                get { return _indices.ToArray(); }
            }

            public UbiIndex GetIndexByName(string name)
            {
                return _indices.Find(i => i.Name == name);
            }

            /// <summary>
            /// The unique index identifying the objects; null when the class has none.
            /// </summary>
            public UbiIndex PrimaryKey
            {
                get { return _primaryKey; }
            }

            /// <summary>
            /// The index MakeSecondaryKey declared, or null.
            /// </summary>
            public UbiIndex SecondaryKey
            {
                get { return _indices.Find(index => index.IsSecondaryKey); }
            }

            protected void MakePrimaryKey(string name, UbiProperty[] properties)
            {
                _primaryKey = new UbiIndex(this, name, properties, true, true);
            }

            /// <summary>
            /// The form with a description of the key; the kernel does not use it.
            /// </summary>
            protected void MakePrimaryKey(string name, UbiProperty[] properties, string description)
            {
                MakePrimaryKey(name, properties);
            }

            /// <summary>
            /// Declares the secondary key of the class, the index "IdxSecondaryKey".
            /// </summary>
            protected void MakeSecondaryKey(UbiProperty[] properties, bool isUnique)
            {
                new UbiIndex(this, "IdxSecondaryKey", properties, isUnique, true).IsSecondaryKey = true;
            }

            /// <summary>
            /// The columns of the primary key (keys) and of the others (nonKeys), restricted to
            /// the properties set in properties when not null. Without a primary key every column
            /// is a non key.
            /// </summary>
            internal List<UbiProperty> SelectColumns(bool keys, bool nonKeys, BitArray properties)
            {
                List<UbiProperty> result = new List<UbiProperty>();
                foreach (UbiProperty property in ColumnProperties)
                {
                    bool isKey = _primaryKey != null && Array.IndexOf(_primaryKey.Properties, property) >= 0;
                    if ((isKey ? keys : nonKeys) && (properties == null || properties[property.Index]))
                    {
                        result.Add(property);
                    }
                }
                return result;
            }

            /// <summary>
            /// Reads a sort specification, property names each preceded by '+' (ascending, the
            /// default) or '-' (descending), "+Name-Date" or "Name,-Date", into property
            /// expressions added to expressions. Returns the sort bits: bit i set when the i-th
            /// expression sorts descending.
            /// </summary>
            public int ParseSortExpressions(string text, UbiArrayList expressions)
            {
                int sortBits = 0;
                int pos = 0;
                while (pos < text.Length)
                {
                    bool descending = text[pos] == '-';
                    if (text[pos] == '+' || text[pos] == '-')
                    {
                        pos++;
                    }
                    int end = text.IndexOfAny(new char[] { '+', '-', ',' }, pos);
                    if (end < 0)
                    {
                        end = text.Length;
                    }
                    string name = text.Substring(pos, end - pos).Trim();
                    pos = end < text.Length && text[end] == ',' ? end + 1 : end;
                    if (name.Length == 0)
                    {
                        continue;
                    }
                    UbiProperty property = GetProperty(name);
                    if (property == null)
                    {
                        throw new UbiException("Class " + _name + " has no property " + name + " to sort on");
                    }
                    if (descending)
                    {
                        sortBits |= 1 << expressions.Count;
                    }
                    expressions.Add(new UbiPropertyExpression(property, null));
                }
                return sortBits;
            }

            /// <summary>
            /// True when the table of a database whose information is fromInfo needs the
            /// commands of UserDefinedSchemaPatch; models override both.
            /// </summary>
            protected virtual bool DefinesUserDefinedSchemaPatch(IUbiInformation fromInfo)
            {
                return false;
            }

            /// <summary>
            /// Adds to sqlCommands the commands upgrading the table tableName.
            /// </summary>
            protected virtual void UserDefinedSchemaPatch(IUbiInformation fromInfo, UbiSqlConnection cnx, UbiCache cache, string tableName, IList<string> sqlCommands)
            {
            }

            /// <summary>
            /// Adds to sqlCommands the commands the model defines to upgrade its table from the
            /// database whose information is fromInfo, if it defines any.
            /// </summary>
            internal void AddUserDefinedSchemaPatch(IUbiInformation fromInfo, UbiSqlConnection cnx, UbiCache cache, string tableName, IList<string> sqlCommands)
            {
                if (DefinesUserDefinedSchemaPatch(fromInfo))
                {
                    UserDefinedSchemaPatch(fromInfo, cnx, cache, tableName, sqlCommands);
                }
            }

            #endregion

            #region Sequences

            /// <summary>
            /// Declares that the values of property are drawn from the sequence of context.
            /// </summary>
            protected void AddSequence(UbiProperty property, UbiSequenceObject.SequenceContext context)
            {
                _sequences[context] = property;
            }

            public ICollection<UbiSequenceObject.SequenceContext> SequenceContexts
            {
                get { return _sequences.Keys; }
            }

            public UbiProperty GetSequenceProperty(UbiSequenceObject.SequenceContext context)
            {
                return _sequences[context];
            }

            #endregion

            #region Related classes

            /// <summary>
            /// The class whose factory describes the nearest base type of this one, or null.
            /// </summary>
            private Factory SuperClass
            {
                get
                {
                    for (Type type = _type.BaseType; type != null; type = type.BaseType)
                    {
                        foreach (Factory factory in _world.Classes)
                        {
                            if (factory._type == type)
                            {
                                return factory;
                            }
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// The classes of the world directly deriving from this one.
            /// </summary>
            public IList<Factory> Subclasses
            {
                get
                {
                    List<Factory> result = new List<Factory>();
                    foreach (Factory factory in _world.Classes)
                    {
                        if (factory.SuperClass == this)
                        {
                            result.Add(factory);
                        }
                    }
                    return result;
                }
            }

            /// <summary>
            /// The concrete classes deriving from this one, at any depth: together they hold all
            /// the objects of an abstract class.
            /// </summary>
            public IList<Factory> GetAllSubclasses()
            {
                List<Factory> result = new List<Factory>();
                foreach (Factory subclass in Subclasses)
                {
                    if (!subclass.IsAbstract)
                    {
                        result.Add(subclass);
                    }
                    result.AddRange(subclass.GetAllSubclasses());
                }
                return result;
            }

            /// <summary>
            /// The classes of the objects that belong to this class's objects (vital
            /// relationships): the domain of the property, or the class its relation reads.
            /// </summary>
            public IList<Factory> VitalRelationshipFactories
            {
                get
                {
                    List<Factory> result = new List<Factory>();
                    foreach (UbiProperty property in _properties)
                    {
                        if (!property.IsVitalRelationship)
                        {
                            continue;
                        }
                        Factory related = property.Domain as Factory;
                        if (related == null && property.ExpressionString != null && property.ExpressionString.IndexOf('.') > 0)
                        {
                            related = _world.FindFactory(property.ExpressionString.Substring(0, property.ExpressionString.IndexOf('.')));
                        }
                        if (related != null && !result.Contains(related))
                        {
                            result.Add(related);
                        }
                    }
                    return result;
                }
            }

            /// <summary>
            /// The classes keeping the past states of this class's objects.
            /// </summary>
            public IList<UbiHistorizedObject.Factory> HistorizedObjectFactories
            {
                get { return _historizedObjectFactories; }
            }

            public bool BizlogSupportsHistorization
            {
                get { return _historizedObjectFactories.Count > 0; }
            }

            internal void AddHistorizedObjectFactory(UbiHistorizedObject.Factory factory)
            {
                _historizedObjectFactories.Add(factory);
            }

            #endregion

            #region Objects and collections

            /// <summary>
            /// A new object of the class belonging to no main manager (a root main manager).
            /// </summary>
            public UbiBaseObject NewInstance()
            {
                return NewInstance((UbiMainManager)null);
            }

            /// <summary>
            /// A new object of the class, created by the constructor (factory, mainManager) of
            /// its type; factories may override it to call it directly.
            /// </summary>
            public virtual UbiBaseObject NewInstance(UbiMainManager mainManager)
            {
                if (IsAbstract)
                {
                    throw new UbiException("Class " + _name + " is abstract: it has no objects of its own");
                }
                return (UbiBaseObject)Activator.CreateInstance(_type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this, mainManager }, null);
            }

            /// <summary>
            /// An object read from the current row of the result set, its columns in the order
            /// of ColumnProperties.
            /// </summary>
            public UbiBaseObject NewInstance(UbiCache cache, SbfSqlDialect dialect, UbiSqlResultSet rs)
            {
                return NewInstance(cache, dialect, rs, cache.LastCommitTick);
            }

            public UbiBaseObject NewInstance(UbiCache cache, SbfSqlDialect dialect, UbiSqlResultSet rs, long tick)
            {
                return NewInstance(cache, dialect, rs, null, tick);
            }

            /// <summary>
            /// An object of the cache's main manager read from the current row of the result set,
            /// whose columns hold the given properties in order (all the columns when null); it
            /// is stamped with the commit tick and left clean.
            /// </summary>
            public UbiBaseObject NewInstance(UbiCache cache, SbfSqlDialect dialect, UbiSqlResultSet rs, UbiProperty[] properties, long tick)
            {
                UbiBaseObject obj = NewInstance(cache.MainManager);
                UbiProperty[] columns = properties ?? ColumnProperties;
                for (int i = 0; i < columns.Length; i++)
                {
                    obj.LoadPropertyValue(columns[i], columns[i].Domain.GetSqlValue(cache, dialect, rs, i));
                }
                obj.BizlogContext.Tick = tick;
                return obj;
            }

            /// <summary>
            /// An empty collection of objects of the class.
            /// </summary>
            public UbiCollection NewCollection()
            {
                return NewCollection(null, null, 0, null, false);
            }

            /// <summary>
            /// A collection of objects of the class; models override it to make typed lists.
            /// </summary>
            public virtual UbiCollection NewCollection(object[] contents, UbiExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
            {
                return new UbiCollection(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
            }

            #endregion

            #region SQL

            /// <summary>
            /// The bracketed name of the class's table in the cache's database, after its schema
            /// when the cache has one.
            /// </summary>
            internal string SqlTableName(SbfSqlDialect dialect, UbiCache cache)
            {
                string table = dialect.BracketName(GetTableName(cache.ConnectionInfo, dialect.HasExtraColumns()));
                string schema = cache.ConnectionInfo.SchemaName;
                return schema == null ? table : dialect.BracketName(schema) + "." + table;
            }

            /// <summary>
            /// "[c1] = @p{index}, [c2] = @p{index+1}..." joined by separator; index moves past them.
            /// </summary>
            private static string SqlAssignments(SbfSqlDialect dialect, List<UbiProperty> columns, string separator, ref int index)
            {
                StringBuilder sb = new StringBuilder();
                foreach (UbiProperty column in columns)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(separator);
                    }
                    sb.Append(dialect.BracketName(column.ColumnName)).Append(" = @p").Append(index++);
                }
                return sb.ToString();
            }

            /// <summary>
            /// INSERT INTO table (columns) VALUES (@p0, @p1...): the values are the parameters
            /// PutSqlValues(context, dialect, command, 0, true, true) fills.
            /// </summary>
            public string SqlGetInsertString(SbfContext context, SbfSqlDialect dialect, UbiBaseObject obj)
            {
                StringBuilder names = new StringBuilder();
                StringBuilder values = new StringBuilder();
                List<UbiProperty> columns = SelectColumns(true, true, null);
                for (int i = 0; i < columns.Count; i++)
                {
                    if (i > 0)
                    {
                        names.Append(", ");
                        values.Append(", ");
                    }
                    names.Append(dialect.BracketName(columns[i].ColumnName));
                    values.Append("@p").Append(i);
                }
                return "INSERT INTO " + SqlTableName(dialect, obj.MainManager.Cache) + " (" + names + ") VALUES (" + values + ")";
            }

            /// <summary>
            /// UPDATE table SET (the given non key columns, all when null) WHERE (primary key),
            /// the parameters in the order of PutSqlValues(.., false, true, properties) then
            /// PutSqlValues(.., true, false, null); null when there is no column to write. When
            /// there is, the object is stamped and its modification stamp joins the properties.
            /// </summary>
            public string SqlGetUpdateString(SbfSqlDialect dialect, UbiBaseObject obj, BitArray properties)
            {
                if (_primaryKey == null)
                {
                    throw new UbiException("Objects of class " + _name + " cannot be updated: the class has no primary key");
                }
                List<UbiProperty> columns = SelectColumns(false, true, properties);
                if (columns.Count == 0)
                {
                    return null;
                }
                obj.StampSystemTimestamps(false, properties);
                columns = SelectColumns(false, true, properties);
                int index = 0;
                string set = SqlAssignments(dialect, columns, ", ", ref index);
                string where = SqlAssignments(dialect, SelectColumns(true, false, null), " AND ", ref index);
                return "UPDATE " + SqlTableName(dialect, obj.MainManager.Cache) + " SET " + set + " WHERE " + where;
            }

            /// <summary>
            /// DELETE FROM table WHERE (primary key, or every column without one), the parameters
            /// in the order PutSqlValues fills them.
            /// </summary>
            public string SqlGetDeleteString(SbfSqlDialect dialect, UbiBaseObject obj)
            {
                bool hasPrimaryKey = _primaryKey != null;
                int index = 0;
                string where = SqlAssignments(dialect, SelectColumns(hasPrimaryKey, !hasPrimaryKey, null), " AND ", ref index);
                return "DELETE FROM " + SqlTableName(dialect, obj.MainManager.Cache) + " WHERE " + where;
            }

            /// <summary>
            /// The column of the first property of the primary key, or the first column.
            /// </summary>
            public string SqlGetFirstColumnName(SbfSqlDialect dialect, UbiCache cache)
            {
                return (_primaryKey != null ? _primaryKey.Properties[0] : ColumnProperties[0]).ColumnName;
            }

            /// <summary>
            /// SELECT (all the columns) FROM table WHERE (the query's SQL where clause) ORDER BY
            /// (the primary key, the query having no index): the rows in the order of the key.
            /// </summary>
            public string SqlGetSortedQueryString(SbfSqlDialect dialect, SbfQueryContext query)
            {
                return SbfSqlBuilder.SqlGetQueryString(query);
            }

            #endregion
        }
    }
}
