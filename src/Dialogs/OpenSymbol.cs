using Charity;
using PelteMex.Atom;
using PelteMex.CoreDialogs;
using PelteMex.LWData;
using PelteMex.WinControls;
using ProjectSys;
using Symbol = Charity.Symbol;

namespace PelteMex.Dialogs
{
    /// <summary>
    /// Each constructor that passes a browser to the base creates a new SymbolBrowser.
    /// </summary>
    public class OpenSymbol : OpenSymbolBrowser
    {
        public OpenSymbol()
        {
        }
        /// <summary>
        /// Constructs the instance of OpenSymbol from the original SymbolReference.
        /// If the original symbolRef was null (for example, it didn't ever represent anything),
        /// this constructor will return an empty OpenSymbol.
        /// </summary>
        public OpenSymbol(MpsMediaCacheManager cacheMngr, SymbolReference symbolRef)
            : base(symbolRef == null ? null : symbolRef.GetSymbol(), symbolRef == null ? null : symbolRef.GetSense(),
                   cacheMngr, symbolRef, new SymbolBrowser())
        {
        }

        /// <summary>
        /// Starts from a symbol and sense, with no cache manager or reference.
        /// </summary>
        public OpenSymbol(Symbol seedSymbol, Sense seedSense)
            : base(seedSymbol, seedSense, null, null, new SymbolBrowser())
        {
        }

        /// <summary>
        /// Opens on a search term. The base decides the browser.
        /// </summary>
        public OpenSymbol(MpsMediaCacheManager cacheMngr, string searchTerm)
            : base(cacheMngr, searchTerm)
        {
        }
    }
}
