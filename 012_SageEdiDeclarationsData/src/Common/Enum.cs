/*
 * Defines byte-backed enums for consultation rights and for the kind of concentrator.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;

namespace Sage.Edi.Declarations.Data.Common
{
	public enum ConsultationRight : byte
    {
        None = 0,
        All = 1,
        Self = 2
    }

    /// <summary>
    /// Json.NET writes these values as "SageEdi" or "Jdc" rather than 1 or 2.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TypeConcentrateur : byte
    {
        [Description("SageEdi")]
        SageEdi = 1,
        [Description("Jdc")]
        Jdc = 2
    }
}
