/*
 * Search browser limited to symbols, with no folder manager and no task panel. Each result row is
 * tagged with a SearchResult. Its helpers find the first real symbol, tell whether any symbol was
 * found, or take the sole match. A context menu can cycle a symbol's labels in the Line1 language.
 */
using System;
using System.Windows.Forms;

using Charity;

using PelteMex.Interfaces;
using PelteMex.AppManager;
using PelteMex.LWData;
using SearchResult = PelteMex.LWData.SearchResult;
using SearchResultType = PelteMex.LWData.SearchResultType;
using PelteMex.WinControls;

namespace PelteMex.CoreDialogs
{
	public class SelectSymbolBrowser : BrowserCtrlBase
	{
		#region Constructor
		public SelectSymbolBrowser()
			: this(null)
		{
		}

		public SelectSymbolBrowser(AppMngr appMngr)
			: base(appMngr)
		{
			SetSearchType(SearchType.Symbol);
		}
		#endregion Constructor
		
		#region Properties
		public override TagManager FolderManager
		{
			get { return null; }
		}
		#endregion Properties

		#region Methods
		public void SelectFirstNonBlank()
		{
			// Rows whose result is a NoneItem are skipped; if no other rows exist, nothing is
			// selected.
			for (int i = 0; i < _searchResultList.ListView.Items.Count; ++i)
			{
				if (!SelectSymbolBrowser.ItemIsBlankSymbol(_searchResultList.ListView.Items[i]))
				{
					_searchResultList.ListView.Items[i].Focused = true;
					_searchResultList.ListView.Items[i].Selected = true;
					_searchResultList.Focus();
					break;
				}
			}
		}

		public static bool ItemIsBlankSymbol(DvListViewItem item)
		{
			SearchResult result = item.Tag as SearchResult;
			return (result != null && result.ResultType == SearchResultType.NoneItem);
		}

		/// <summary>
		/// An empty list has no symbols, and two or more rows count as having some. A single row
		/// counts only if it is a Symbol result.
		/// </summary>
		public bool HasNoSymbols()
		{
			if (_searchResultList.ListView.Items.Count == 0)
			{
				return true;
			}
			if (_searchResultList.ListView.Items.Count > 1)
			{
				return false;
			}
			SearchResult result = _searchResultList.ListView.Items[0].Tag as SearchResult;
			return result == null || result.ResultType != SearchResultType.Symbol;
		}

		public SymbolReference GetUniqueSymbolRef()
		{
			// Only one or two rows are accepted, and only the last row is examined. It must be a
			// Symbol result to yield a reference.
			if (_searchResultList.ListView.Items.Count > 2 ||
				_searchResultList.ListView.Items.Count < 1)
			{
				return null;
			}
			SearchResult result = _searchResultList.ListView.Items[_searchResultList.ListView.Items.Count - 1].Tag as SearchResult;
			if (result == null || result.ResultType != SearchResultType.Symbol)
			{
				return null;
			}
			return new SymbolReference((Symbol)result.ResultObject, result.ResultSense, true);
		}

		private bool HasMultipleLabels(SearchResult result)
		{
			// With no Line1 language there is nothing to check labels against, so this returns
			// false.
			if (CultureBoss.Line1Language == null)
			{
				return false;
			}
			Symbol sym = result.ResultSymbol;
			return sym != null && sym.HasMultipleLabels(result.ResultSense, CultureBoss.Line1Language.ISOName, true);
		}

		public void NextLabel(object sender, EventArgs e)
		{
			// Acts only when exactly one item is current and a Line1 language and symbol exist.
			// The row's text becomes the label that follows the one shown.
			if (this.CurrentItems == null || this.CurrentItems.Length == 0 || this.CurrentItems.Length > 1)
			{
				return;
			}
			if (CultureBoss.Line1Language == null)
			{
				return;
			}
			Symbol sym = this.CurrentItems[0].ResultSymbol;
			if (sym == null)
			{
				return;
			}
			string newLabel = sym.GetNextLabel(this.LvCurrentItem.Text, this.CurrentItems[0].ResultSense, CultureBoss.Line1Language.ISOName, true);
			if (!string.IsNullOrEmpty(newLabel))
			{
				this.LvCurrentItem.Text = newLabel;
				// The row is held in a local before deselecting, so the reselect targets the same
				// row even if LvCurrentItem follows the selection.
				DvListViewItem item = this.LvCurrentItem;
				this.LvCurrentItem.Selected = false;
				item.Selected = true;
			}
		}
		#endregion Methods

		#region Implementation helpers
		protected override Control CreateTaskPanel()
		{
			return null;
		}

		protected override void AddSingleFolderTasks(ContextMenuStrip menu)
		{
			menu.Items.Add("Open", Resources.openHS, new EventHandler(this.OpenFolder));
		}

		protected override void AddSingleObjectTasks(ContextMenuStrip menu)
		{
			// Next Label appears only when the symbol has more than one label for its sense in the
			// Line1 language.
			if (this.HasMultipleLabels(CurrentItems[0]))
			{
				menu.Items.Add("Next Label", Resources.RightArrow2HS, new EventHandler(this.NextLabel));
			}
		}

		protected override void AddNavigationTasks(ContextMenuStrip menu)
		{
			AddFoldersToMenu(CurrentItems[0]);
		}
		#endregion Implementation helpers
	}
}
