using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;
using System.Diagnostics;

using PelteMex.Atom;
#if !DESIGN && !ATLAS2005
#endif

namespace PelteMex.AppManager
{
	public class SavePageData
	{
		public string				PageName { get; set; }
		public bool					OverWrite { get; set; }
		public int					OverPageID { get; set; }
		public bool					IsTemplate { get; set; }
		public string[]			    TagList { get; set; }
		public int					ProjectID { get; set; }

		public SavePageData()
		{
			OverPageID = -1;
			ProjectID = -1;
		}
	}

	public class NewPageData
	{
		public string				PageName { get; set; }
		public string				LikePage { get; set; }
		public Size					Size { get; set; }

		public void Clear()
		{
			PageName = null;
			LikePage = null;
			Size = new Size();
		}
	}

	public class QuerySymbolData
	{
		public PelteMex.LWData.SymbolReference SymbolRef { get; set; }
	}

	public class ToolItem
	{
		public Atom.Atom		TargetAtom { get; set; }
		public Point			AtomOffset { get; set; }
		public bool				Replace { get; set; }
	}
}
