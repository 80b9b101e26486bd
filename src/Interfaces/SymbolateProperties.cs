/*
 * Holds the settings for drawing symbols alongside words: height, location, a same-width flag,
 * which words to symbolate and an optional word list. They come either from defaults or from an
 * IAtomSymbolatable, with helpers to join and copy word lists.
 */
using System;
using System.Collections.Generic;
using PelteMex.LWData;

namespace PelteMex.Interfaces
{
    public class SymbolateProperties
    {
        public int height;
        public SymbolateLocation location;
        public Boolean symsAllSameWidth;
        public SymbolateWordType symbolateWhat;
        public List<string>     wordList;

        public static int DefaultSymbolateHeight = 35;
        public static int MinSymbolHeight = 10;
        public static int MaxSymbolHeight = 200;

        public SymbolateProperties()
        {
            height = DefaultSymbolateHeight;
            location = SymbolateLocation.OnBottom;
            symsAllSameWidth = false;
            symbolateWhat = SymbolateWordType.All;
            wordList = null;
        }

        public SymbolateProperties(IAtomSymbolatable atom)
        {
            height = atom.SymbolateHgt;
            location = atom.SymbolateLoc;
            symsAllSameWidth = atom.SymbolateAllSameWidth;
            symbolateWhat = atom.SymbolateWhat;
            wordList = atom.SymbolateWords;
        }
        
        public static string SymbolateWordsString(List<string> words)
        {
            // Null gives an empty string; a separator is added only once str is non-empty, so
            // ["a","b"] gives "a|b" but ["","b"] gives "b".
            string str = "";
            if (words == null)
                return str;
            foreach (string word in words)
            {
                if (str.Length > 0)
                    str += "|";
                str += word;
            }
            return str;
        }

        /// <summary>
        /// Returns a new list holding the same strings in order; null stays null.
        /// </summary>
        public static List<string> CopySymbolateWords(List<string> words)
        {
            if (words == null)
                return null;
            List<string> copy = new List<string>(words.Count);
            foreach (string s in words)
                copy.Add(s);
            return copy;
        }

    }
}
