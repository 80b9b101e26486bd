/*
 * A bool editor whose value changes carry PropertyEditorChangeFlag.Invalidate instead of Normal.
 */
namespace PelteMex.WinControls
{	
    public class InvalidatingBoolPropertyEditor : BoolPropertyEditor
    {
        public InvalidatingBoolPropertyEditor()
        {
            _invalidateOnSelect = true;
        }
    }
}
