/*
 * Carries one string identifier for a site and nothing else.
 */
namespace Sage.Edi.Declarations.Data.Common
{
    public sealed class Site
    {
        public string Identifiant { get; set; }
    }
}
