/*
 * An enum editor whose selection changes report PropertyEditorChangeFlag.Invalidate instead of
 * Normal.
 */
namespace PelteMex.WinControls
{
    public class InvalidatingEnumPropertyEditor : GenericEnumPropertyEditor
    {
        public InvalidatingEnumPropertyEditor()
        {
            _invalidateOnSelect = true;
        }
    }
}
