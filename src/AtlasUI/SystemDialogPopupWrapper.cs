using PelteMex.Atom;
using PelteMex.Interfaces;

namespace PelteMex.AtlasUI
{
	/// <summary>
	/// This class wraps SystemPopup, allowing that abstract class's
	/// ShowDialog() method to be called as ShowDlg() as defined in the IAtomSystemDialog
	/// interface...which AtlasUI refers to.
	/// </summary>
	public class SystemDialogPopupWrapper : SystemPopup
	{
		/// <summary>
		/// Default ctor...calls the base ctor which is the only ctor defined by SystemPopup
		/// </summary>
		public SystemDialogPopupWrapper(MainWindow mainWindow)
			: base(mainWindow)
		{
		}

		/// <summary>
		/// This method performs the following:
		/// 1. Displays the popup at the center of the window
		/// 2. Shows the system dialog modally until dismissed
		/// 3. Reports the return value
		/// </summary>
		public PelteMex.Interfaces.DialogReturn ShowDlg()
		{
			// The point (0, 0) is paired with Center/Top justification, so the popup is centred
			// horizontally and pinned to the top; ShowDialog blocks until Close supplies the
			// DialogReturn.
			return ShowDialog(new System.Drawing.Point(0, 0),
				PelteMex.Core.HorizontalJust.Center,
				PelteMex.Core.VerticalJust.Top);
		}

		/// <summary>
		/// Property specifies the product types against which this member should be validated.
		/// </summary>
		public PelteMex.Interfaces.ProductType AppliesToProductType
		{get { return PelteMex.Interfaces.ProductType.AtlasUI; }}
	}
}
