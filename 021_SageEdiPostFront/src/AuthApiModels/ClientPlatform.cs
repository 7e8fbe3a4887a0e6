/*
 * Carries one settable platform Code string and nothing else.
 */
namespace Sage.EdiPostFront.AuthApiModels
{
    public class ClientPlatform
    {
        public string Code { get; set; }
    }
}
