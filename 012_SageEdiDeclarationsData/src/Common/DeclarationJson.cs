/*
 * Pairs a typed metadata object with a raw string payload and converts the pair to and from JSON
 * using Json.NET.
 */
using Newtonsoft.Json;
using System;

namespace Sage.Edi.Declarations.Data.Common
{
    public sealed class DeclarationJson<T>
    {
        public DeclarationJson(T flux, String data)
        {
            MetaData = flux;
            Data = data;
        }

        public T MetaData { get; set; }

        public String Data { get; set; }

        public static string Serialize(T flux, String data)
        {
            // Data stays a plain string, so any JSON placed in it comes out escaped inside the
            // output rather than nested.
            return JsonConvert.SerializeObject(new DeclarationJson<T>(flux, data));
        }

        public static DeclarationJson<T> Deserialize(String objc)
        {
            return (DeclarationJson<T>)JsonConvert.DeserializeObject(objc, typeof(DeclarationJson<T>));
        }

    }
}
