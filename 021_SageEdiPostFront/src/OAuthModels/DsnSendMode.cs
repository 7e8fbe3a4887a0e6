/*
 * Real is 0 and Test 1, whereas DsnFilter gives them 256 and 512.
 */
using System.Runtime.InteropServices;

namespace Sage.EdiPostFront.OAuthModels
{
    [Guid("F704EFC7-DE84-4A3B-AD4D-1FDBCF8085B3")]
    [ComVisible(true)]
    public enum DsnSendMode
    {
        Real = 0,
        Test = 1
    }
}
