namespace PelteMex.WinControls
{
	/// <summary>
	/// A combo box entry that shows Text and carries Value.
	/// </summary>
	public class DvComboBoxItem
	{
		public string Text;
		public object Value;

		public DvComboBoxItem(string text, object value)
		{
			Text = text;
			Value = value;
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
