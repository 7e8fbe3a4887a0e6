namespace Sage.EdiPostFront
{
    /// <summary>
    /// Authorization header prefixes and the timestamp formats of the platform certificate token.
    /// The prefixes keep their trailing space.
    /// </summary>
    public static class SecurityConstants
    {
        public const string BearerPrefix = "Bearer ";
        public const string BasicPrefix = "Basic ";
        public const string PlatformPrefix = "Platform ";

        /// <summary>Sent in clear; its space becomes 'T' (ISO 8601 form).</summary>
        public const string DateFormatForTokenGeneration = "yyyy-MM-dd HH:mm:ss";

        /// <summary>Signed with the certificate serial number; its space becomes 'E'.</summary>
        public const string DateFormatForTokenGenerationHash = "yyyyMMdd HHmmss";
    }
}
