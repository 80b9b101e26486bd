using PelteMex.AseCore.Engine;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// Edits a copy of a rectangle value; a null value starts empty at 0,0.
	/// </summary>
	public class ScriptRectangleEditor : ScriptSizePosEditor
	{
		public AseRectangle Value
		{
			get { return (AseRectangle)_value; }
		}

		public ScriptRectangleEditor(AseRectangle value)
			: base("Edit Rectangle Value", value == null ? new AseRectangle() : (AseRectangle)value.Clone(), "X", "Y", "Width", "Height")
		{
		}

		protected override double[] GetNumbers()
		{
			return new double[] { _value.Xpos, _value.Ypos, _value.Width, _value.Height };
		}

		protected override void SetNumbers(double[] numbers)
		{
			_value.Xpos = numbers[0];
			_value.Ypos = numbers[1];
			_value.Width = numbers[2];
			_value.Height = numbers[3];
		}
	}
}
