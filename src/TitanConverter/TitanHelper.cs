/*
 * Loads boards with version 104 to 119 from a file or stream, and reads and writes the
 * length-prefixed strings, booleans and colours of the binary board format. The file overloads end
 * in the stream overload, which checks the version, hands the reader to TitanBoard.Read and closes
 * the reader and stream. Strings use code page 1252 unless a GDI charset picks another code page
 * through GetCodePageFromCharSet.
 */
using System;
using System.Text;
using System.IO;

namespace PelteMex.TitanConverter
{
	public class TitanHelper
	{
		#region Public Constants

		public const string VariableMarkerStart = "{";
		public const string VariableMarkerEnd = "}";
		public const string VariableMarkerDivider = "::";
		public const string SystemVariablePrefix = "sv";

		public const string ExplodeWordMarker = "<#>";

		/// <summary>
		/// Windows Western code page, used by the string readers and writers and as the fallback
		/// for charset 0 and unknown charsets.
		/// </summary>
		public const int CodePage = 1252;

		/// <summary>
		/// Selects bits 8 to 11; with the shifter, flags 0x305 give (0x305 &amp; 0xF00) &gt;&gt; 8
		/// = 3.
		/// </summary>
		public const uint ComparisonTypeMask = 0x00000F00;
		/// <summary>
		/// Bitwise complement of the mask, used to clear those four bits before a new value is
		/// stored.
		/// </summary>
		public const uint ComparisonTypeUnask = 0xFFFFF0FF;
		public const int ComparisonTypeShifter = 8;

		public const int UnitsPerInch = 100000;

		#endregion
		#region Flag masks
		
		public const uint FlagBit1 = 0x00000001;
		public const uint UseTextBit = 0x00000002;
		public const uint AppendSpaceBit = 0x00000004;

		public const uint UseClearQueueBit = 0x00000001;

		#endregion

		#region Static methods

		/// <summary>
		/// Returns null if the user cancels the dialog; otherwise defers to the path overload.
		/// </summary>
		public static TitanBoard LoadBoard()
		{
			System.Windows.Forms.OpenFileDialog oOpenBoard =
				new System.Windows.Forms.OpenFileDialog();

			
			// initial search is in My Boards directory

			string sTitanBoards =
				System.Environment.GetFolderPath(
				System.Environment.SpecialFolder.Personal)
				+ @"\My Boards";

			// An empty initial directory lets the dialog choose its own starting folder.
			if(!System.IO.Directory.Exists(sTitanBoards))
			{
				sTitanBoards = "";
			}

			// set dialog info
			oOpenBoard.InitialDirectory = sTitanBoards;
			oOpenBoard.Filter = "Titan boards (*.bm2)|*.bm2";
			oOpenBoard.RestoreDirectory = true;
			
			//display dialog
			if(oOpenBoard.ShowDialog() ==
				System.Windows.Forms.DialogResult.OK)
			{
				return LoadBoard(oOpenBoard.FileName);
			}

			return null;
		}

