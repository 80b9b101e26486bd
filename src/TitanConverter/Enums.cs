/*
 * Constants and enumerations for Titan board data: button flags and types, comparison kinds,
 * access methods, the full list of action codes, and block markers for random and conditional
 * options. Nearly all values are explicit, so they keep their numbers whatever the order of
 * members. TitanComparisonTypeEnum and TitanBlockEnum are the implicit ones and number from 0.
 */
using System;

namespace PelteMex.TitanConverter
{
	#region Titan Constants
	/// <summary>
	/// Both are const, so their values are copied into compiled callers, and a change reaches those
	/// callers only when they are rebuilt.
	/// </summary>
	public static class Titan
	{
		public const uint TransparencyColor = 0xFF000001;
		public const string FormatMarker = "<@C>";		
	}
	#endregion

	#region Titan Enums

	/// <summary>
	/// Each flag is one bit, from 1 &lt;&lt; 0 (1) up to 1 &lt;&lt; 10 (1024), and flags are
	/// combined with bitwise OR, as Inactive and SpriteRelated show.
	/// </summary>
	public enum TitanButtonFlag
	{
		Empty			= 0,
		Unselectable	= 1 << 0,
		Sterile			= 1 << 1,
		Hidden			= 1 << 2,
		Disabled		= 1 << 3,
		Anchored		= 1 << 4,
		Sprite			= 1 << 5,
		Target			= 1 << 6,
		Clone			= 1 << 7,
		SpriteSnapback  = 1 << 8,
		SpriteCloner	= 1 << 9,
		TargetCenter		= 1 << 10,

		/// <summary>
		/// Sterile (2) and Anchored (16) are not part of this mask; it holds only Unselectable 1,
		/// Hidden 4 and Disabled 8.
		/// </summary>
		Inactive	= (Unselectable | Hidden | Disabled), // 13,
		/// <summary>
		/// Covers every flag from Sprite (bit 5) to TargetCenter (bit 10).
		/// </summary>
		SpriteRelated = Sprite | Target | Clone | SpriteSnapback | SpriteCloner | TargetCenter	// 0x7E0
	}

	public enum TitanButtonType
	{
		Action = 0,
		Preview = 1,
		Message = 2,
		Prediction = 3,
		Filename = 4,
		Symbolate = 5,
		Dummy = 6
	}

	/// <summary>
	/// Implicit values run from Equal 0 to And 7, and the logical Or and And share this list with
	/// the relational kinds.
	/// </summary>
	public enum TitanComparisonTypeEnum
	{
		Equal,
		NotEqual,
		GreaterThan,
		LessThan,
		GreaterThanOrEqual,
		LessThanOrEqual,
		Or,
		And
	}

	/// <summary>
	/// Explicit and contiguous from PointClick 0 to InverseSwitchSwitch 34, with no gaps.
	/// </summary>
	public enum TitanAccessMethodEnum
	{
		PointClick = 0,
		PointKey = 1,
		PointTime = 2,
		TouchRelease = 3,
		TouchTime = 4,
		AutoClick = 5,
		AutoKey = 6,
		StepClickKey = 7,
		StepClickTime = 8,
		StepKeyClick = 9,
		StepKeyKey = 10,
		StepKeyTime = 11,
		InverseClickKey = 12,
		InverseClickTime = 13,
		InverseKeyClick = 14,
		InverseKeyKey = 15,
		InverseKeyTime = 16,
		ArrowsClick = 17,
		ArrowsKey = 18,
		ArrowsTime = 19,
		StepLeftRight = 20,
		InverseLeftRight = 21,
		AutoSwitch = 22,
		StepClickSwitch = 23,
		StepKeySwitch = 24,
		StepSwitchClick = 25,
		StepSwitchKey = 26,
		StepSwitchTime = 27,
		StepSwitchSwitch = 28,
		InverseClickSwitch = 29,
		InverseKeySwitch = 30,
		InverseSwitchClick = 31,
		InverseSwitchKey = 32,
		InverseSwitchTime = 33,
		InverseSwitchSwitch = 34
	}

