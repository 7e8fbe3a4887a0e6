using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Xml;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// An object described by a class of properties that is written to and read from XML rather
    /// than a database (the elements of a page engine's tag files, mapping files). It belongs to
    /// a parent object. Designers see its own .NET properties.
    /// </summary>
    public abstract class UbiSerializableObject : UbiClassInstance, ICustomTypeDescriptor
    {
        private readonly Factory _factory;

        protected UbiSerializableObject(Factory factory, object parent)
        {
            _factory = factory;
        }

        public Factory GetFactory()
        {
            return _factory;
        }

        private UbiPropertyStorage _storage;

        /// <summary>
        /// The values the object keeps itself for its class's properties.
        /// </summary>
        protected UbiPropertyStorage Storage
        {
            get { return _storage ?? (_storage = new UbiPropertyStorage()); }
        }

        /// <summary>
        /// Tells that a property of the object changed, for what shows it (the designer).
        /// </summary>
        protected virtual void Refresh()
        {
        }

        /// <summary>
        /// A copy of the object with the same values: the values of the class's properties and
        /// the object's other fields, shared, not copied in turn.
        /// </summary>
        public UbiSerializableObject Dup()
        {
            UbiSerializableObject copy = (UbiSerializableObject)MemberwiseClone();
            copy._storage = _storage == null ? null : _storage.Copy();
            return copy;
        }

        #region ICustomTypeDescriptor: the object's own .NET description

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return TypeDescriptor.GetProperties(this, true);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return TypeDescriptor.GetProperties(this, attributes, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        /// <summary>
        /// The class of serializable objects of a .NET type: its properties, in the order they
        /// were declared, and the creation of its objects. A factory given a world registers with
        /// it and is numbered there (InternalId).
        /// </summary>
        public abstract class Factory : UbiClass
        {
            private readonly string _name;
            private readonly List<UbiProperty> _properties = new List<UbiProperty>();
            private UbiProperty[] _propertyArray;

            protected Factory(string name, Type type)
                : base(type, true)
            {
                _name = name;
                InternalId = -1;
            }

            protected Factory(UbiBaseWorld world, string name, Type type)
                : this(name, type)
            {
                InternalId = world.DomainCount;
                world.AddClass(this);
            }

            public override string Name
            {
                get { return _name; }
            }

            /// <summary>
            /// The number of the class in its world, from 0; -1 for a class of no world.
            /// </summary>
            public int InternalId { get; private set; }

            /// <summary>
            /// The name the objects give as their type.
            /// </summary>
            public string Signature
            {
                get { return _name; }
            }

            /// <summary>
            /// The name of the .NET type, without its namespace.
            /// </summary>
            public string ShortTypeName
            {
                get { return Type.Name; }
            }

            public override bool IsAbstract
            {
                get { return Type.IsAbstract; }
            }

            public override string ToString()
            {
                return _name;
            }

            /// <summary>
            /// A new object of the class belonging to the parent.
            /// </summary>
            public abstract UbiSerializableObject CreateObject(object parent);

            internal override int AddProperty(UbiProperty property)
            {
                _properties.Add(property);
                _propertyArray = null;
                return _properties.Count - 1;
            }

            /// <summary>
            /// The properties, in the order they were declared.
            /// </summary>
            public UbiProperty[] Properties
            {
                get { return _propertyArray ?? (_propertyArray = _properties.ToArray()); }
            }

            public int PropertyCount
            {
                get { return _properties.Count; }
            }

            /// <summary>
            /// The property written in the XML attribute of that name, or null.
            /// </summary>
            public UbiProperty GetPropertyByColName(string columnName)
            {
                return _properties.Find(p => p.ColumnName == columnName);
            }

            /// <summary>
            /// A new empty collection of objects of the class.
            /// </summary>
            public UbiCollection NewCollection()
            {
                return new UbiCollection(this);
            }

            /// <summary>
            /// Checks that every property can be read and set: the .NET type has a public
            /// property of that name (whatever its case).
            /// </summary>
            public override void Verify()
            {
                foreach (UbiProperty property in _properties)
                {
                    if (Type.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) == null)
                    {
                        throw new UbiException("Class " + _name + ": no .NET property " + Type.Name + "." + UbiString.Capitalize(property.Name) + " for the property " + property.Name);
                    }
                }
            }

            /// <summary>
            /// Reads an object of the class from a document whose root element is named after the
            /// class: each attribute sets the property of that column name; each child element is
            /// a collection property (by column name) whose own children are objects of the
            /// world's classes named like them, added to the collection.
            /// </summary>
            public UbiSerializableObject CreateFromXmlDocument(UbiBaseWorld world, XmlDocument document)
            {
                if (document.DocumentElement == null || document.DocumentElement.LocalName != _name)
                {
                    throw new UbiException("The document is not a " + _name);
                }
                return ReadXmlElement(world, document.DocumentElement, null);
            }

            private UbiSerializableObject ReadXmlElement(UbiBaseWorld world, XmlElement element, object parent)
            {
                UbiSerializableObject obj = CreateObject(parent);
                foreach (XmlAttribute attribute in element.Attributes)
                {
                    if (attribute.Prefix.Length == 0 && attribute.LocalName != "xmlns")
                    {
                        RequireProperty(attribute.LocalName).SetInstanceValue(obj, attribute.Value);
                    }
                }
                foreach (XmlNode child in element.ChildNodes)
                {
                    if (child is XmlElement)
                    {
                        UbiCollection collection = (UbiCollection)RequireProperty(child.LocalName).GetInstanceValue(obj);
                        foreach (XmlNode item in child.ChildNodes)
                        {
                            if (item is XmlElement)
                            {
                                Factory itemClass = world.LookupDomain(item.LocalName) as Factory;
                                if (itemClass == null)
                                {
                                    throw new UbiException("No class " + item.LocalName + " in the world " + world.Name);
                                }
                                collection.Add(itemClass.ReadXmlElement(world, (XmlElement)item, obj));
                            }
                        }
                    }
                }
                return obj;
            }

            private UbiProperty RequireProperty(string columnName)
            {
                UbiProperty property = GetPropertyByColName(columnName);
                if (property == null)
                {
                    throw new UbiException("Class " + _name + " has no property " + columnName);
                }
                return property;
            }

            /// <summary>
            /// Writes the values of the object's properties as attributes of the element, each
            /// under its column name: an expression as "=" and its text, another value as its
            /// text; null values are not written.
            /// </summary>
            public void WriteXmlProperties(XmlElement element, UbiClassInstance instance)
            {
                foreach (UbiProperty property in _properties)
                {
                    object value = property.GetInstanceValue(instance);
                    if (value is UbiExpression)
                    {
                        element.SetAttribute(property.ColumnName, "=" + ((UbiExpression)value).ExpressionFormula);
                    }
                    else if (value != null)
                    {
                        element.SetAttribute(property.ColumnName, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }
        }
    }
}
