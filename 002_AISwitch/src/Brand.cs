// =============================================================================
// Brand - yagona manba: kanal kalitlari + url'lar + rang doimiylari.
// =============================================================================
namespace AISwitch
{
    internal static class Brand
    {
        public const string Name = "AI Switch";
        public const string Publisher = "AI Switch";
        public const string Slug = "ai-switch";
        public const string CliName = "aiswitch";

        public const string BuyUrl = "https://buy.polar.sh/CHECKOUT_LINK_PLACEHOLDER";

        public const int Color = 0x007AFF;
        public const int ColorDark = 0x0A84FF;
        public const int Slate = 0x3C4048;

        /// <summary>
        /// Returns a fixed colour for claude and codex; any other id, including null, gets the
        /// default colour.
        /// </summary>
        public static int ServiceColor(string pid)
        {
            switch (pid)
            {
                case "claude": return 0xAF52DE;   // binafsha
                case "codex":  return 0x32ADE6;   // havorang
                default:       return 0x607D8B;
            }
        }

        /// <summary>
        /// Stored as arrays, so more than one key or mirror address can be listed.
        /// </summary>
        public static readonly string[] ChannelKeys = { "CHANNEL_PUBLIC_KEY_PLACEHOLDER" };

        public static readonly string[] ChannelUrls =
        {
            "https://channel.example/download/channel.json",
            "https://channel-mirror.example/download/channel.json",
        };

        /// <summary>
        /// Laid out the same way as the channel arrays, for licence checks.
        /// </summary>
        public static readonly string[] LicenseKeys = { "LICENSE_PUBLIC_KEY_PLACEHOLDER" };

        public static readonly string[] LicenseUrls =
        {
            "https://license.example",
            "https://license-mirror.example",
        };
    }
}
