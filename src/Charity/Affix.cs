/*
 * Matches a word against an affix pattern and rewrites it at its start or end, with single-letter
 * markers in the pattern standing for classes of letters. GenerateSpecifiedForm does the matching
 * and rewriting in either direction between SourceString and TargetString. ApplyTransform,
 * ApplyReverseTransform, GenerateInflectedForm and GenerateRootForm choose the direction and, for
 * multi-word phrases, which word to change. GetSyllableCount supplies an optional syllable filter,
 * and IsVowel and IsExtendedVowel read LocalInflection.LocalInflector.IsEnglish, so
 * LocalInflection must be set before matching runs. The static HasTerminalAccent is shared by all
 * instances and gates the '^' marker.
 */
using System;
using System.Linq;
using System.Text;
using PelteMex.LWData;
using ProjectSys;

namespace Charity
{
    public class Affix
    {
        /// <summary>
        /// When true the pattern is matched at the start of the word; otherwise it is matched at
        /// the end.
        /// </summary>
        public bool IsPrefix { get; set; }
        public string SourceString { get; set; }
        public string TargetString { get; set; }
        public Inflection LocalInflection { get; set; }
        /// <summary>
        /// A value above zero makes forward transforms reject words whose GetSyllableCount differs;
        /// zero or less turns the check off.
        /// </summary>
        public int TargetSyllableCount { get; set; }
        /// <summary>
        /// Static, so one setting applies to every Affix; a '^' marker only matches while it is
        /// true.
        /// </summary>
        public static bool HasTerminalAccent { get; set; }

        public Affix(string sourceString, string targetString)
        {
            this.SourceString = sourceString;
            this.TargetString = targetString;
        }

