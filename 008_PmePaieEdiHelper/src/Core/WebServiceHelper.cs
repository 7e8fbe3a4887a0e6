/*
 * Turns a raw response string into the requested type. Nullable booleans and strings are converted
 * directly, and any other type is read as JSON with JavaScriptSerializer, which gives default(T)
 * when parsing fails.
 */
using System;
using System.Web.Script.Serialization;

namespace PmePaieEdiHelper.Core
{
    internal static class WebServiceHelper
    {
        public static T ConvertWebServiceResult<T>(string result)
        {
            JavaScriptSerializer srl = new JavaScriptSerializer();
            if (typeof(T) == typeof(bool?))
            {
                // Only the exact texts True and False, as written by bool.ToString, are accepted.
                // Anything else, including lower-case text, gives null.
                if (result != true.ToString() && result != false.ToString())
                {
                    return default(T);
                }
                Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                return (T)Convert.ChangeType(result, t);
            }

            if (typeof(T) == typeof(string))
            {
                Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                return (T)Convert.ChangeType(result, t);
            }

            T retour;
            try
            {
                retour = srl.Deserialize<T>(result);
            }
            catch
            {
                retour = default(T);
            }
            return retour;
        }
    }
}
