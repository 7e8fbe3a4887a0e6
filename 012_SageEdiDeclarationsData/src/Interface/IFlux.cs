/*
 * IEntite holds the identity and receipt fields, and IFlux extends it with the declaration's
 * location, emitter and user.
 */
using System;

namespace Sage.Edi.Declarations.Data.Interface
{
    public interface IEntite
    {
        long Id { get; set; }
        DateTime DateReception { get; set; }
        string IdEnvoi { get; set; }
    }

    public interface IFlux : IEntite
    {
        string DeclarationLocation { get; set; }

        Common.Emetteur DeclarationEmetteur { get; set; }

        Common.User User { get; set; }
    }
}
