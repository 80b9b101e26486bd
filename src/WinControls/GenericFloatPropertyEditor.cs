/*
 * Parses typed text as a float; text that float.TryParse rejects, such as "abc", becomes 0.
 */
namespace PelteMex.WinControls
{
    public class GenericFloatPropertyEditor : GenericValuePropertyEditor
    {
        #region Overridables

        protected override object GetValue(string text)
        {
            float val;
            if (!float.TryParse(text, out val))
            {
                val = 0;
            }
            return val;
        }		

		#endregion
	}
}
