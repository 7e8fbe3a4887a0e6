/*
 * Turns a web service's text answer into T, with a special path for bool? and a default value when
 * deserialization fails.
 */
using System;
using System.Web.Script.Serialization;

namespace Sage.EdiPostFront.Core
{
    static class WebServiceHelper
    {
        public static T ConvertWebServiceResult<T>(string result)
        {
            var serialiser = new JavaScriptSerializer();

            if (typeof(T) == typeof(bool?))
            {
                // Only the exact strings "True" and "False" (bool.ToString casing) pass; "true" or
                // "1" give null.
                if(result != true.ToString() && result != false.ToString())
                {
                    return default(T);
                }

                var targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                return (T)Convert.ChangeType(result, targetType);
            }

            try
            {
                var v = serialiser.Deserialize<T>(result);
                return v;
            }
            catch 
            {
                // Any deserialization error is swallowed and yields default(T), which is null for
                // reference types.
                return default(T);
            }
        }
    }
}
