/*
 * Trims strings, turning null or empty input into an empty string, and escapes ampersands,
 * apostrophes and double quotes as XML entities.
 */
using System;

namespace DarkTonic.MasterAudio {
    public static class UtilStrings {
        public static string TrimSpace(string untrimmed) {
            if (String.IsNullOrEmpty(untrimmed)) {
                return String.Empty;
            }

            return untrimmed.Trim();
        }

        public static string ReplaceUnsafeChars(string source)
        {
            // Ampersands go first so the entities added next are not escaped twice.
            source = source.Replace("&", "&amp;");
            source = source.Replace("'",  "&apos;");
            source = source.Replace("\"", "&quot;");

            return source;
        }
    }

}
