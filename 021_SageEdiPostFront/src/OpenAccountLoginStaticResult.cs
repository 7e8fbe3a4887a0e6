/*
 * Three internal login outcomes; Connect is 0 and so the default.
 */
namespace Sage.EdiPostFront
{
    internal enum OpenAccountLoginStaticResult
    { 
        Connect, 
        Register, 
        Nothing 
    };
}