		/// <summary>
		/// Every failure, including a missing file or an exception while opening, returns null
		/// instead of throwing.
		/// </summary>
		public static TitanBoard LoadBoard(string boardPath)
		{
			try
			{
				if(! System.IO.File.Exists(boardPath))
					throw new Exception("Unable to open indicated Titan board");

				TitanBoard board = LoadBoard(System.IO.File.OpenRead(boardPath));

				if(board == null)
				{
					return null;
				}

				// FullPath is set only on a board that loaded, since the stream overload has no
				// path to give it.
				board.FullPath = boardPath;
				return board;
			}
			catch(Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Takes ownership of the stream: it is closed before returning, whether the load works or
		/// not.
		/// </summary>
		public static TitanBoard LoadBoard(System.IO.Stream fs)
		{
			System.IO.BinaryReader br = 
				new System.IO.BinaryReader(fs, System.Text.Encoding.Unicode);


			// read the version
			Int16 version = br.ReadInt16();

			// Versions outside 104 to 119 inclusive are rejected before any board data is read.
			if(version < 104 || version	> 119)
			{
				br.Close();
				fs.Close();
				return null;
			}

			// feed in chunks so we don't have monolithic read methods
			TitanBoard board = new TitanBoard();
			try 
			{
				board.Read(br, version);
			} 
			catch 
			{
				// Any exception from TitanBoard.Read turns into a null result, so a partly read
				// board is never returned.
				board = null;
			}

			br.Close();
			fs.Close();
	
			return board;
		}

		public static string ReadString(System.IO.BinaryReader br)
		{
			return ReadString(br, CodePage);
		}
		
		/// <summary>
		/// Reads an Int32 byte count, then that many bytes; a count of zero or less gives "".
		/// Example: count 6 with bytes "Hello" plus a zero byte gives "Hello".
		/// </summary>
		public static string ReadString(System.IO.BinaryReader br, int codePage)
		{
			string s = "";

			int length = br.ReadInt32();
	
			if(length > 0)
			{
				byte[] data = br.ReadBytes(length);
				
				// WARNING - this routine is dependent on the fact
				// that the string ends with a zero character.
				//
				// The readme starts with this comment, then lays
				// down the routine to read

				// we don't want to read past the zero!!!

				if(data[length - 1] == 0)
				{
					// Removes one trailing zero only; data without a terminator, as WriteString
					// produces, is decoded whole.
					length--;
				}
				
				s = System.Text.Encoding.GetEncoding(codePage).GetString(data, 0, length);
			}
		
			return s;
		}

		/// <summary>
		/// Returns the raw bytes undecoded, with any zero terminator kept, and null rather than an
		/// empty array for a zero count.
		/// </summary>
		public static byte[] ReadStringData(System.IO.BinaryReader br)
		{
			int length = br.ReadInt32();
			if(length == 0)
				return null;
			return br.ReadBytes(length);
		}

		/// <summary>
		/// Delegates to ReadString, which strips the terminator WritePointerString adds.
		/// </summary>
		public static string ReadPointerString(System.IO.BinaryReader br)
		{
			return ReadString(br);
		}

		/// <summary>
		/// Empty and null both write a count of 0, and ReadString reads that back as "", so null
		/// does not survive a round trip.
		/// </summary>
		public static void WriteString(System.IO.BinaryWriter bw, string text)
		{
			if(text == null || text.Length == 0)
			{
				bw.Write(0);
				return;
			}
			
			byte[] data = System.Text.Encoding.GetEncoding(CodePage).GetBytes(text);
			bw.Write(data.Length);
			bw.Write(data);
		}

		public static void WritePointerString(System.IO.BinaryWriter bw, string text)
		{
			if(text == null || text.Length == 0)
			{
				bw.Write(0);
				return;
			}
			byte[] data = System.Text.Encoding.GetEncoding(CodePage).GetBytes(text);
			// The count includes the terminator: "Hi" writes 3, then the bytes for 'H' and 'i',
			// then a zero byte.
			bw.Write(data.Length + 1);
			bw.Write(data);
			bw.Write((byte)0);
		}

		public static void WriteBoolean(System.IO.BinaryWriter bw, bool flag)
		{
			byte val = (byte)(flag?1:0);
			bw.Write(val);
		}

		/// <summary>
		/// Swaps the lowest and third bytes and drops the top byte: 0x00112233 is written as
		/// 0x00332211.
		/// </summary>
		public static void WriteColor(System.IO.BinaryWriter bw, uint uiOldColor)
		{
			uint uiColor = 0;
			uiColor |= (uiOldColor & 0x0000FF) << 16;
			uiColor |= (uiOldColor & 0x00FF00);
			uiColor |= (uiOldColor & 0xFF0000) >> 16;

			bw.Write(uiColor);
		}

		public static uint ReadColor(System.IO.BinaryReader br)
		{
			uint uiColor = br.ReadUInt32();
			uint uiNewColor = 0;
			// Swaps the same two bytes back and forces the top byte to 0xFF, so reading 0x00332211
			// gives 0xFF112233.
			uiNewColor |= 0xffu << 24;
			uiNewColor |= (uiColor & 0x0000FF) << 16;
			uiNewColor |= (uiColor & 0x00FF00);
			uiNewColor |= (uiColor & 0xFF0000) >> 16;

			return uiNewColor;
		}

		public static string GetUnicodeFromMultiByte(
			byte[] multibyteText,
			int codePage)
		{
			// check if text is null
			if(multibyteText == null || multibyteText.Length == 0)
			{
				return "";
			}

			// get the appropriate encoding
			Encoding encoding = Encoding.GetEncoding(codePage);

			// search for zero termination point
			int length = Array.IndexOf<byte>(multibyteText, 0);
            // No zero byte means the whole array is text; {0x41, 0x42, 0, 0x43} decodes only "AB".
            if (length < 0) length = multibyteText.Length;

			// return encoded unicode
			return encoding.GetString(multibyteText, 0, length);
		}

		/// <summary>
		/// Returns null for null or empty text and adds no zero terminator.
		/// </summary>
		public static byte[] GetMultiByteFromUnicode(
			string text,
			int codePage)
		{
			if(string.IsNullOrEmpty(text))
				return null;

			// get the appropriate encoding
			Encoding encoding = Encoding.GetEncoding(codePage);

			return encoding.GetBytes(text);

		}

		/// <summary>
		/// Maps GDI charset numbers to Windows code pages; charset 0 and unlisted charsets fall
		/// back to 1252.
		/// </summary>
		public static int GetCodePageFromCharSet(Byte charSet)
		{
			switch(charSet)
			{
				case 0: // Ansi
					return CodePage;
				case 128: // Shift_JIS
					return 932;
				case 129: // Hangeul
					return 949;
				case 134: // GB2312
					return 936;
				case 136: // Chinese Big5
					return 950;
				case 161: // Greek 
					return 1253;
				case 162: // Turkish
					return 1254;
				case 163: // Vietnamese
					return 1258;
				case 177: // Hebrew
					return 1255;
				case 178: // Arabic  
					return 1256;
				case 186: // Baltic
					return 1257;
				case 204: // Russian  
					return 1251;
				case 238: // Eastern Europe
					return 1250;
				case 179: // Johab
					return 1361;
				default:
					return CodePage;
			}
		}

		#endregion
	}

}
