/*
 * Holds the identifier of the site an Emetteur points to.
 */
namespace Sage.Edi.Declarations.Data
{
    public sealed class Site
    {
        public string Identifiant { get; set; }
    }
}
