using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.AseCore.Ast;
using PelteMex.CoreDialogs;
using PelteMex.LWData;
using ProjectSys;

namespace PelteMex.Atlas
{
	public partial class Atlas
	{
		/// <summary>The editors that the data editors open for a symbol value and for an advanced variable.</summary>
		public class AtlasEditorSupplier : IDataEditorSupplier
		{
			public OpenSymbolBrowser GetSymbolEditor(MpsMediaCacheManager cacheMngr, SymbolReference symbolRef)
			{
				return new Dialogs.OpenSymbol(cacheMngr, symbolRef);
			}

			public Form GetAdvVariableEditor(MpsProject enumProject, AseValueType type, ScriptVarData data)
			{
				return new Dialogs.ScriptVariableEditorAdv(enumProject, type, data);
			}
		}

		/// <summary>Picks a symbol from the symbol browser.</summary>
		partial void ShowOpenSymbol(string symbolText, QuerySymbolData data, ref QueryResult result)
		{
			using (Dialogs.OpenSymbol dlg = new Dialogs.OpenSymbol(CurrentWindow.ProjectManager.MediaManager, symbolText))
			{
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				data.SymbolRef = dlg.CurrentSymbolRef;
				result = QueryResult.Yes;
			}
		}
	}
}
