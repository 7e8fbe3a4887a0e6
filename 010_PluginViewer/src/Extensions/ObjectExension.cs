/*
 * Reads a value through a dot-separated path of public properties, such as "ParentGroup.TypeName",
 * one property per segment.
 */
using System.Reflection;

namespace PluginViewer.Extensions
{
    public static class ObjectExension
    {
        public static object GetPropValue(this object obj, string name)
        {
            foreach (string part in name.Split('.'))
            {
                // A null midway and an unknown segment both give null, so a missing property and a
                // null value look alike.
                if (obj == null)
                {
                    return null;
                }

                PropertyInfo info = obj.GetType().GetProperty(part);
                if (info == null)
                {
                    return null;
                }

                obj = info.GetValue(obj, null);
            }
            return obj;
        }

        public static T GetPropValue<T>(this object obj, string name)
        {
            object retval = GetPropValue(obj, name);
            if (retval == null)
            {
                return default(T);
            }

            // This is a cast, not a conversion: a boxed int read as string throws
            // InvalidCastException.
            return (T)retval;
        }
    }
}
