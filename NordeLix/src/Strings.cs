namespace NordeLix
{
    /// <summary>
    /// The code's hidden strings. Their table is not part of this source, and they stay hidden:
    /// Get holds no text and decodes nothing, so every lookup gives an empty string.
    /// </summary>
    internal static class Strings
    {
        public static string Get(int id)
        {
            return string.Empty;
        }
    }
}
