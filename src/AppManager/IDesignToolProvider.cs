/*
 * Supplies the tool items and cursor for designing, and is told when a tool operation completes.
 */
using System.Windows.Forms;

namespace PelteMex.AppManager
{
	public interface IDesignToolProvider
	{
		ToolItem[] GetToolAtoms();
		Cursor Cursor { get; }
		void ToolOpCompleted();
	}
}
