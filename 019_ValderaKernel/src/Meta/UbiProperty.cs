using System;
using System.Collections.Generic;
using System.Reflection;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A property of a business class, declared by its factory's constructor: its name, the
    /// column that stores it, its domain and flags. A property declared with an expression
    /// ("Class.Index(args)") is a relation: its value is the object, or the collection, that the
    /// index of the class finds with the values of the args (properties of the owner; trailing
    /// "*" leave the rest of the key free). It has no column.
    /// </summary>
    [Serializable]
    public class UbiProperty
    {
        [Flags]
        public enum Flags
        {
            None = 0,
            /// <summary>The value may not be null.</summary>
            NotNull = 1,
            Key = 2,
            ReadOnly = 4,
            ComputedProperty = 8,
            /// <summary>The related objects belong to the owner (vital relationship).</summary>
            EmbeddedCollectionProperty = 16,
            HasAccessor = 32,
            IsResult = 64,
            /// <summary>The value lives in memory only, for the session.</summary>
            Session = 128,
            Emitted = 256
        }

        private readonly UbiClass _declaringClass;
        private readonly string _name;
        private readonly string _columnName;
        private readonly UbiDomain _domain;
        private readonly string _expressionString;
        private Flags _flags;
        private UbiExpression _expression;

        public UbiProperty(UbiClass owner, string name, UbiDomain domain)
            : this(owner, name, name, domain, null, Flags.None)
        {
        }

        public UbiProperty(UbiClass owner, string name, UbiDomain domain, Flags flags)
            : this(owner, name, name, domain, null, flags)
        {
        }

        public UbiProperty(UbiClass owner, string name, string columnName, UbiDomain domain)
            : this(owner, name, columnName, domain, null, Flags.None)
        {
        }

        public UbiProperty(UbiClass owner, string name, string columnName, UbiDomain domain, Flags flags)
            : this(owner, name, columnName, domain, null, flags)
        {
        }

        public UbiProperty(UbiClass owner, string name, UbiDomain domain, string expression)
            : this(owner, name, name, domain, expression, Flags.None)
        {
        }

        public UbiProperty(UbiClass owner, string name, UbiDomain domain, string expression, Flags flags)
            : this(owner, name, name, domain, expression, flags)
        {
        }

        private UbiProperty(UbiClass owner, string name, string columnName, UbiDomain domain, string expression, Flags flags)
        {
            _declaringClass = owner;
            _name = name;
            _columnName = columnName;
            _domain = domain;
            _expressionString = expression;
            _flags = flags;
            Index = _declaringClass.AddProperty(this);
        }

        public string Name
        {
            get { return _name; }
        }

        public string ColumnName
        {
            get { return _columnName; }
        }

        public UbiClass DeclaringClass
        {
            get { return _declaringClass; }
        }

        /// <summary>
        /// The name of the class that declares the property.
        /// </summary>
        public string ClassName
        {
            get { return _declaringClass.Name; }
        }

        /// <summary>
        /// The declaring class of a business property: relations and thunks only exist there.
        /// </summary>
        private UbiBaseObject.Factory Factory
        {
            get { return (UbiBaseObject.Factory)_declaringClass; }
        }

        /// <summary>
        /// Position of the property in its factory's properties, and of its value in the objects.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// The domain of the values: the class a domain thunk names; for a relation finding one
        /// object (a unique index given its whole key), the class of that object; otherwise the
        /// declared domain.
        /// </summary>
        public UbiDomain Domain
        {
            get
            {
                if (_domain is UbiDomainThunk)
                {
                    return ((UbiDomainThunk)_domain).Resolve(Factory.WorldObject);
                }
                if (_expressionString == null || _domain is UbiBaseObject.Factory)
                {
                    return _domain;
                }
                UbiIndexExpression lookup = (UbiIndexExpression)Expression.SubExpression;
                return lookup.Index.IsUnique && lookup.Args.Length == lookup.Index.Properties.Length ? lookup.Index.DeclaringClass : _domain;
            }
        }

        /// <summary>
        /// The domain as declared, used to parse values from text.
        /// </summary>
        public UbiDomain RawDomain
        {
            get { return _domain; }
        }

        /// <summary>
        /// The value new objects start with.
        /// </summary>
        public object DefaultValue { get; set; }

        /// <summary>
        /// The properties of other classes whose values this property's values designate, as a
        /// foreign key designates its row.
        /// </summary>
        public UbiPropertyThunk[] PropertyReferences { get; set; }

        /// <summary>
        /// The text of the relation, "Class.Index(args)", or null for a stored property.
        /// </summary>
        public string ExpressionString
        {
            get { return _expressionString; }
        }

        /// <summary>
        /// The relation, compiled when first used (the classes of the world then all exist); its
        /// sub-expression is the index lookup. Null for a stored property.
        /// </summary>
        public UbiExpression Expression
        {
            get
            {
                if (_expression == null && _expressionString != null)
                {
                    _expression = CompileRelation();
                }
                return _expression;
            }
        }

        private UbiExpression CompileRelation()
        {
            string text = _expressionString;
            int dot = text.IndexOf('.');
            int open = text.IndexOf('(');
            int close = text.LastIndexOf(')');
            UbiBaseObject.Factory related = dot > 0 && open > dot && close > open ? Factory.WorldObject.FindFactory(text.Substring(0, dot).Trim()) : null;
            UbiIndex index = related == null ? null : related.GetIndexByName(text.Substring(dot + 1, open - dot - 1).Trim());
            if (index == null)
            {
                throw new UbiException("Invalid relation " + _declaringClass.Name + "." + _name + ": " + text);
            }
            List<UbiExpression> args = new List<UbiExpression>();
            foreach (string arg in text.Substring(open + 1, close - open - 1).Split(','))
            {
                string name = arg.Trim();
                if (name.Length == 0 || name == "*")
                {
                    break;
                }
                UbiProperty property = Factory.GetProperty(name);
                if (property == null)
                {
                    throw new UbiException("Invalid relation " + _declaringClass.Name + "." + _name + ": no property " + name);
                }
                args.Add(new UbiPropertyExpression(property, null));
            }
            return new UbiRelationExpression(new UbiIndexExpression(index, args.ToArray()));
        }

        public bool IsMandatory
        {
            get { return (_flags & Flags.NotNull) != 0; }
        }

        public bool IsVitalRelationship
        {
            get { return (_flags & Flags.EmbeddedCollectionProperty) != 0; }
        }

        public bool IsVolatile
        {
            get { return (_flags & Flags.Session) != 0; }
        }

        /// <summary>
        /// True when the value is stored in a column of the class's table.
        /// </summary>
        public bool HasColumn
        {
            get { return _expressionString == null && !IsVolatile; }
        }

        /// <summary>
        /// Marks the property as computed by the object rather than set by its users.
        /// </summary>
        public void SetIsResult()
        {
            _flags |= Flags.IsResult;
        }

        #region Values of instances

        private PropertyInfo _accessor;

        /// <summary>
        /// True once the .NET accessor of the property is known.
        /// </summary>
        public virtual bool IsAlreadyInit()
        {
            return _accessor != null;
        }

        /// <summary>
        /// Finds the .NET property of the declaring class's type that holds the value: the one of
        /// the same name, whatever its case.
        /// </summary>
        protected internal virtual void InitMethods(UbiClassInstance classInstance)
        {
            if (IsAlreadyInit())
            {
                return;
            }
            PropertyInfo accessor = _declaringClass.Type.GetProperty(_name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (accessor == null)
            {
                throw new UbiException("Class " + ClassName + " has no .NET property " + _name);
            }
            _accessor = accessor;
        }

        /// <summary>
        /// The value of the property in the instance: a business object's own value, or the
        /// value of the .NET property of another instance.
        /// </summary>
        public virtual object GetInstanceValue(UbiClassInstance instance)
        {
            if (instance is UbiBaseObject)
            {
                return ((UbiBaseObject)instance).GetPropertyValue(this);
            }
            InitMethods(instance);
            return _accessor.GetValue(instance, null);
        }

        /// <summary>
        /// Sets the value of the property in the instance, converted to the property's domain for
        /// a .NET property.
        /// </summary>
        public virtual void SetInstanceValue(UbiClassInstance instance, object value)
        {
            if (instance is UbiBaseObject)
            {
                ((UbiBaseObject)instance).SetPropertyValue(this, value);
                return;
            }
            InitMethods(instance);
            _accessor.SetValue(instance, value == null ? null : _domain.ConvertValue(value), null);
        }

        #endregion
    }
}