        /// <summary>
        /// Pattern characters for which this returns true are treated as letter classes, not
        /// literal letters, and their meaning comes from the switch in GenerateSpecifiedForm. Any
        /// other pattern character matches only itself.
        /// </summary>
        public bool IsMarker(char ch)
        {
            switch (ch)
            {
                case 'A':
                case 'V':
                case 'C':
                case 'D':
                case 'R':
                case '0':
                case 'S':
                case 'W':
                case '^':
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Used for the final check that a generated form has a vowel: English also counts 'y',
        /// while other languages use IsVowel alone.
        /// </summary>
        public bool IsExtendedVowel(char ch)
        {
            if (this.LocalInflection.LocalInflector.IsEnglish)
            {
                if ((ch == 'y') || this.IsVowel(ch))
                    return true;
                return false;
            }

            return this.IsVowel(ch);           
        }

        /// <summary>
        /// Lower-cases first, so 'E' counts like 'e'. Plain a–z letters are settled before any
        /// language test, so LocalInflection is read only for other characters. For English only
        /// 'é' counts among accented letters, while other languages accept the listed acute, grave,
        /// circumflex, diaeresis and ring forms and 'ø'.
        /// </summary>
        public bool IsVowel(char ch)
        {
            ch = Char.ToLower(ch);

            switch (ch)
            {
                case 'a':
                case 'e':
                case 'i':
                case 'o':
                case 'u':
                    return true;
            }

            if (ch >= 'a' && ch <= 'z')
                return false;

            // Ignore the apostrophe, to act as if it wasn't there
            if (ch == '\'')
                return false;

            if (this.LocalInflection.LocalInflector.IsEnglish)
            {
                if (ch == 'é')
                    return true;
                return false;
            }

            // get a list of acutes and accents characters
            if (ch == 'á' || ch == 'à' || ch == 'â' || ch == 'ä' || ch == 'å')
                return true;

            if (ch == 'é' || ch == 'è' || ch == 'ê')
                return true;

            if (ch == 'í' || ch == 'ì' || ch == 'î' || ch == 'ï')
                return true;

            if (ch == 'ó' || ch == 'ò' || ch == 'ô' || ch == 'ö' || ch == 'ø')
                return true;

            if (ch == 'ú' || ch == 'ù' || ch == 'û' || ch == 'ü')
                return true;

            return false;
        }

        /// <summary>
        /// Counts vowel groups after a few spelling changes. Inserting 'x' splits pairs such as
        /// 'eo' or 'ua' so each half counts as its own group, but 'ue' is left whole when the word
        /// ends with it. The count starts at 1 for the first group, and each later run of vowels
        /// after a consonant adds one. 'y' counts as a vowel when it ends the word after a
        /// non-vowel or sits between non-vowels. A final 'e' after a non-vowel is silent unless it
        /// closes a consonant+'l'+'e' ending past index 2, so 'table' gives 2 while 'cake' gives 1.
        /// </summary>
        public int GetSyllableCount(string entry)
        {
            bool isVowel;
            int syllCount = 1;

            string workString = entry.ToLower();

            if (workString.Contains("ue") && !workString.EndsWith("ue"))
                workString = workString.Replace("ue", "uxe");

            if (workString.Contains("eo"))
                workString = workString.Replace("eo", "exo");

            if (workString.Contains("ua"))
                workString = workString.Replace("ua", "uxa");

            if (workString.Contains("uous"))
                workString = workString.Replace("uous", "uxous");

            if (workString.Contains("ious"))
                workString = workString.Replace("ious", "ixous");

            bool prevIsVowel = (this.IsVowel(workString[0]));
            // True until the first vowel is met, so that first group is covered by the starting
            // count of 1 instead of being added.
            bool isConsonant = !prevIsVowel;

            for (int i = 1; i < workString.Length; i++)
            {
                if (workString[i] == 'y')
                {
                    if (i == (workString.Length - 1) && !this.IsVowel(workString[i - 1]))
                        isVowel = true;
                    else if (!this.IsVowel(workString[i - 1]) && !this.IsVowel(workString[i + 1]))
                        isVowel = true;
                    else
                        isVowel = false;
                }
                else if (workString[i] == 'e' && !prevIsVowel)
                {
                    if (i == (workString.Length - 1) && !this.IsVowel(workString[i - 1]))
                    {
                        if (i > 2 && workString[i - 1] == 'l' && !this.IsVowel(workString[i - 2]))
                            isVowel = true;
                        else
                            isVowel = false;
                    }
                    else
                        isVowel = true;
                }
                else
                    isVowel = this.IsVowel(workString[i]);

                if (isConsonant)
                {
                    if (isVowel)
                    {
                        isConsonant = false;
                        prevIsVowel = true;
                    }
                }
                else if (prevIsVowel)
                {
                    if (!isVowel) // Ending the vowel sequence
                    {
                        prevIsVowel = false;
                    }
                }
                else if (isVowel)
                {
                    prevIsVowel = true;
                    syllCount++;
                }
            }

            return syllCount;
        }
        /// <summary>
        /// Matches the pattern (SourceString, or TargetString when reversing) against the start or
        /// end of the word. It then builds the result from the rest of the word and the other
        /// string, copying the word's own letters into the marker positions. Returns null on any
        /// mismatch or when the result has no vowel. Example: suffix 'Cy' to 'Cies' on 'city' gives
        /// loc 2, 't' fits 'C' and 'y' matches, sb becomes 'ciCies', and the marker pass writes 't'
        /// over 'C', giving 'cities'.
        /// </summary>
        public string GenerateSpecifiedForm(string wordString, bool bReverseTransform, bool bIsInflection)
        {
            char ch, chNext;
            bool bContainsMarker = false;
            bool bContainsExtendedVowel = false;
            string preface = null;
            StringBuilder sb = new StringBuilder(25);

            // if there is a specified syllable count, return a null if the word doesn't match the syllable requirements. 
            if (!bReverseTransform && (this.TargetSyllableCount > 0) && (this.GetSyllableCount(wordString) != this.TargetSyllableCount))
                return null;

            int wordLen = wordString.Length;

            string srcProcString;
            string destProcString;

            if (bReverseTransform)
            {
                srcProcString = this.TargetString;
                destProcString = this.SourceString;
            }
            else
            {
                srcProcString = this.SourceString;
                destProcString = this.TargetString;
            }

            // Text up to and including the last space of the output string is split off as a
            // preface and put back in front of the finished result, so only the last word takes
            // part in marker copying.
            if( destProcString.Contains( " " ) )
            {
                int spaceIndex = destProcString.LastIndexOf( ' ' );
                preface = destProcString.Substring( 0, spaceIndex+1 );
                destProcString = destProcString.Substring(spaceIndex+1);
            }

            // A null pattern has length 0: nothing is checked and the other string is simply
            // attached to the word.
            int procLen = (srcProcString == null) ? 0 : srcProcString.Length;

            if (procLen > wordLen)
                return null;

            // when the pattern covers the whole word, only some leading markers are allowed
            if (!bIsInflection && procLen > 0 && procLen == wordLen)
            {
                ch = srcProcString[0];
                if ( ch == 'C' || ch == 'V' || ch == '^' )
                {
                    if (procLen < 5)
                        return null;
                }
                else if( ch != '0' )
                    return null;
            }

            int loc = 0;

            // For a suffix the pattern is aligned to the word's end: a 2-character pattern on
            // 'city' starts at index 2.
            if (!this.IsPrefix)
                loc = wordLen - procLen;

            char lastDblConUsed;

            lastDblConUsed = '\0';

            if (loc > 0)
            {
                chNext = wordString[loc - 1];
                if (chNext == '\'' || chNext == '-') // Precludes the inflection moving to the second word of a compound word
                    return null;
            }

            // Walks the pattern against the word from loc. Literal characters must match exactly,
            // so case matters, while markers test the word's letter by class.
            for (int i = 0; i < procLen; i++)
            {
                ch = srcProcString[i];
                chNext = wordString[loc + i];

                if (!this.IsMarker(ch))
                {
                    if (ch != chNext)
                        return null;
                }
                else
                {
                    bContainsMarker = true;

                    switch (ch)
                    {
                        case 'A':
                            if (!char.IsLetter(chNext))
                                return null;
                            break;

                        case 'V':
                        case 'W':
                            if (!this.IsVowel(chNext))
                                return null;
                            break;

                        case '^':
                            if (!this.IsVowel(chNext))
                                return null;
                            if (!Affix.HasTerminalAccent)
                                return null;
                            break;

                        case 'C':
                        case 'S':
                            if (!char.IsLetter(chNext) || this.IsVowel(chNext))
                                return null;
                            break;

                        // 'D' and 'R' come in pairs: the first records the letter and the second
                        // must repeat it, clearing the record. So 'DD' matches a doubled consonant
                        // like 'tt', 'RR' matches a doubled vowel like 'ee', and 'tn' fails.
                        case 'D':
                            if (!char.IsLetter(chNext) || this.IsVowel(chNext))
                                return null;

                            if (lastDblConUsed == 0)
                                lastDblConUsed = chNext;
                            else if (chNext != lastDblConUsed)
                                return null;
                            else
                                lastDblConUsed = '\0';
                            break;

                        case 'R':
                            if (!char.IsLetter(chNext) || !this.IsVowel(chNext))
                                return null;

                            if (lastDblConUsed == 0)
                                lastDblConUsed = chNext;
                            else if (chNext != lastDblConUsed)
                                return null;
                            else
                                lastDblConUsed = '\0';
                            break;

                        // '0' only matches at index 0 of the word, and only a non-vowel.
                        case '0':
                            if ((loc + i) != 0)
                                return null;

                            if (this.IsVowel(chNext))
                                return null;

                            break;
                    }
                }
            }

            // A record still set means a 'D' or 'R' had no partner, so the match fails.
            if (lastDblConUsed != 0)
                return null;

            // Prefix: the output string plus the word after the pattern. Suffix: the word before
            // loc plus the output string.
            if (this.IsPrefix)
            {
                sb.Append(destProcString);
                sb.Append(wordString.Substring(loc + procLen));
            }
            else
            {
                if (loc < wordLen)
                    sb.Append(wordString.Substring(0, loc));
                else
                    sb.Append(wordString);

                sb.Append(destProcString);
            }

            // Replaces each marker in the output with the word letter under the matching pattern
            // marker. j walks the pattern and advances with each output character, skipping
            // pattern positions until it finds a marker of the same class ('D' pairs with 'C' or
            // 'S', 'R' with 'V', 'W' or '^'). A 'D' or 'R' does not advance j, so two of them copy
            // the same letter: 'VC' to 'VDDing' on 'run' writes 'u', then 'n' twice, giving
            // 'running'.
            if (bContainsMarker)
            {
                int j = 0;

                for (int i = 0; i < destProcString.Length; i++)
                {
                    ch = destProcString[i];

                    if (IsMarker(ch))
                    {
                        while (true)
                        {
                            chNext = srcProcString[j];
                            if (ch == chNext)
                                break;

                            if (ch == 'D' && (chNext == 'C' || chNext == 'S'))
                                break;

                            if (ch == 'R' && (chNext == 'V' || chNext == 'W' || chNext == '^'))
                                break;

                            if ((ch == 'C' || ch == 'S') && chNext == 'D')
                                break;

                            if ((ch == 'V' || ch == 'W' || ch == '^') && chNext == 'R')
                                break;

                            j++;
                        }

                        sb[loc + i] = wordString[loc + j];

                        if (ch != 'D' && ch != 'R')
                            j++;
                    }
                    else
                        j++;
                }
            }

            // A result without any vowel (or 'y' for English) is rejected.
            for (int j = 0; j < sb.Length; j++)
            {
                if (this.IsExtendedVowel(sb[j]))
                {
                    bContainsExtendedVowel = true;
                    break;
                }
            }

            if (!bContainsExtendedVowel)
                return null;

            if (preface == null)
                return sb.ToString();
            else
                return (preface + sb.ToString());
        }

        /// <summary>
        /// Inflections go through GenerateInflectedForm, which picks the direction and, for a
        /// phrase, the word to change. Other transforms run forward with the whole-word rule in
        /// force.
        /// </summary>
        public string ApplyTransform(string wordString, bool isInflection)
        {
            if (isInflection)
                return GenerateInflectedForm(wordString);
            else
                return GenerateSpecifiedForm(wordString, false, isInflection);
        }

        /// <summary>
        /// Always matches TargetString and writes SourceString; the isInflection flag only switches
        /// off the whole-word rule.
        /// </summary>
        public string ApplyReverseTransform(string wordString, bool isInflection)
        {
            return GenerateSpecifiedForm(wordString, true, isInflection);
        }

        /// <summary>
        /// Runs in reverse when LocalInflection is not an inflection but is reversible. A phrase
        /// with a space changes one word only. A known noun phrase changes its last word and a
        /// known verb phrase its first word, while other known parts of speech fall through to
        /// treating the whole phrase as one word. For an unknown phrase, the first word is used if
        /// it is a known verb, else the last word if it is a known noun, else the first word. The
        /// unchanged words are joined back on, and a null from the changed word is returned as
        /// null.
        /// </summary>
        public string GenerateInflectedForm(string wordString)
        {
            bool reverseTransform = false;

            if (!this.LocalInflection.IsInflection && this.LocalInflection.IsReversible)
                reverseTransform = true;

            int spaceIndex = wordString.IndexOf(' ');
            // For multi-word phrases, the inflection definition must make the distinction about whether they are applying it to the first word or the second word. 
            // The inflection should not apply to both words in the phrase. 
            if (spaceIndex > 0)
            {
                string finalString = null;
                PelteMex.LWData.PartOfSpeech partOfSpeech;

                int spaceLastIndex = wordString.LastIndexOf(' ');

                string[] wordStrings = wordString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                Parteme parteme = CultureBoss.CurrentLanguage.LemmaBoss.GetExactParteme(wordString); ;

                if (parteme != null)
                {
                    partOfSpeech = parteme.POS;
                    if (partOfSpeech == PartOfSpeech.Noun || partOfSpeech == PartOfSpeech.ProperNoun)
                    {
                        finalString = GenerateSpecifiedForm(wordStrings[wordStrings.Length - 1], reverseTransform, true);

                        if (finalString != null)
                            return wordString.Substring(0, spaceLastIndex + 1) + finalString;
                        else
                            return finalString;
                    }
                    else if (partOfSpeech == PartOfSpeech.Verb)
                    {
                        finalString = GenerateSpecifiedForm(wordStrings[0], reverseTransform, true);
                        if (finalString != null)
                            return finalString + wordString.Substring(spaceIndex);
                        else
                            return finalString;
                    }
                }
                else // If definition not found, this is some weird multi-word app-generated multi (probably autocomplete)
                {
                    if (wordStrings.Length >= 2)
                    {
                        parteme = CultureBoss.CurrentLanguage.LemmaBoss.GetExactParteme(wordStrings[0]);

                        if (parteme != null && parteme.POS == PartOfSpeech.Verb)
                        {
                            finalString = GenerateSpecifiedForm(wordStrings[0], reverseTransform, true);
                            if (finalString != null)
                                return finalString + wordString.Substring(spaceIndex);
                            else
                                return finalString;
                        }

                        parteme = CultureBoss.CurrentLanguage.LemmaBoss.GetExactParteme(wordStrings[wordStrings.Length - 1]);

                        if (parteme != null)
                        {
                            partOfSpeech = parteme.POS;
                            if (partOfSpeech == PartOfSpeech.Noun || partOfSpeech == PartOfSpeech.ProperNoun)
                            {
                                finalString = GenerateSpecifiedForm(wordStrings[wordStrings.Length - 1], reverseTransform, true);

                                if (finalString != null)
                                    return wordString.Substring(0, spaceLastIndex + 1) + finalString;
                                else
                                    return finalString;
                            }
                        }

                        finalString = GenerateSpecifiedForm(wordStrings[0], reverseTransform, true);
                        if (finalString != null)
                            return finalString + wordString.Substring(spaceIndex);
                        else
                            return finalString;
                    }
                }
            }

            return GenerateSpecifiedForm(wordString, reverseTransform, true);
        }

        /// <summary>
        /// Reverses when LocalInflection is a reversible inflection and otherwise runs forward.
        /// Both paths pass bIsInflection false, so the whole-word rule applies.
        /// </summary>
        public string GenerateRootForm(string wordString)
        {
            if (this.LocalInflection.IsInflection && this.LocalInflection.IsReversible)
                return GenerateSpecifiedForm(wordString, true, false);

            return GenerateSpecifiedForm(wordString, false, false);
        }

    }
}
