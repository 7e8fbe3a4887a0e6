using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Sage.EdiPostFront.Core
{
    public static class EnumExtenstions
    {
        /// <summary>
        /// Retrieve Ordered Names of enum values, order by specified attribute values
        /// </summary>
        /// <param name="enumVal"></param>
        /// <returns></returns>
        public static System.Collections.Generic.IEnumerable<string> GetNamesByOrder(this Enum enumVal)
        {
            // Only the enum's type is used; the value itself does not affect the result.
            return GetNamesByOrder(enumVal.GetType());
        }

        /// <summary>
        /// Retrieve Ordered Names of enum value of type T, order by specified attribute values
        /// </summary>
        /// <returns></returns>
        public static System.Collections.Generic.IEnumerable<string> GetNamesByOrder(this Type type)
        {
            if (!type.IsEnum)
                throw new ArgumentException("Type must be an enum");

            // The static filter skips the enum's instance backing field. OrderBy is stable, so
            // ties keep reflection order. A (none), B [Order=-1] and C [Order=2] give B, A, C. The
            // query runs when it is enumerated.
            IEnumerable<string> result = type.GetFields()
                .Where(field => field.IsStatic)
                .Select(field => new
                {
                    field,
                    attribute = field.GetCustomAttribute<EnumOrderAttribute>()
                })
                .Select(fieldInfo => new
                {
                    fieldInfo.field.Name,
                    Order = fieldInfo.attribute != null ? fieldInfo.attribute.Order : 0
                })
                .OrderBy(field => field.Order)
                .Select(field => field.Name);

            return result;
        }
    }
}
