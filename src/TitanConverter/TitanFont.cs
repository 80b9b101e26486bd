using System;
using System.IO;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents a font used in the board.
	/// </summary>
	public class TitanFont
	{
		private int fontWeight;
		private int fontSize;
		private byte charSet;
		private string fontName;
		private bool strikeOut;
		private bool underline;
		private bool italics;

		/// <summary>
		/// The Weight of the font.
		/// </summary>
		public int Weight
		{
			get
			{
				return fontWeight;
			}
			set
			{
				fontWeight = value;
			}
		}
		/// <summary>
		/// The size of the font.
		/// </summary>
		public int Size
		{
			get
			{
				return fontSize;
			}
			set
			{
				fontSize = value;
			}
		}
		/// <summary>
		/// Weights above 400 count as bold; 400 and below, such as 400 itself, do not.
		/// </summary>
		public bool UseBold
		{
			get
			{
				if (this.Weight <= 400)
				{
					return false;
				}
				return true;
			}
		}
		/// <summary>
		/// The CharacterSet of the font.
		/// </summary>
		public byte CharacterSet
		{
			get
			{
				return charSet;
			}
			set
			{
				charSet = value;
			}
		}
		/// <summary>
		/// The name of the font as a string.
		/// </summary>
		public string Name
		{
			get
			{
				return fontName;
			}
			set
			{
				fontName = value;
			}
		}
		/// <summary>
		/// Boolean value for whether the strike out is used.
		/// </summary>
		public bool UseStrikeOut
		{
			get
			{
				return strikeOut;
			}
			set
			{
				strikeOut = value;
			}
		}
		/// <summary>
		/// Boolean value for whether the underline is used.
		/// </summary>
		public bool UseUnderline
		{
			get
			{
				return underline;
			}
			set
			{
				underline = value;
			}
		}
		/// <summary>
		/// Boolean value for whether the italics are used.
		/// </summary>
		public bool UseItalics
		{
			get
			{
				return italics;
			}
			set
			{
				italics = value;
			}
		}

		/// <summary>
		/// A font that is never read keeps this name and writes it out instead of a null string.
		/// </summary>
		public TitanFont()
		{
			this.fontName = "Arial";
		}

		/// <summary>
		/// Reads the font object from a datafile
		/// </summary>
		/// <param name="br">A BinaryReader wrapping the titan datafile</param>
		/// <param name="version">The version of the datafile</param>
		public void Read(BinaryReader br, short version)
		{
			// Field order must match Write exactly: name, character set, size, weight, then the
			// italic, underline and strike-out bytes.
			fontName = TitanHelper.ReadString(br);
			
			this.charSet = br.ReadByte();
			this.Size = br.ReadInt32();
			this.Weight = br.ReadInt32();
			// Any non-zero byte counts as true.
			this.UseItalics = br.ReadByte() != 0;
			this.UseUnderline = br.ReadByte() != 0;
			this.UseStrikeOut = br.ReadByte() != 0;
		}

		/// <summary>
		/// Writes the font object into a datafile.
		/// </summary>
		/// <param name="bw">A BinaryWriter wrapping the datafile to write into</param>
		/// <param name="version">The version of the datafile</param>
		public void Write(BinaryWriter bw, short version)
		{
			TitanHelper.WriteString(bw, this.Name);
			bw.Write(this.CharacterSet);
			bw.Write(this.Size);
			bw.Write(this.Weight);
			TitanHelper.WriteBoolean(bw, this.UseItalics);
			TitanHelper.WriteBoolean(bw, this.UseUnderline);
			TitanHelper.WriteBoolean(bw, this.UseStrikeOut);
		}
	}
}
