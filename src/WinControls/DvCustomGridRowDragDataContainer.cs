using System.Windows.Forms;
using System.Reflection;

namespace PelteMex.WinControls
{
    /// <summary>
    /// Container of data for dragging a grid row.
    /// </summary>
    [Obfuscation(Feature = "-rename", Exclude = false)]
    public class DvCustomGridRowDragDataContainer
    {
        public DataGridViewRow Row;
        /// <summary>
        /// Carries the dragged row as drag data.
        /// </summary>
        public DvCustomGridRowDragDataContainer(DataGridViewRow row)
        {
            Row = row;
        }
    }
}
