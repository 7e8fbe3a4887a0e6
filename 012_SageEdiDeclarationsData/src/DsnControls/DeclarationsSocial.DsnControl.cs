/*
 * Data shapes for DSN control submissions: DsnControl implements only IEntite, so it has no
 * location, emitter or user, and the two result types extend EdiPostResult, adding an estimated
 * time or a creation date with results text.
 */
using Sage.Edi.Declarations.Data.Interface;
using System;

namespace Sage.Edi.Declarations.Data.DsnControls
{
    public sealed class DsnAuthorization : Common.EdiAuthorization
    {
        public bool Authenticated { get; set; }
    }

    public class DsnControl : IEntite
    {
        public DateTime DateReception { get; set; }
        public long Id { get; set; }
        public string IdEnvoi { get; set; }
        public string UrlBlob { get; set; }
        public string Version { get; set; }
    }

    public sealed class DsnPostResult : Common.EdiPostResult
    {
        public int EstimatedTime { get; set; }
    }

    public sealed class DsnResults : Common.EdiPostResult
    {
        public DateTime CreationDate { get; set; }
        public string Results { get; set; }
    }
}
