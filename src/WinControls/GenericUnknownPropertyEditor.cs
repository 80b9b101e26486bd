/*
 * A read-only generic text editor: values are shown but cannot be typed.
 */
namespace PelteMex.WinControls
{
    public class GenericUnknownPropertyEditor : GenericTextPropertyEditor
    {
        public GenericUnknownPropertyEditor()
        {
            ReadOnly = true;
        }
    }
}
