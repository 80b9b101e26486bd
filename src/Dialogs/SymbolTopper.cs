/*
 * Declares SymbolTopper, which has only an empty constructor.
 */
using System.Windows.Forms;
using PelteMex.LWData;
using PelteMex.AppManager;

namespace PelteMex.Dialogs
{
	public class SymbolTopper
	{
		public SymbolTopper()
		{
		}
	}
}
