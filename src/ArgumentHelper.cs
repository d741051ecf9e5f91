/*
 * Splits an '&'-separated string of key=value pairs into four out values (parent, lang, channel,
 * handle), keeping the first non-empty value for each key and leaving absent keys as empty
 * strings.
 */
using Zenvitor.CommUtilities;
using System;

namespace Zenvitor.AirPlayer
{
    public static class ArgumentHelper
    {
        public static void GetArgsFromStr(string input, out string parent, out string lang, out string channel, out string handle)
        {
            // All four outputs start as empty strings, so callers never get null, whether the
            // input is empty or a key is simply missing.
            parent = lang = channel = handle = "";
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            var kvps = input.Split(new char[] { '&' });
            foreach (var kvp in kvps)
            {
                // The empty check lets a later pair fill a key only while it is still empty, so
                // "parent=&parent=x" yields x.
                if (kvp.StartsWith("parent=") && string.IsNullOrEmpty(parent))
                {
                    parent = GetValue(kvp, 7);
                }
                else if (kvp.StartsWith("lang=") && string.IsNullOrEmpty(lang))
                {
                    lang = GetValue(kvp, 5);
                }
                else if (kvp.StartsWith("channel=") && string.IsNullOrEmpty(channel))
                {
                    channel = GetValue(kvp, 8);
                }
                else if (kvp.StartsWith("handle=") && string.IsNullOrEmpty(handle))
                {
                    handle = GetValue(kvp, 7);
                }
            }
        }

        /// <summary>
        /// Returns the text after a key prefix of length pos, or empty when nothing follows it;
        /// e.g. "lang=en" with pos 5 gives "en".
        /// </summary>
        private static string GetValue(string allstr, int pos)
        {
            if (allstr.Length <= pos)
            {
                return "";
            }
            else
            {
                return allstr.Substring(pos);
            }
        }
    }
}
