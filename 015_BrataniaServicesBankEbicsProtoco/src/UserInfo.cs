/*
 * Empty serializable, COM-visible user type with no fields; its public constructor only lets
 * instances be created.
 */
using System;

namespace Bratania.Services.BankEbics.Protocol
{
    [Serializable()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("A5ADB523-58C1-43bf-949C-D87209EAACB0")]
    public class UserInfo
    {
        public UserInfo()
        {
        }
    }
}
