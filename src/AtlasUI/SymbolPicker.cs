/*
 * Picks symbols through the shared atom browser: initialization fixes the search to symbols,
 * results show as large icons, and the current selection is read on demand and wrapped as a symbol
 * reference.
 */
using System.Windows.Forms;

using Charity;
using PelteMex.LWData;
using SearchResult = PelteMex.LWData.SearchResult;
using PelteMex.Interfaces;
using PelteMex.Atom;
using PelteMex.WinControls;

using ProjectSys;

namespace PelteMex.AtlasUI {
	/// <summary>
	///  Represents a symbol picker
	/// </summary>
    public class SymbolPicker : AtomBrowserBase, ISymbolPickerDialog
    {
		#region Data Members

		#endregion

		#region Constructor
		/// <summary>
		/// Atom constructor
		/// </summary>
		public SymbolPicker( MainWindow mainWindow, bool display ) : base( mainWindow, display )
		{
		}
		#endregion

		#region AtomBrowser Methods

        public void InitializeDialog(MpsMediaCacheManager cacheMngr, string title, string initialSearch, 
            bool touchToOpen, bool multiSelect, bool showNoneItem)
        {
            // The search type is always Symbol here, whatever the caller wants; the other options
            // pass through unchanged.
            base.InitializeDialog(title, initialSearch, SearchType.Symbol, touchToOpen, multiSelect, showNoneItem);
        }

        protected override void CustomizeForSearchType()
        {
            // Shows results as large icons rather than the list view's other layouts.
            _itemList.ListView.View = System.Windows.Forms.View.LargeIcon;
        }

        public SymbolReference CurrentSymbolRef
        {
            get { 
                SearchResult curItem = GetCurSearchItem();
                if(curItem != null) {
                    // Nothing selected, or a result that isn't a Symbol, falls through to null.
                    Symbol curSymbol = curItem.ResultObject as Symbol;
                    if(curSymbol != null) {
                        // Keeps the result's sense together with the symbol.
                        return new SymbolReference(curSymbol, curItem.ResultSense, true);
                    }
                }
                return null;
            }
        }
		#endregion

	}
}
