using System;
using System.Globalization;

namespace Valdera.Kernel.Http
{
    /// <summary>
    /// What the client of a session can do, found from its user agent, or from a device name
    /// ("html", "pdf", "text"...) that non-browser connectors give in its place.
    /// Browser engines are the script devices: "IE", "NAV" (Netscape 4) and "MOZ" (Gecko, WebKit);
    /// an unknown browser gets every device's scripts and picks its own (ClientSideDetection).
    /// </summary>
    public class DeviceCaps
    {
        private const string IE = "IE";
        private const string NAV = "NAV";
        private const string MOZ = "MOZ";

        private double _ieVersion;

        /// <summary>Output device: "html" for browsers, else the device name given.</summary>
        public string Device { get; set; }

        /// <summary>"IE", "NAV", "MOZ", or null when the engine is unknown or not a browser.</summary>
        public string ShortEngine { get; private set; }

        public bool ClientSideDetection { get; private set; }
        public bool IsSpider { get; private set; }
        public bool HasJsSupport { get; private set; }
        public bool HasGraphicSupport { get; private set; }
        public bool HasUnicodeSupport { get; private set; }

        public bool IsNavigatorEngine
        {
            get { return ShortEngine == NAV; }
        }

        public bool IsMozillaEngine
        {
            get { return ShortEngine == MOZ; }
        }

        /// <summary>PNG with transparency: every engine but Internet Explorer before 7.</summary>
        public bool HasPngSupport
        {
            get { return ShortEngine != IE || _ieVersion >= 7; }
        }

        /// <summary>The client scripts need a DOM: Internet Explorer before 5 is refused.</summary>
        public bool IsSupportEngine()
        {
            return ShortEngine != IE || _ieVersion >= 5;
        }

        public void LoadCapabilities(string userAgent)
        {
            string ua = userAgent ?? "";
            ShortEngine = null;
            ClientSideDetection = false;
            _ieVersion = 0;
            IsSpider = false;
            HasJsSupport = HasGraphicSupport = HasUnicodeSupport = true;

            if (ua.Length > 0 && ua.IndexOf('/') < 0 && ua.IndexOf(' ') < 0)
            {
                // a device name
                Device = ua.ToLowerInvariant();
                ClientSideDetection = Device == "html";
                HasJsSupport = Device == "html";
                HasGraphicSupport = Device != "text";
                return;
            }

            Device = "html";
            IsSpider = _contains(ua, "bot") || _contains(ua, "spider") || _contains(ua, "crawl") || _contains(ua, "slurp");
            int msie = ua.IndexOf("MSIE ", StringComparison.Ordinal);
            if (msie >= 0 || _contains(ua, "Trident/"))
            {
                ShortEngine = IE;
                _ieVersion = 11;
                if (msie >= 0)
                {
                    int end = ua.IndexOfAny(new[] { ';', ')' }, msie);
                    double.TryParse(end > msie ? ua.Substring(msie + 5, end - msie - 5) : "", NumberStyles.Float, CultureInfo.InvariantCulture, out _ieVersion);
                }
            }
            else if (_contains(ua, "Gecko") || _contains(ua, "AppleWebKit"))
                ShortEngine = MOZ;
            else if (ua.StartsWith("Mozilla/4", StringComparison.Ordinal) && !_contains(ua, "compatible"))
                ShortEngine = NAV;
            else
                ClientSideDetection = true;
        }

        private static bool _contains(string text, string part)
        {
            return text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
