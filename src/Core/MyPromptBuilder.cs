/*
 * Keeps an ordered list of speech prompt items (text, bookmarks, phonemes, sound files, silence,
 * speech styles, effects and context), each Append method adding exactly one item at the end. Only
 * silence and speech-style values are range-checked before being stored. Callers read the sequence
 * back through the indexer and Length, and can search it by item type with FindItemOfType.
 */
using System;
using System.Collections.Generic;

namespace PelteMex.Core
{
    /// <summary>
    /// In-memory version of the MyPromptBuilder
    /// </summary>
    public class MyPromptBuilder
    {
        List<MyPromptItem> items;

        /// <summary>
        /// Out-of-range indices return null instead of throwing, so callers must check the result.
        /// </summary>
        public MyPromptItem this[int index]
        {
            get 
            {
                if ( items == null || index < 0 || index >= items.Count )
                    return null;
                return items[index];
            }
        }

        public int Length
        {
            get
            {
                if (items != null)
                    return items.Count;
                return 0;
            }
        }
        /// <summary>
        /// Creates an initially empty PromptBuilder instance.
        /// </summary>
        public MyPromptBuilder() 
        {
            items = new List<MyPromptItem>();
        }

        /// <summary>
        /// The range is inclusive at both ends, so startIdx 2 and endIdx 4 copies three items. It
        /// reads through the indexer, so an index outside the source adds a null entry. The same
        /// item objects are shared with the source list.
        /// </summary>
        public MyPromptBuilder(MyPromptBuilder toCopy, int startIdx, int endIdx)
            : this()
        {
            for (int i = startIdx; i <= endIdx; i++)
            {
                items.Add(toCopy[i]);
            }
        }

        public void AppendText(string text)
        {
            items.Add(new MyPromptItem(MyPromptItemType.Text, text));
        }

        public void AppendBookmark(string mark)
        {
            items.Add(new MyPromptItem(MyPromptItemType.Bookmark, mark));
        }

        public void AppendPhonemes(string phonemes)
        {
            items.Add(new MyPromptItem(MyPromptItemType.Phonemes, phonemes));
        }

        public void AppendSound(string filename)
        {
            items.Add(new MyPromptItem(MyPromptItemType.SoundFile, filename));
        }

        /// <summary>
        /// Zero milliseconds is accepted; only negative values throw.
        /// </summary>
        public void AppendSilence(int msecs)
        {
            if (msecs < 0)
                throw new ArgumentException("Bad argument to MyPromptBuilder.AppendSilence");
            items.Add(new MyPromptItem(MyPromptItemType.Silence, msecs));
        }

        /// <summary>
        /// Passes null text to the validator, so a Voice item can never be appended through this
        /// overload.
        /// </summary>
        public void AppendSpeechStyle(MyPromptItemType iType, int iVal)
        {
            if (!this.ValidateSpeechStyle(iType, iVal, null))
                throw new ArgumentException("Bad argument to MyPromptBuilder.AppendSpeechStyle(int)");
            items.Add(new MyPromptItem(iType, iVal));
        }

        /// <summary>
        /// Passes 0 as the number to the validator, so numeric types such as Volume pass validation
        /// here.
        /// </summary>
        public void AppendSpeechStyle(MyPromptItemType iType, string textVal)
        {
            if (!this.ValidateSpeechStyle(iType, 0, textVal))
                throw new ArgumentException("Bad argument to MyPromptBuilder.AppendSpeechStyle(string)");
            items.Add(new MyPromptItem(iType, textVal));
        }

        public void AppendSpeechEffect(string effect)
        {
            items.Add(new MyPromptItem(MyPromptItemType.SpeechEffect, effect));
        }

        /// <summary>
        /// Voice needs non-empty text, Volume must be 0 to 100, and Speed and Pitch must be -20 to
        /// 20. Any other item type is accepted without checks.
        /// </summary>
        private bool ValidateSpeechStyle(MyPromptItemType iType, int intVal, string textVal)
        {
            switch (iType)
            {
                case MyPromptItemType.Voice:
                    if (textVal == null || textVal.Length == 0) return false;
                    break;
                case MyPromptItemType.Volume:
                    if (intVal < 0 || intVal > 100) return false;
                    break;
                case MyPromptItemType.Speed:
                    if (intVal < -20 || intVal > 20) return false;
                    break;
                case MyPromptItemType.Pitch:
                    if (intVal < -20 || intVal > 20) return false;
                    break;
            }
            return true;
        }

        public void AppendSpeechContext(MPIContextType cType)
        {
            items.Add(new MyPromptItem(MyPromptItemType.Context, ContextTypeToString(cType)));
        }

        /// <summary>
        /// Uses the enum member name, except that E_mail_address becomes the hyphenated form and
        /// None becomes an empty string.
        /// </summary>
        private string ContextTypeToString(MPIContextType cType)
        {
            if (cType == MPIContextType.E_mail_address)
                return "E-mail_address";
            else if (cType == MPIContextType.None)
                return "";
            else
                return cType.ToString();
        }

        public void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// Returns the first index at or after startIdx whose item has the given type, or -1 if
        /// none does. A negative startIdx throws from the list indexer.
        /// </summary>
        public int FindItemOfType(int startIdx, MyPromptItemType iType)
        {
            for (int startLookup = startIdx; startLookup < items.Count; startLookup++)
            {
                if (items[startLookup].ItemType == iType)
                    return startLookup;
            }
            return -1;
        }
    }
}
