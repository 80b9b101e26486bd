using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents the symbolation information for a Titan Button.
	/// </summary>
	public class TitanSymbolateInfo
	{
		private bool useFixedWidth;
		private bool textOnBottom;
		private StringAlignment horzAlign;
		private StringAlignment vertAlign;
		private int graphicHeight;
		private int graphicWidth;
		private int edgeBuffer;
		private int lineBuffer;
		private int horzBuffer;
		private int vertBuffer;

		#region Properites
		/// <summary>
		/// A boolean value for whether or not to use a fixed width
		/// </summary>
		public bool UseFixedWidth
		{
			get
			{
				return useFixedWidth;
			}
			set
			{
				useFixedWidth = value;
			}
		}
		/// <summary>
		/// A boolean value for whether or not to put the text on the bottom
		/// </summary>
		public bool TextOnBottom
		{
			get
			{
				return textOnBottom;
			}
			set
			{
				textOnBottom = value;
			}
		}
		/// <summary>
		/// The alignment of the text horizontally
		/// </summary>
		public StringAlignment HorizontalAlign
		{
			get
			{
				return horzAlign;
			}
			set
			{
				horzAlign = value;
			}
		}
		/// <summary>
		/// The alignment of the text vertically
		/// </summary>
		public StringAlignment VerticalAlign
		{
			get
			{
				return vertAlign;
			}
			set
			{
				vertAlign = value;
			}
		}
		/// <summary>
		/// The height of the graphic
		/// </summary>
		public int GraphicHeight
		{
			get
			{
				return graphicHeight;
			}
			set
			{
				graphicHeight = value;
			}
		}
		/// <summary>
		/// The width of the graphic;
		/// </summary>
		public int GraphicWidth
		{
			get
			{
				return graphicWidth;
			}
			set
			{
				graphicWidth = value;
			}
		}
		/// <summary>
		/// The edge buffer
		/// </summary>
		public int EdgeBuffer
		{
			get
			{
				return edgeBuffer;
			}
			set
			{
				edgeBuffer = value;
			}
		}
		/// <summary>
		/// The line buffer
		/// </summary>
		public int LineBuffer
		{
			get
			{
				return lineBuffer;
			}
			set
			{
				lineBuffer = value;
			}
		}
		/// <summary>
		/// The horizontal buffer
		/// </summary>
		public int HorizontalBuffer
		{
			get
			{
				return horzBuffer;
			}
			set
			{
				horzBuffer = value;
			}
		}
		/// <summary>
		/// The vertical buffer
		/// </summary>
		public int VerticalBuffer
		{
			get
			{
				return vertBuffer;
			}
			set
			{
				vertBuffer = value;
			}
		}
		#endregion
		/// <summary>
		/// The default constructor
		/// </summary>
		public TitanSymbolateInfo()
		{
			// These defaults stay in place when reading a file older than version 110, since such
			// files hold none of these fields.
			this.useFixedWidth = false;
			this.textOnBottom = true;
			this.horzAlign = StringAlignment.Near;
			this.vertAlign = StringAlignment.Near;
			this.graphicHeight = 75000;
			this.graphicWidth = 150000;
			this.edgeBuffer = 10000;
			this.lineBuffer = 80000;
			this.horzBuffer = 40000;
			this.vertBuffer = 10000;
		}
		/// <summary>
		/// Reads the symbolate information from a datafile
		/// </summary>
		/// <param name="br">A BinaryReader wrapping a datafile</param>
		/// <param name="version">The version of the datafile</param>
		public void Read(BinaryReader br, short version)
		{
			// Before version 110 nothing is read, and Write likewise emits nothing for those
			// versions.
			if (version >= 110) 
			{
				this.UseFixedWidth = br.ReadByte() != 0;
				this.TextOnBottom = br.ReadByte() != 0;
				// Alignment uses the same 0 near, 2 far, anything else centered mapping as the
				// status and text items.
				int alignVal = br.ReadInt32();
				if (alignVal == 0)
				{
					this.HorizontalAlign = StringAlignment.Near;
				}
				else if (alignVal == 2)
				{
					this.HorizontalAlign = StringAlignment.Far;
				}
				else
				{
					this.HorizontalAlign = StringAlignment.Center;
				}
				alignVal = br.ReadInt32();
				if (alignVal == 0)
				{
					this.VerticalAlign = StringAlignment.Near;
				}
				else if (alignVal == 2)
				{
					this.VerticalAlign = StringAlignment.Far;
				}
				else
				{
					this.VerticalAlign = StringAlignment.Center;
				}
				this.GraphicHeight = br.ReadInt32();
				this.GraphicWidth = br.ReadInt32();
				this.EdgeBuffer = br.ReadInt32();
				this.LineBuffer = br.ReadInt32();
				this.HorizontalBuffer = br.ReadInt32();
				this.VerticalBuffer = br.ReadInt32();
			}
		}
		/// <summary>
		/// Writes the symbolate information into a datafile
		/// </summary>
		/// <param name="bw">A BinaryWriter wrapping a datafile</param>
		/// <param name="version">The version of the datafile</param>
		public void Write(BinaryWriter bw, short version)
		{
			if (version < 110)
			{
				return;
			}
			TitanHelper.WriteBoolean(bw, this.UseFixedWidth);
			TitanHelper.WriteBoolean(bw, this.TextOnBottom);
			if (this.HorizontalAlign == StringAlignment.Near)
			{
				bw.Write(0);
			}
			else if (this.HorizontalAlign == StringAlignment.Far)
			{
				bw.Write(2);
			}
			else
			{
				bw.Write(1);
			}
			if (this.VerticalAlign == StringAlignment.Near)
			{
				bw.Write(0);
			}
			else if (this.VerticalAlign == StringAlignment.Far)
			{
				bw.Write(2);
			}
			else
			{
				bw.Write(1);
			}
			bw.Write(this.GraphicHeight);
			bw.Write(this.GraphicWidth);
			bw.Write(this.EdgeBuffer);
			bw.Write(this.LineBuffer);
			bw.Write(this.HorizontalBuffer);
			bw.Write(this.VerticalBuffer);
		}
	}
}
