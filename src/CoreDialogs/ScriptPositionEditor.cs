using PelteMex.AseCore.Engine;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// Edits a copy of a position value; a null value starts at 0,0.
	/// </summary>
	public class ScriptPositionEditor : ScriptSizePosEditor
	{
		public AsePosition Value
		{
			get { return (AsePosition)_value; }
		}

		public ScriptPositionEditor(AsePosition value)
			: base("Edit Position Value", value == null ? new AsePosition() : (AsePosition)value.Clone(), "X", "Y")
		{
		}

		protected override double[] GetNumbers()
		{
			return new double[] { _value.Xpos, _value.Ypos };
		}

		protected override void SetNumbers(double[] numbers)
		{
			_value.Xpos = numbers[0];
			_value.Ypos = numbers[1];
		}
	}
}
