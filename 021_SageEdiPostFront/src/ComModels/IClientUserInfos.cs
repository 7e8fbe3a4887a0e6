/*
 * COM interface for a user's client and active flags, names, email, CodeOctave and an
 * ActivatedResult string; ClientUserInfos implements it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Sage.EdiPostFront.ComModels;

namespace Sage.EdiPostFront.ComModels
{
    [ComVisible(true)]
    [Guid("ED247857-A1BA-4676-AF68-0E1520AA197A")]
    public interface IClientUserInfos
    {
        bool IsAClient { get; set; }
        bool IsActif { get; set; }
        string FirstName { get; set; }
        string DisplayName { get; set; }
        string Email { get; set; }
        string CodeOctave { get; set; }
        string ActivatedResult { get; set; }
    }
}