	/// <summary>
	/// Codes 0 to 154 are contiguous and end at Limit. The pseudo-actions use the separate bands
	/// 180–181 and 200–210, so 155–179 and 182–199 are unused.
	/// </summary>
	public enum TitanActionEnum
	{
		Unknown = 0,
		Speak = 1,
		Type = 2,
		PlaySound = 3,
		ChangeBoard = 4,
		Return = 5,
		Cut = 6,
		Copy = 7,
		Paste = 8,
		Delete = 9,
		Clear = 10,
		SelectAll = 11,
		SayMessageDisplay = 12,
		PrintMessageDisplay = 13,
		CapsNext = 14,
		CapsOn = 15,
		CapsOff = 16,
		MoveUp = 17,
		MoveDown = 18,
		ScrollUp = 19,
		ScrollDown = 20,
		LeftChar = 21,
		LeftWord = 22,
		LeftSentence = 23,
		LeftReturn = 24,
		LeftBegin = 25,
		RightChar = 26,
		RightWord = 27,
		RightSentence = 28,
		RightReturn = 29,
		RightEnd = 30,
		SelectLeftChar = 31,
		SelectLeftWord = 32,
		SelectLeftSentence = 33,
		SelectLeftReturn = 34,
		SelectLeftBegin = 35,
		SelectRightChar = 36,
		SelectRightWord = 37,
		SelectRightSentence = 38,
		SelectRightReturn = 39,
		SelectRightEnd = 40,
		RetractLeftChar = 41,
		RetractLeftWord = 42,
		RetractLeftSentence = 43,
		RetractLeftReturn = 44,
		RetractRightChar = 45,
		RetractRightWord = 46,
		RetractRightSentence = 47,
		RetractRightReturn = 48,
		NormalVolumeUp = 49,
		NormalVolumeDown = 50,
		Quit = 51,
		Shutdown = 52,
		Picture = 53,
		PictureSpeech = 54,
		PictureSound = 55,
		PictureMovie = 56,
		Random = 57,
		EndRandom = 58,
		X10 = 59,
		Animate = 60,
		LaunchApplication = 61,
		PlayMovie = 62,
		PreviewText = 63,
		PreviewSpoken = 64,
		PreviewSound = 65,
		AccessMethod = 66,
		SetBookmark = 67,
		ReturnToBookmark = 68,
		PauseSpeech = 69,
		CancelSpeech = 70,
		Design = 71,
		SaySelection = 72,
		RestToggle = 73,
		OpenMessageFile = 74,
		SaveMessageFile = 75,
		SaveMessageFileAs = 76,
		DeleteMessageFile = 77,
		OK = 78,
		Cancel = 79,
		NextFiles = 80,
		PrevFiles = 81,
		PredictionToggle = 82,
        ExpandAbbreviation = 83,
        PopUpBoard = 84,
        ShortcutSetting = 85,
		AssignVariable = 86,
		If = 87,
		ElseIf = 88,
		EndIf = 89,
		AssignFromDisplay = 90,
		SpeakVariable = 91,
		DisplayVariable = 92,
		DisplayToQuickText = 93,
		Otherwise = 94,
		RemoveLast = 95,
		QuickTextToDisplay = 96,
		NewMessageFile = 97,
		QuickText = 98,
		QuickSpeak = 99,
		QuickDay = 100,
		QuickDate = 101,
		QuickTime = 102,
		QuickMessageFileName = 103,
		VariableToQuickText = 104,
		ButtonSpeak = 105,
		ButtonDisplay = 106,
		SpeakFile = 107,
		PreviewVolumeUp = 108,
		PreviewVolumeDown = 109,
		Delay = 110,
		Voice1 = 111,
		Voice2 = 112,	// max for Rocky voiceware; 2-voice limit is ASC 6 only
		Voice3 = 113,	// Kurzweil
		Voice4 = 114,	// Kurzweil
		UseLoudSettings = 115,
		UseSoftSettings = 116,
		AdjustVariable = 117,
		QuickType = 118,
		ChangeBoardForward = 119,
		ChangeBoardBack = 120,
		NotAButton = 121,
		NotAGroup = 122,
		SetPicture = 123,
		SetLabel = 124,
		SetName = 125,
		SetSprite = 126,
		SetTarget = 127,	// Logical only
		QuickPicture = 128,
		CopyToQuickPicture = 129,
		QuickRecord = 130,
		SetQuickRecord = 131,
		ReadWithHighlighting = 132,
		RunMacro = 133,
		Comment = 134,
		SendInfrared = 135,
		SendX10 = 136,
		SendTash = 137,
		SendGewa = 138,
		EnqueueInfrared = 139,
		FlushInfraredQueue = 140,
		ClearInfraredQueue = 141,
		Hibernate = 142,
		Restart = 143,
		PrintBoard = 144,
		SetBrightness = 145,
		ResetStopwatch = 146,
		SetProperties = 147,
		LockBoard = 148,
		ReadVariables = 149,
		WriteVariable = 150,
		SetPosition = 151,
		WriteText = 152,
		Custom = 153,
		Limit = 154,    // NOT - insertable
	
		ReturnTrue = 180,			// pseudo-actions, not visible in builder, used in FIL's
		ReturnFalse = 181,			// return value for a test
		AnyQuickLabel = 200,        // For root macro or templates.
		AnyActiveLabel = 201,       // For root macro or templates.
		AnyPreview = 202,           // For root macro or templates.
		AnyNonPreview = 203,        // For root macro or templates.
		AnyRecordedSound = 204,     // For root macro or templates.
		AnyMovie = 205,             // For root macro or templates.
		AnyTextFile = 206,          // For root macro or templates.
		AnyNamedBoardChange = 207,  // For root macro or templates.
		AnySupplementalPictureAction = 208, // For root macro or templates.
        AnyName = 209,              // For root macro or templates.
        AnyQuickMode = 210          // For root macro or templates.
	}

	// Special values that identify options on a Titan board.
    public enum TitanBlockEnum
    {
        /// <summary>
        /// Implicit values follow Null 0 up to All 9. These numbers differ from the action codes:
        /// If is 3 here but 87 in TitanActionEnum.
        /// </summary>
        Null = 0,
        RandomWithoutOption,
        RandomWithOption,
        If,
        ElseIf,
        Else,
        AnyRandom,
        AnyIf,
        AnyConditional,
        All
    }


	#endregion
}
