using System.IO;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents a message, which contains the message
	/// display options.
	/// </summary>
	public class TitanMessage
	{
		private bool selectable;
		private bool selectAll;
		private bool sayAgain;
		private int highlightTime;
		private bool sayFirst;
		private bool sayWords;
		private bool sayLetters;
		private bool useUniformLines;
		private int pictHeight;

		#region Properties
		/// <summary>
		/// Checks whether the message display is selectable.
		/// </summary>
		public bool IsSelectable
		{
			get
			{
				return selectable;
			}
			set
			{
				selectable = value;
			}
		}

		/// <summary>
		/// Checks whether the select all button is used on the message display.
		/// </summary>
		public bool UseSelectAll
		{
			get
			{
				return selectAll;
			}
			set
			{
				selectAll = value;
			}
		}

		/// <summary>
		/// Checks whether the say again button is used on the message display.
		/// </summary>
		public bool UseSayAgain
		{
			get
			{
				return sayAgain;
			}
			set
			{
				sayAgain = value;
			}
		}
		/// <summary>
		/// The time to highlight the text on the message display.
		/// </summary>
		public int HighlightTime
		{
			get
			{
				return highlightTime;
			}
			set
			{
				highlightTime = value;
			}
		}
		/// <summary>
		/// Checks whether the say first button is used on the message display.
		/// </summary>
		public bool UseSayFirst
		{
			get
			{
				return sayFirst;
			}
			set
			{
				sayFirst = value;
			}
		}
		/// <summary>
		/// Checks whether the say words button is used on the message display.
		/// </summary>
		public bool UseSayWords
		{
			get
			{
				return sayWords;
			}
			set
			{
				sayWords = value;
			}
		}
		/// <summary>
		/// Checks whether the say letters button is used on the message display.
		/// </summary>
		public bool UseSayLetters
		{
			get
			{
				return sayLetters;
			}
			set
			{
				sayLetters = value;
			}
		}
		/// <summary>
		/// Checks whether the uniform lines option is checked on the message display.
		/// </summary>
		public bool UseUniformLines
		{
			get
			{
				return this.useUniformLines;
			}
			set
			{
				this.useUniformLines = value;
			}
		}
		/// <summary>
		/// The height of the small pictures in the message display.
		/// </summary>
		public int PictureHeight
		{
			get
			{
				return this.pictHeight;
			}
			set
			{
				this.pictHeight = value;
			}
		}
		#endregion
		/// <summary>
		/// Reads the object in from a datafile.
		/// </summary>
		/// <param name="br">A BinaryReader wrapping a datafile</param>
		/// <param name="version">The version of the datafile</param>
		public virtual void Read(BinaryReader br, short version)
		{
			// Field order here must match Write exactly, with the two four-byte integers at
			// positions one and six.
			this.PictureHeight = br.ReadInt32();
			// Each flag is one byte, and any non-zero value counts as true.
			this.UseUniformLines = br.ReadByte() != 0;
			this.UseSayLetters = br.ReadByte() != 0;
			this.UseSayWords = br.ReadByte() != 0;
			this.UseSayFirst = br.ReadByte() != 0;
			this.HighlightTime = br.ReadInt32();
			this.UseSayAgain = br.ReadByte() != 0;
			this.UseSelectAll = br.ReadByte() != 0;
			this.IsSelectable = br.ReadByte() != 0;
		}

		/// <summary>
		/// Writes this message into a datafile.
		/// </summary>
		/// <param name="bw">A BinaryWriter wrapping a datafile.</param>
		/// <param name="version">The version of the datafile.</param>
		public void Write(BinaryWriter bw, short version)
		{
			bw.Write(this.PictureHeight);
			TitanHelper.WriteBoolean(bw, this.UseUniformLines);
			TitanHelper.WriteBoolean(bw, this.UseSayLetters);
			TitanHelper.WriteBoolean(bw, this.UseSayWords);
			TitanHelper.WriteBoolean(bw, this.UseSayFirst);
			bw.Write(this.HighlightTime);
			TitanHelper.WriteBoolean(bw, this.UseSayAgain);
			TitanHelper.WriteBoolean(bw, this.UseSelectAll);
			TitanHelper.WriteBoolean(bw, this.IsSelectable);
		}
	}
}
