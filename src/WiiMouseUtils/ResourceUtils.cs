namespace WiiMouseUtils
{
    /// <summary>
    /// Fixed texts: a keyboard overlay label and the resource warning message.
    /// </summary>
    internal static class ResourceUtils
    {
        /// <summary>
        /// The label a status badge draws as the left-pointing triangle glyph ("3" in Webdings).
        /// </summary>
        internal const string IndicatorFormLeft = "\u25C4";

        /// <summary>
        /// The message of a resource warning: its code.
        /// </summary>
        internal const string WarningCodeFormat = "{0}";
    }
}
