using System;
using System.IO;
using System.Text;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// The class that represents an action. 
	/// </summary>
	public class TitanAction
	{
		#region Constants
		//***********CONSTANTS****************************************************
		public const int AppendSpaceBit = 0x4;
		public const int UseLabelBit = 0x2;
		public const int UseClearQueueBit = 0x1;

		public const int MaintainMessageDisplay = 0x1;

		public const int ReadTextOnly = 0x1;
		public const int PlayMovieInMessageDisplay = 0x1;
		public const int PlayMovieOnBoard = 0x2;

		public const int SuppressSpeech = 0x1;
		public const int UseRandom = 0x1;

		/// <summary>
		/// Bits 8 to 11 of the flags hold the comparison type; for flags 0x305 GetComparisonType
		/// returns 3.
		/// </summary>
		public const int ComparisonTypeMask = 0xF00;
		public const int ComparisonTypeShift = 8;

		public const uint IgnoreSetProperties = 0xffffffff;

		public const int UseHiddenBits = 0x000e;
		public const int UseHiddenSetBit = 0x0002;
		public const int UseHiddenUnsetBit = 0x0004;
		public const int UseHiddenToggleBit = 0x0008;
		public const int UseUnselectBits = 0x00e0;
		public const int UseUnselectSetBit = 0x0020;
		public const int UseUnselectUnsetBit = 0x0040;
		public const int UseUnselectToggleBit = 0x0080;
		public const int SaveChangesBit = 0x1;
		public const int UseCenterBit = 0x2;
		public const int UseOffsetBit = 0x4;
		public const int UseClearFileBit = 0x1;
		public const int CopyEverythingBit = 0x1;
		public const int AddPictureBit = 0x2;

		/// <summary>
		/// These markers appear to be kept as text within action data.
		/// </summary>
		public const string MaintainOnMismatchIndicator = "&&";
		public const string ExactMatchIndicator = "!!";
		#endregion

		private TitanActionEnum type;
		private byte[] data;
		private int flags;

		#region Properties
		/// <summary>
		/// The type of action.
		/// </summary>
		public TitanActionEnum ActionType
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}
		/// <summary>
		/// The data of the action.
		/// </summary>
		public byte[] Data
		{
			get
			{
				return this.data;
			}
			set
			{
				this.data = value;
			}
		}
		/// <summary>
		/// The flags of the action.
		/// </summary>
		public int Flags
		{
			get
			{
				return this.flags;
			}
			set
			{
				this.flags = value;
			}
		}
		#endregion
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TitanAction()
		{
			// Unknown until Read or a caller sets the real type.
			this.type = TitanActionEnum.Unknown;	
		}
		/// <summary>
		/// The constructor that sets the action type.
		/// </summary>
		/// <param name="actionType">The type of the action.</param>
		public TitanAction(TitanActionEnum actionType)
		{
			this.type = actionType;
		}
		/// <summary>
		/// The constructor that sets the type of the action and the text in one step.
		/// </summary>
		/// <param name="actionType">The type of the action.</param>
		/// <param name="text">The text of the action.</param>
		public TitanAction(TitanActionEnum actionType, string text) : this(actionType)
		{
			this.SetString(text);
		}
		#endregion
		#region Methods
		//*************METHODS**********************************************
		/// <summary>
		/// Sets the state of an action flag.
		/// </summary>
		/// <param name="actionFlag">The flag that needs to be changed.</param>
		/// <param name="setFlag">Whether to set or unset the flag.</param>
		public void SetFlag(int actionFlag, bool setFlag)
		{
			if (setFlag)
			{
				this.Flags |= actionFlag;
			}
			else
			{
				this.Flags &= ~actionFlag;
			}
		}

		/// <summary>
		/// Reads the action from a datafile
		/// </summary>
		/// <param name="br">A Binary Reader wrapping a datafile</param>
		/// <param name="version">The version of the datafile</param>
		public void Read(BinaryReader br, short version)
		{
			this.ActionType = (TitanActionEnum)br.ReadInt32();
			// Whether a flags field follows depends on the action type and file version, so the
			// type must be read first.
			if (this.UsesFlags(version))
			{
				this.Flags = br.ReadInt32();
			}
			int length = br.ReadInt32();
			// Data stays null when the stored length is zero or negative.
			if (length > 0)
			{
				this.Data = br.ReadBytes(length);
			}
		}

		/// <summary>
		/// Writes the action into a datafile.
		/// </summary>
		/// <param name="bw">A Binary Writer wrapping a datafile</param>
		/// <param name="version">The version of the datafile</param>
		public void Write(BinaryWriter bw, short version)
		{
			bw.Write((int)this.ActionType);
			if (this.UsesFlags(version))
			{
				bw.Write(this.Flags);
			}
			// Null and empty data both write a zero length.
			if (this.Data == null || this.Data.Length == 0)
			{
				bw.Write(0);
			}
			else
			{
				bw.Write(this.Data.Length);
				bw.Write(this.Data);
			}
		}
		/// <summary>
		/// Checks to see if this action is valid
		/// </summary>
		/// <param name="version">The version of the data</param>
		/// <param name="skipWarnings">Whether or not to suppress the warnings</param>
		/// <returns>True if valid, false if invalid and we need to stop now</returns>
		public bool Validate(TitanButton button, short version, bool skipWarnings)
        {
			return true;
        }

		/// <summary>
		/// Checks to see if this action actually uses its flags
		/// </summary>
		/// <param name="version">The version of the datafile</param>
		/// <returns>True if the action does use flags, false if not</returns>
		public bool UsesFlags(short version)
		{
			bool usesFlags = false;
			// Every type code from 132 up always carries flags, whatever the version.
			if ((int)this.ActionType >= 132)
			{
				return true;
			}
			switch (this.ActionType)
			{
				case TitanActionEnum.Speak:
				case TitanActionEnum.Type:
				case TitanActionEnum.ChangeBoard:
				case TitanActionEnum.Picture:
				case TitanActionEnum.PictureSpeech:
				case TitanActionEnum.PictureSound:
				case TitanActionEnum.PictureMovie:
				case TitanActionEnum.X10:
				case TitanActionEnum.PlayMovie:
				case TitanActionEnum.PreviewText:
				case TitanActionEnum.PreviewSpoken:
				case TitanActionEnum.AccessMethod:
				case TitanActionEnum.PopUpBoard:
				case TitanActionEnum.QuickTextToDisplay:
				case TitanActionEnum.ButtonDisplay:
				case TitanActionEnum.SpeakFile:
				case TitanActionEnum.Delay:
				case TitanActionEnum.QuickType:
				case TitanActionEnum.ChangeBoardForward:
				case TitanActionEnum.ChangeBoardBack:
				case TitanActionEnum.SetPicture:
				case TitanActionEnum.SetLabel:
				case TitanActionEnum.SetName:
				case TitanActionEnum.QuickPicture:
				case TitanActionEnum.CopyToQuickPicture:
				case TitanActionEnum.ReadWithHighlighting:
					usesFlags = true;
					break;
				case TitanActionEnum.SetSprite:
				case TitanActionEnum.SetTarget:
					// SetSprite and SetTarget carry flags only from version 108, If and ElseIf
					// from 106, and ShortcutSetting from 105.
					if (version >= 108)
					{
						usesFlags = true;
					}
					break;

				case TitanActionEnum.If:
				case TitanActionEnum.ElseIf:
					if (version >= 106)
					{
						usesFlags = true;
					}
					break;
				case TitanActionEnum.ShortcutSetting:
					if(version >= 105)
                    {
						usesFlags = true;
                    }
					break;
			
			}
	
			return usesFlags;
		}
		/// <summary>
		/// Gets the text of the action.
		/// </summary>
		/// <returns>The string representation of the current action.</returns>
		public string GetString()
		{
			// Without a code page, text is decoded with Windows code page 1252.
			return this.GetString(TitanHelper.CodePage);
		}

		/// <summary>
		/// Gets the text of the action, based on the codepage, which 
		/// is based off the charset
		/// </summary>
		/// <param name="codePage">The codepage that the string was encoded in</param>
		/// <returns>The unicode string</returns>
		public string GetString(int codePage)
		{
			return TitanHelper.GetUnicodeFromMultiByte(this.Data, codePage);
		}
		/// <summary>
		/// Sets the text of the action.
		/// </summary>
		/// <param name="text">The text string to be set.</param>
		public void SetString(string text)
		{
			this.SetString(text, TitanHelper.CodePage);
		}

		/// <summary>
		/// Sets the text of the action
		/// </summary>
		/// <param name="text">The string to be set</param>
		/// <param name="codePage">The codepage that the string will be encoded with</param>
		public void SetString(string text, int codePage)
		{
			this.Data = TitanHelper.GetMultiByteFromUnicode(text, codePage);
		}
		/// <summary>
		/// Checks to see if any of the user-configurable flags are used.
		/// </summary>
		/// <returns>true if any are, false otherwise.</returns>
		public bool HasAnyFlag()
		{
			// Negative flag values, where the top bit is set, are not counted here.
			if (this.Flags > 0)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Checks to see if a given flag is used by the current action.
		/// </summary>
		/// <param name="flagBit">The flag to check for.</param>
		/// <returns>True if that flag is used in this action.</returns>
		public bool HasFlag(int flagBit)
		{
			// The result is checked as greater than zero, so testing a flag in the top bit returns
			// false.
			if ((this.Flags & flagBit) > 0)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Gets the comparison type from the action. Only
		/// applicable to actions that have a comparison type.
		/// </summary>
		/// <returns>The comparison type.</returns>
		public TitanComparisonTypeEnum GetComparisonType()
		{
			return (TitanComparisonTypeEnum)((this.Flags & ComparisonTypeMask) >> ComparisonTypeShift);
		}
		/// <summary>
		/// Assumes that the data buffer contains two strings separated by a null
		/// terminator. This function then splits the strings into two parts.
		/// </summary>
		/// <param name="data">The data buffer</param>
		/// <param name="string1">A string pointer that will be initalized to the first string</param>
		/// <param name="string2">A string pointer that will be initialized to the second string</param>
		private void GetTwoStringsFromDataBuffer(byte[] data, out string string1, out string string2)
		{
			Encoding enc = Encoding.GetEncoding(TitanHelper.CodePage);
			if (data == null)
			{
				data = new byte[0];
			}
			// With no zero byte the whole buffer is taken as the first string and the second is
			// empty.
			int terminatorIndex = Array.IndexOf(data, (byte)(0));
			if (terminatorIndex < 0)
			{
				terminatorIndex = data.Length;
			}
			string1 = enc.GetString(data, 0, terminatorIndex);
			// Two bytes are left out: the separating zero and a final byte at the end; with 10
			// bytes and the zero at index 3 the second string is bytes 4 to 8.
			int remainingStringLength = data.Length - terminatorIndex - 2;
			if (remainingStringLength > 0)
			{
				string2 = enc.GetString(data, terminatorIndex + 1, remainingStringLength);
			}
			else
			{
				string2 = "";
			}
		}

		/// <summary>
		/// Returns the string representation of this object.
		/// </summary>
		public override string ToString()
		{
			string firstStr, secondStr;
			switch (this.ActionType)
			{
				case TitanActionEnum.If:
				case TitanActionEnum.ElseIf:
					GetTwoStringsFromDataBuffer(this.Data, out firstStr, out secondStr);
					return string.Format("{0}: {1} ? {2}", this.ActionType.ToString(), firstStr, secondStr);
				case TitanActionEnum.AssignVariable:
					GetTwoStringsFromDataBuffer(this.Data, out firstStr, out secondStr);
					return string.Format("{0}: {1} ? {2}", this.ActionType.ToString(), firstStr, secondStr);
				case TitanActionEnum.Comment:
					return string.Format("{0}: {1}", this.ActionType.ToString(), this.GetString());
				case TitanActionEnum.Speak:
				case TitanActionEnum.Type:
					// When the label bit is set the action uses the button label instead of its
					// own text.
					if (this.HasFlag(UseLabelBit))
					{
						return string.Format("{0}: <label>", this.ActionType.ToString());
					}
					else
                    {
						return string.Format("{0}: {1}", this.ActionType.ToString(), this.GetString());
					}
				default:
					return this.ActionType.ToString();
			}
		}
		#endregion
	}
}
