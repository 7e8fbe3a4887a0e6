/*
 * Declares EdiPart as a DeclarationFiscal subclass that adds only an empty public constructor.
 */
using Sage.Edi.Declarations.Data.Fiscal;

namespace Sage.Edi.Declarations.Data.Fiscal
{
    public class EdiPart : DeclarationFiscal
    {
	    public EdiPart() { }
    
    }
}
