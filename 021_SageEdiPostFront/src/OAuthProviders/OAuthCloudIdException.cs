/*
 * An exception type with an optional message and inner exception, which can also be rebuilt from
 * serialized data.
 */
using System;

namespace Sage.EdiPostFront.OAuthProviders
{
    [Serializable]
    public class OAuthCloudIdException : Exception
    {
        public OAuthCloudIdException() { }
        public OAuthCloudIdException(string message) : base(message) { }
        public OAuthCloudIdException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Binary serialization uses this constructor to rebuild the exception, passing the stored
        /// state to Exception's matching constructor.
        /// </summary>
        protected OAuthCloudIdException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
