/*
 * Form that returns its modal result as a DialogReturn by casting DialogResult, and reports the
 * Atlas product type.
 */
using System.Windows.Forms;

using PelteMex.Interfaces;

namespace PelteMex.CoreDialogs
{
	public class WindowsDialogFormWrapper : Form
	{
		#region Public methods
		public DialogReturn ShowDlg()
		{
			return (DialogReturn)this.ShowDialog();
		}

		public ProductType AppliesToProductType
		{
			get { return ProductType.Atlas;}
		}
		#endregion Public methods
	}
}
