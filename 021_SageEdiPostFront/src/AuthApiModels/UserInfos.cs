/*
 * Plain settable data carriers: UserInfos holds a CodeOctave, an eMail and a UserRight, which
 * pairs a CanSeeRepport flag with a ConsultationRight.
 */
using Sage.Edi.Declarations.Data.Common;

namespace Sage.EdiPostFront.AuthApiModels
{
    public class UserInfos
    {
        public string CodeOctave { get; set; }

        public string eMail{ get; set; }

        public UserRight DeclarationRight { get; set; }
    }

    public class UserRight
    {
        public bool CanSeeRepport { get; set; }

        public ConsultationRight ConsultationRight { get; set; }
    }
}
