using System;
using System.Windows.Forms;
using PelteMex.Interfaces;

namespace PelteMex.Atlas
{
	/// <summary>The symbol, dictionary and page browsers.</summary>
	public partial class Atlas
	{
		/// <summary>browser names the search type of the browser: Symbol, Vocabulary (the dictionary) or Page.</summary>
		partial void ShowBrowser(string browser)
		{
			using (Dialogs.Browser dlg = new Dialogs.Browser((SearchType)Enum.Parse(typeof(SearchType), browser), _appMngr))
				dlg.ShowDialog(this);
		}
	}
}
