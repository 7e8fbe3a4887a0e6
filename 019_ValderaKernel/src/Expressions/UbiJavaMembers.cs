using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// The .NET members that compiled expressions read and call. Names are matched whatever their
    /// case, so that "name" finds the property Name.
    /// </summary>
    internal static class UbiJavaMembers
    {
        private static BindingFlags Flags(bool isStatic)
        {
            return BindingFlags.Public | BindingFlags.IgnoreCase | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
        }

        /// <summary>
        /// The property, else the field, of that name; null when none.
        /// </summary>
        internal static MemberInfo FindField(Type type, string name, bool isStatic)
        {
            PropertyInfo property = null;
            foreach (PropertyInfo candidate in type.GetProperties(Flags(isStatic)))
            {
                if (candidate.GetIndexParameters().Length == 0 && string.Equals(candidate.Name, name, StringComparison.OrdinalIgnoreCase)
                    && (property == null || candidate.Name == name))
                {
                    property = candidate;
                }
            }
            if (property != null)
            {
                return property;
            }
            return type.GetField(name, Flags(isStatic));
        }

        /// <summary>
        /// The methods of that name taking that many arguments.
        /// </summary>
        internal static MethodInfo[] FindMethods(Type type, string name, int argCount, bool isStatic)
        {
            List<MethodInfo> methods = new List<MethodInfo>();
            foreach (MethodInfo method in type.GetMethods(Flags(isStatic)))
            {
                if (string.Equals(method.Name, name, StringComparison.OrdinalIgnoreCase) && method.GetParameters().Length == argCount)
                {
                    methods.Add(method);
                }
            }
            return methods.ToArray();
        }

        internal static Type MemberType(MemberInfo member)
        {
            return member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
        }

        internal static bool IsWritable(MemberInfo member)
        {
            return member is PropertyInfo ? ((PropertyInfo)member).CanWrite : !((FieldInfo)member).IsInitOnly;
        }

        internal static object GetMemberValue(MemberInfo member, object obj)
        {
            return member is PropertyInfo ? ((PropertyInfo)member).GetValue(obj, null) : ((FieldInfo)member).GetValue(obj);
        }

        internal static void SetMemberValue(MemberInfo member, object obj, object val)
        {
            object converted = Convert(val, MemberType(member));
            if (member is PropertyInfo)
            {
                ((PropertyInfo)member).SetValue(obj, converted, null);
            }
            else
            {
                ((FieldInfo)member).SetValue(obj, converted);
            }
        }

        /// <summary>
        /// Calls the first of the methods whose parameters take the arguments as they are, else
        /// the first whose parameters accept them converted.
        /// </summary>
        internal static object Invoke(MethodInfo[] methods, object obj, object[] args)
        {
            foreach (bool exact in new[] { true, false })
            {
                foreach (MethodInfo method in methods)
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    bool accepted = true;
                    for (int i = 0; i < args.Length && accepted; i++)
                    {
                        accepted = Accepts(parameters[i].ParameterType, args[i], exact);
                    }
                    if (accepted)
                    {
                        object[] converted = new object[args.Length];
                        for (int i = 0; i < args.Length; i++)
                        {
                            converted[i] = Convert(args[i], parameters[i].ParameterType);
                        }
                        try
                        {
                            return method.Invoke(obj, converted);
                        }
                        catch (TargetInvocationException ex)
                        {
                            throw new UbiException(ex.InnerException, "Error in " + method.DeclaringType.Name + "." + method.Name);
                        }
                    }
                }
            }
            throw new UbiException("No method " + (methods.Length == 0 ? "" : methods[0].Name) + " accepting these arguments");
        }

        /// <summary>
        /// True when the value can be given for a parameter of the type: null for a reference
        /// or nullable type, a value of the type, or, when not exact, a number or text
        /// convertible to it.
        /// </summary>
        private static bool Accepts(Type type, object val, bool exact)
        {
            if (val == null)
            {
                return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            return target.IsInstanceOfType(val)
                || (!exact && val is IConvertible && (target.IsPrimitive || target == typeof(string) || target == typeof(decimal) || target.IsEnum));
        }

        /// <summary>
        /// The value in the type: kept when it already is of it, else converted (invariant
        /// culture); an enum is read from its name or number.
        /// </summary>
        internal static object Convert(object val, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (val == null || target.IsInstanceOfType(val))
            {
                return val;
            }
            if (target.IsEnum)
            {
                return val is string ? Enum.Parse(target, (string)val) : Enum.ToObject(target, val);
            }
            return System.Convert.ChangeType(val, target, CultureInfo.InvariantCulture);
        }
    }
}
