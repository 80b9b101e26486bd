using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents button status information.
	/// </summary>
	public class TitanStatus
	{
		private int buttonNumber;
		private StringAlignment horizontalAlign;
		private TitanFont font;
		private uint textColor;
		private TitanSymbolateInfo symbolateInfo;

		/// <summary>
		/// The id of another button, used for the button status of a 
		/// Prediction or Filename button.
		/// </summary>
		public int ButtonNumber
		{
			get
			{
				return buttonNumber;
			}
			set
			{
				buttonNumber = value;
			}
		}

		/// <summary>
		/// The horizontal text alignment for this status.
		/// </summary>
		public StringAlignment HorizontalAlign
		{
			get
			{
				return horizontalAlign;
			}
			set
			{
				horizontalAlign = value;
			}
		}

		/// <summary>
		/// The font used for this status.
		/// </summary>
		public TitanFont Font
		{
			get
			{
				return font;
			}
			set
			{
				font = value;
			}
		}

		/// <summary>
		/// The default text color for this status.
		/// </summary>
		public uint Color
		{
			get
			{
				return textColor;
			}
			set
			{
				textColor = value;
			}
		}
		/// <summary>
		/// The settings for this status, used for Symbolate buttons.
		/// </summary>
		public TitanSymbolateInfo SymbolateInfo
		{
			get
			{
				return symbolateInfo;
			}
			set
			{
				symbolateInfo = value;
			}
		}
		/// <summary>
		/// Starts with a default font and near alignment so a status that is never read still
		/// writes valid values.
		/// </summary>
		public TitanStatus()
		{
			this.font = new TitanFont();
			this.horizontalAlign = StringAlignment.Near;
			this.symbolateInfo = new TitanSymbolateInfo();
		}
		/// <summary>
		/// Reads the status object from a datafile.
		/// </summary>
		/// <param name="br">A reader wrapping the datafile.</param>
		/// <param name="currentButton">The button housing this status object.</param>
		/// <param name="version">The version of the datafile</param>
		public void Read(BinaryReader br, TitanButton currentButton, short version)
		{
			this.Color = TitanHelper.ReadColor(br);
			this.font.Read(br, version);
			// The file stores 0 for near and 2 for far; any other value, including unknown ones,
			// is taken as centered.
			int alignVal = br.ReadInt32();
			if (alignVal == 0)
			{
				this.horizontalAlign = StringAlignment.Near;
			}
			else if (alignVal == 2)
			{
				this.horizontalAlign = StringAlignment.Far;
			}
			else
			{
				this.horizontalAlign = StringAlignment.Center;
			}
			// Only Prediction and Filename buttons carry a button number, and only Symbolate
			// buttons carry symbolate settings; other types have no trailing data here, so the
			// button type must be known before reading.
			if ((currentButton.ButtonType == TitanButtonType.Prediction) ||
				(currentButton.ButtonType == TitanButtonType.Filename))
            {
				this.buttonNumber = br.ReadInt32();
			}
			else if (currentButton.ButtonType == TitanButtonType.Symbolate)
			{
				this.SymbolateInfo = new TitanSymbolateInfo();
				this.SymbolateInfo.Read(br, version);
			}
		}

		/// <summary>
		/// Writes the Titan Status object into a datafile
		/// </summary>
		/// <param name="bw">A Binary Writer wrapping a datafile</param>
		/// <param name="currentButton">The button housing this Titan Status object</param>
		/// <param name="version">The version of the datafile you are currently using</param>
		public void Write(BinaryWriter bw, TitanButton currentButton, short version)
		{
			TitanHelper.WriteColor(bw, this.Color);
			this.font.Write(bw, version);
			// Uses the same 0/1/2 mapping as Read so that a read and write round-trip keeps the
			// alignment.
			if (this.horizontalAlign == StringAlignment.Near)
			{
				bw.Write(0);
			}
			else if (this.horizontalAlign == StringAlignment.Far)
			{
				bw.Write(2);
			}
			else
			{
				bw.Write(1);
			}
			if ((currentButton.ButtonType == TitanButtonType.Prediction) ||
				(currentButton.ButtonType == TitanButtonType.Filename))
            {
				bw.Write(buttonNumber);
			}
			else if (currentButton.ButtonType == TitanButtonType.Symbolate)
			{
				// SymbolateInfo starts with default settings and is replaced when a Symbolate
				// status is read.
				this.SymbolateInfo.Write(bw, version);
			}
		}
	}
}
