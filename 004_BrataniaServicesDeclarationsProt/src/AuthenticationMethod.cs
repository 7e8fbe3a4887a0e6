/*
 * Declares the authentication schemes; SageMD5V1 is the sole member, value 0.
 */
using System.Xml.Serialization;


namespace Bratania.Services.Declarations.Protocol
{
    public enum AuthenticationMethod
    {
        SageMD5V1
    }
}
