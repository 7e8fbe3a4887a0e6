/*
 * Finds types by full name and finds constructors and methods, public or not, by their exact
 * parameter types. It then builds objects and calls methods through reflection, so callers can
 * work with types known only by name at run time.
 */
using System;
using System.Reflection;

namespace Valdera.Kernel.Reflection
{
    /// <summary>
    /// Looking up types, constructors and methods by name, and calling them.
    /// </summary>
    public static class UbiReflect
    {
        public static readonly Type[] EmptyTypeArray = Type.EmptyTypes;

        /// <summary>
        /// Includes non-public members, so private and internal constructors and methods are found
        /// as well.
        /// </summary>
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// The type of that full name in any loaded assembly, or null.
        /// </summary>
        public static Type LookupType(string fullName)
        {
            // Without an assembly-qualified name, this finds only types in the calling assembly or
            // the core library; the loop below covers the others.
            Type type = Type.GetType(fullName);
            if (type != null)
            {
                return type;
            }
            // The first loaded assembly that has the name wins.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(fullName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        public static ConstructorInfo LookupConstructor(Type type, Type[] parameterTypes)
        {
            return type.GetConstructor(InstanceMembers, null, parameterTypes, null);
        }

        public static MethodInfo LookupMethod(Type type, string name, Type[] parameterTypes)
        {
            // Static is added so static methods are found too; pass a null instance to EvalMethod
            // for them.
            return type.GetMethod(name, InstanceMembers | BindingFlags.Static, null, parameterTypes, null);
        }

        public static object Instantiate(Type type)
        {
            // True lets a non-public parameterless constructor be used.
            return Activator.CreateInstance(type, true);
        }

        public static object Instantiate(ConstructorInfo constructor, object[] args)
        {
            return constructor.Invoke(args);
        }

        public static object EvalMethod(object instance, MethodInfo method, params object[] args)
        {
            // An exception thrown inside the method arrives wrapped in a
            // TargetInvocationException.
            return method.Invoke(instance, args);
        }
    }
}
