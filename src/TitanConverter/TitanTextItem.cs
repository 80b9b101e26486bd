using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents a text item.
	/// </summary>
	public class TitanTextItem : TitanItem
	{
		private TitanFont font;
		private string textString;
		private StringAlignment horizontalAlign;

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TitanTextItem()
		{
			this.Font = new TitanFont();
			this.horizontalAlign = StringAlignment.Center;
		}
		#endregion
		#region Methods
		//***************TITAN I/O************************************************
		/// <summary>
		/// Reads the text item from a datafile.
		/// </summary>
		/// <param name="br">A binary reader wrapping a datafile.</param>
		/// <param name="version">The version of the datafile.</param>
		public override void Read(BinaryReader br, short version)
		{
			// Text items store only a position, so the read width and height are cleared.
			this.Read(br, version, true);
			//it's a scale rectangle so zero the width and height.
			Rectangle temp = new Rectangle(this.BoundingBox.Location, this.BoundingBox.Size);
			temp.Width = 0;
			temp.Height = 0;
			this.BoundingBox = temp;

			// The raw bytes are kept until the font is read, because the font's character set
			// decides the code page used to decode them.
			byte[] stringData = TitanHelper.ReadStringData(br);
			
			this.Font.Read(br, version);
			string text = TitanHelper.GetUnicodeFromMultiByte(stringData, 
				TitanHelper.GetCodePageFromCharSet(this.Font.CharacterSet));
			this.Text = text;
			
			// 0 is near, 2 is far, anything else centered.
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
		}
		/// <summary>
		/// Writes the titan text item into a data file
		/// </summary>
		/// <param name="bw">A BinaryWriter wrapping a datafile</param>
		/// <param name="version">The version of the data file</param>
		public override void Write(BinaryWriter bw, short version)
		{
			// Writes the text item type code 1 before the shared item fields, matching
			// CreateAndRead.
			bw.Write(1);
			base.Write(bw, version, true);
			// The text is encoded with the code page of the font's character set, as Read decodes it.
			byte[] stringData = TitanHelper.GetMultiByteFromUnicode(this.Text,
				TitanHelper.GetCodePageFromCharSet(this.Font.CharacterSet));
			bw.Write(stringData == null ? 0 : stringData.Length);
			if (stringData != null)
				bw.Write(stringData);
			this.Font.Write(bw, version);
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
		}
		/// <summary>
		/// Checks to see if this item is valid
		/// </summary>
		/// <param name="version">The version of the datafile</param>
		/// <param name="skipWarnings">Whether or not to suppress the warning messages</param>
		/// <returns>False if the conversion must be stopped</returns>
		public override bool Validate(short version, bool skipWarnings)
		{
			bool valid = true;
			return valid & base.Validate(version, skipWarnings);
		}
		#endregion
		#region Properties
		//***************PROPERTIES***********************************************
		/// <summary>
		/// The font of the text item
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
		/// The text that the text item will display
		/// </summary>
		public string Text
		{
			get
			{
				return textString;
			}
			set
			{
				textString = value;
			}
		}
		/// <summary>
		/// The horizontal alignment of the text item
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
		#endregion
	}
}
