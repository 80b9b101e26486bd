namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents a block in a Titan Datafile.
	/// </summary>
	class TitanBlock
	{
		/// <summary>
		/// Has no fields or behavior.
		/// </summary>
		public TitanBlock()
		{
		}
	}
}
