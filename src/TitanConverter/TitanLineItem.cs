using System.IO;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents a line item.
	/// </summary>
	public class TitanLineItem : TitanItem
	{
		private int lineThickness;

		/// <summary>
		/// The thickness of the line.
		/// </summary>
		public int Thickness
		{
			get
			{
				return lineThickness;
			}
			set
			{
				lineThickness = value;
			}
		}
		public TitanLineItem()
		{
			// An odd thickness marks a dashed line, so this default is an even, solid line.
			this.Thickness = 1100;
		}
		/// <summary>
		/// Reads in the line from a datafile.
		/// </summary>
		/// <param name="br">A Binary Reader that wraps the datafile</param>
		/// <param name="version">The version of the datafile</param>
		public override void Read(BinaryReader br, short version)
		{
			this.Read(br, version, true);
			this.Thickness = br.ReadInt32();
		}
		/// <summary>
		/// Writes this line into a datafile.
		/// </summary>
		/// <param name="bw">A Binary Writer that wraps the data file</param>
		/// <param name="version">The version of the datafile</param>
		public override void Write(BinaryWriter bw, short version)
		{
			bw.Write(2);
			base.Write(bw, version, true);
			bw.Write(this.Thickness);
		}

		/// <summary>
		/// Checks to see if this line is valid.
		/// </summary>
		/// <param name="version">The version of the datafile</param>
		/// <param name="skipWarnings">Whether or not to suppress the warning messages</param>
		/// <returns>False if the conversion has to stop immediately</returns>
		public override bool Validate(short version, bool skipWarnings)
		{
			bool valid = true;
			valid &= base.Validate(version, skipWarnings);

			// Odd thickness values denote dashed lines or borders, which files before version 106
			// cannot hold.
			if ((this.Thickness % 2 == 1) &&
				(version < 106))
            {
				valid = false;
				TitanBoard.AddWarning("No support for dashed lines or borders");
            }
			return valid;
		}
	}
}
