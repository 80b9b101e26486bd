/*
 * Static helpers for the markup used by the lemma formatters. Wrapping helpers surround text with
 * "{{{tag}}}" markers. ConvertMarkers later turns known markers into "{:...}" display codes and
 * StripMarkers deletes whatever remains, so plain-text callers strip directly. The POS methods
 * turn internal part-of-speech names, single or joined with '|', into readable labels.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace PelteMex.LWData
{
    public class HeritageParser
    {
        #region Marker(s).

        public const string StartMarker = "{{{";
        public const string EndMarker = "}}}";

        #endregion

        #region Public interface.

        /// <summary>
        /// Removes each run from "{{{" to the nearest following "}}}": "a{{{itl}}}b{{{/itl}}}c"
        /// becomes "abc". Text without both a start marker and a later end marker comes back
        /// unchanged.
        /// </summary>
        public static string StripMarkers(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            if (!text.Contains(StartMarker) &&
                !text.Contains(EndMarker))
            {
                return text;
            }

            // The lazy ".*?" ends each match at the first end marker. Because "." does not match a
            // newline, a marker pair split across lines is kept.
            string pattern = string.Format("{0}.*?{1}", StartMarker, EndMarker);

            MatchCollection matches = Regex.Matches(text, pattern,
                RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);

            if (matches.Count <= 0)
                return text;

            StringBuilder modifiedBuffer = new StringBuilder(text.Length);

            int index = 0;
            foreach (Match match in matches)
            {
                if (index != match.Index)
                    modifiedBuffer.Append(text.Substring(index, match.Index - index));

                index = match.Index + match.Length;
            }

            if (index < text.Length)
                modifiedBuffer.Append(text.Substring(index));

            return modifiedBuffer.ToString();
        }

        /// <summary>
        /// Known markers are replaced first, so the closing StripMarkers removes only unrecognized
        /// ones. The type end marker maps to an empty string, so no code restores the face.
        /// </summary>
        public static string ConvertMarkers(string text)
        {
            text = text.Replace("{{{itl}}}", "{:i}").Replace("{{{/itl}}}", "{:i-}");
            text = text.Replace("{{{bld}}}", "{:b}").Replace("{{{/bld}}}", "{:b-}");
            text = text.Replace("{{{u}}}", "{:u}").Replace("{{{/u}}}", "{:u-}");
            text = text.Replace("{{{bi}}}", "{:b}{:i}").Replace("{{{/bi}}}", "{:i-}{:b-}");
            text = text.Replace("{{{type}}}", "{:face='Courier'}").Replace("{{{/type}}}", "");

            return StripMarkers(text);
        }

        public static string GetItalicizedText(string text)
        {
            return ("{{{itl}}}" + text + "{{{/itl}}}");
        }

        public static string GetBoldedText(string text)
        {
            return ("{{{bld}}}" + text + "{{{/bld}}}");
        }

        public static string GetHeadwordedText(string text)
        {
            // Bold uses a marker but the size codes are single-brace "{:...}" codes, which
            // StripMarkers leaves in place.
            return ("{{{bld}}}{:ptSz=18}" + text + "{{{/bld}}}{:ptSz=14}");
        }

        public static string GetPauseInducer()
        {
            return "{:color=255,255,255,255}.{:color=255,0,0,0}";
        }

        /// <summary>
        /// Needs at least one entry: "a", "b", "c" with ", " give "a, b, c", and a single entry is
        /// returned as is.
        /// </summary>
        public static string GetAmalgamatedText(List<string> textList, string divider)
        {
            string amalgamatedText = textList[0];

            for (int i = 1; i < textList.Count; ++i)
                amalgamatedText = string.Format("{0}{1}{2}", amalgamatedText, divider, textList[i]);

            return amalgamatedText;
        }

        public static string ConvertPOSEnumToReadableText(HeritagePOSEnum pos)
        {
            return ConvertInternalPOSToReadableText(pos.ToString());
        }

        /// <summary>
        /// Names not listed come back unchanged, so "Noun" stays "Noun".
        /// </summary>
        public static string ConvertInternalPOSToReadableText(string pos)
        {
            switch (pos)
            {
                case "IntransitiveVerb":
                    return "Verb (Intransitive)";

                case "TransitiveVerb":
                    return "Verb (Transitive)";

                case "PluralNoun":
                    return "Plural Noun";

                case "ProperNoun":
                    return "Proper Noun";
            }

            return pos;
        }

        /// <summary>
        /// The two verb pairs get a combined label that keeps their order. Any other list converts
        /// each name and joins with " &amp; ": "PluralNoun|ProperNoun" gives "Plural Noun &amp;
        /// Proper Noun".
        /// </summary>
        public static string GetReadablePOS(string compositePOS)
        {
            string[] posList = compositePOS.Split('|');

            if (posList.Length == 2)
            {
                if (posList[0] == "TransitiveVerb" && posList[1] == "IntransitiveVerb")
                    return "Verb (Transitive & Intransitive)";

                if (posList[0] == "IntransitiveVerb" && posList[1] == "TransitiveVerb")
                    return "Verb (Intransitive & Transitive)";
            }

            String readablePOSList = ConvertInternalPOSToReadableText(posList[0]);

            for (int i = 1; i < posList.Length; ++i)
                readablePOSList = string.Format("{0} & {1}", readablePOSList, ConvertInternalPOSToReadableText(posList[i]));

            return readablePOSList;
        }

        #endregion

    }
}
