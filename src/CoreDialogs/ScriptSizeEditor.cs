using PelteMex.AseCore.Engine;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// Edits a copy of a size value; a null value starts at 0,0.
	/// </summary>
	public class ScriptSizeEditor : ScriptSizePosEditor
	{
		public AseSize Value
		{
			get { return (AseSize)_value; }
		}

		public ScriptSizeEditor(AseSize value)
			: base("Edit Size Value", value == null ? new AseSize() : (AseSize)value.Clone(), "Width", "Height")
		{
		}

		protected override double[] GetNumbers()
		{
			return new double[] { _value.Width, _value.Height };
		}

		protected override void SetNumbers(double[] numbers)
		{
			_value.Width = numbers[0];
			_value.Height = numbers[1];
		}
	}
}
