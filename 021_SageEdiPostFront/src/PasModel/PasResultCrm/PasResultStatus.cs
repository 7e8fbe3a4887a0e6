/*
 * Request states Running and Done, named "running" and "done" through EnumMember for serializers
 * that honour it.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Sage.EdiPostFront.PasModel.PasResultCrm
{
    [Guid("B6290C31-34A2-4B4D-9658-CCEAC35427CF")]
    [ComVisible(true)]
    public enum PasResultStatus
    {
        [EnumMember(Value = "running")]
        Running,

        [EnumMember(Value = "done")]
        Done
    }
}
