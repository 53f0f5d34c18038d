// Stand-in for HTMLEngine.HtEngine (the HTML text renderer asset's global settings: font scale and sizes).
namespace HTMLEngine
{
    /// <summary>
    /// Global font settings read by every HtmlBehaviour layout. The font size in pixels is
    /// 12 + 2 * DefaultFontScale + DefaultSizeDiff; characters are half as wide as the size and
    /// a line is as high as the size (so 8 x 16 px at the defaults).
    /// </summary>
    public static class HtEngine
    {
        internal const int InitialFontScale = 2;
        internal const int InitialAvailableSizes = 5;
        internal const int InitialSizeDiff = 0;

        public static int DefaultFontScale = InitialFontScale;
        public static int DefaultAvailableSizes = InitialAvailableSizes;
        public static int DefaultSizeDiff = InitialSizeDiff;

        /// <summary>Font size in pixels for the current settings (never below 2).</summary>
        internal static int FontSize
        {
            get
            {
                int size = 12 + 2 * DefaultFontScale + DefaultSizeDiff;
                return size < 2 ? 2 : size;
            }
        }

        internal static int CharWidth { get { return FontSize / 2; } }
        internal static int LineHeight { get { return FontSize; } }

        /// <summary>Called by Host.Reset: back to the initial settings.</summary>
        internal static void HostReset()
        {
            DefaultFontScale = InitialFontScale;
            DefaultAvailableSizes = InitialAvailableSizes;
            DefaultSizeDiff = InitialSizeDiff;
        }
    }
}
