/*
 * A HistoryStack whose base constructor always receives 20.
 */
using PelteMex.Core;

namespace PelteMex.AppManager
{
    public class UndoRedoStack : HistoryStack
    {
        public UndoRedoStack()
            : base(20)
        {
        }
    }
}
