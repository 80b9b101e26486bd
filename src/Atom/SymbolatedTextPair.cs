/*
 * Pairs a word with an optional symbol reference and exposes that reference's identifier.
 */
using PelteMex.LWData;

namespace PelteMex.Atom
{
    public class SymbolatedTextPair
    {
        public string Word { get; set; }
        public SymbolReference SymbolRef { get; set; }
        /// <summary>
        /// Computed on each read, so it follows later SymbolRef changes; a null SymbolRef gives an
        /// empty string instead of throwing.
        /// </summary>
        public string SymbolID
        {
            get
            {
                if (SymbolRef != null)
                {
                    return SymbolRef.Identifier;
                }
                else
                    return "";
            }
        }

        public SymbolatedTextPair(string word, SymbolReference symbolRef)
        {
            Word = word;
            SymbolRef = symbolRef;
        }
    }
}
