namespace WiiMouseUtils
{
    /// <summary>
    /// Fixed labels of the keyboard overlay.
    /// </summary>
    internal static class ResourceUtils
    {
        /// <summary>
        /// The label a status badge draws as the left-pointing triangle glyph ("3" in Webdings).
        /// </summary>
        internal const string IndicatorFormLeft = "\u25C4";
    }
}
