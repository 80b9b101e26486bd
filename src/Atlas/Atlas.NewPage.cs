using System.Windows.Forms;
using PelteMex.AppManager;

namespace PelteMex.Atlas
{
	/// <summary>The new page dialog: a blank page of a size, or one like a template or another page.</summary>
	public partial class Atlas
	{
		partial void ShowNewPage(NewPageData data, NewPageQueryType type, ref QueryResult result)
		{
			// the page templates on disk, those saved in this session too
			_templateCache.Rebuild(false);
			using (Dialogs.NewPage dlg = new Dialogs.NewPage(this, data.PageName, type == NewPageQueryType.TemplatePageSelect))
			{
				if (dlg.ShowDialog(this) != DialogResult.OK || dlg.Result == null)
					return;
				data.PageName = dlg.Result.PageName;
				data.LikePage = dlg.Result.LikePage;
				data.Size = dlg.Result.Size;
				result = QueryResult.Yes;
			}
		}
	}
}
