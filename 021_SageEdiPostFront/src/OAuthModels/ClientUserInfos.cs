/*
 * Internal implementation of IClientUserInfos with plain settable properties; outside the assembly
 * callers reach it only through the interface.
 */
using Sage.EdiPostFront.ComModels;

namespace Sage.EdiPostFront.OAuthModels
{
    class ClientUserInfos : IClientUserInfos
    {
        public bool IsAClient { get;  set; }
        public bool IsActif { get;  set; }
        public string FirstName { get;  set; }
        public string DisplayName { get;  set; }
        public string Email { get;  set; }
        public string CodeOctave { get;  set; }
        public string ActivatedResult { get;  set; }
    }
}
