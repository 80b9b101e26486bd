/*
 * Aggregates repeated occurrences of one WarningTypeEnum value: the constructor records the first
 * occurrence and its board path, and AddIncidence records each later one, counting every hit but
 * keeping each board path once. GetDescription joins the type's text from GetWarningText with a
 * count sentence chosen from WarningCount and BoardCount. GetLevel and IsMissingAction classify
 * the type by a fixed switch, with no use of the counts. All display text comes from
 * ConverterResources, and the count sentences are used as format strings with the counts and first
 * board path as arguments.
 */
using System;
using System.Collections.Generic;
using PelteMex.AtlasCore.TitanConverter;

namespace PelteMex.TitanConverter
{
	public class AtlasWarning
	{
		public WarningTypeEnum WarningType { get; set; }
		/// <summary>
		/// Board paths in the order first seen, without repeats; index 0 is the constructor's
		/// board, which the single-board messages in GetDescription print.
		/// </summary>
		public List<string> BoardPathList { get; set; } 
		/// <summary>
		/// Total incidences, including the first one counted by the constructor, so it is at least
		/// 1 unless reassigned through the public setter.
		/// </summary>
		public int WarningCount { get; set; }
		/// <summary>
		/// Derived from the list rather than stored, so it cannot drift from the paths actually
		/// recorded.
		/// </summary>
		public int BoardCount { get { return BoardPathList.Count; } }

		/// <summary>
		/// Starts the count at 1 because creating the object is itself the first incidence; later
		/// hits must go through AddIncidence rather than new instances.
		/// </summary>
		public AtlasWarning(WarningTypeEnum warningType, string boardName)
		{
			WarningType = warningType;
			WarningCount = 1;
			BoardPathList = new List<string>();
            BoardPathList.Add (boardName);
		}

		public string GetDescription()
		{
			string text;
			// The count check comes first, so a single incidence always uses the single-board
			// text. Example: two hits on "a.bm2" then one on "b.bm2" give WarningCount 3 and
			// BoardCount 2, falling to the last branch; three hits on "a.bm2" only give BoardCount
			// 1 and the second branch.
			if(WarningCount == 1)
			{
				text = string.Format(ConverterResources.SingleWarningSingleBoard, BoardPathList[0]);
			}
			else if(BoardCount == 1)
			{
				text = string.Format(ConverterResources.MultipleWarningSingleBoard, WarningCount, BoardPathList[0]);
			}
			else
			{
				text = string.Format(ConverterResources.MultipleWarningsMultipleBoards, WarningCount, BoardCount);
			}

			// Type text first, then two spaces, then the count sentence.
			return string.Format("{0}  {1}", GetWarningText(), text);
		}

		public string GetWarningText()
		{
			// Overwritten by every case, including the default, so the empty string is never
			// returned from here.
			string text = "";
			// Each case maps an enum member to the resource string of the same name; adding a new
			// enum member needs a case here or it falls to the default text.
			switch (WarningType)
			{
				case WarningTypeEnum.DefaultVariable:
					text = ConverterResources.DefaultVariable;
					break;
				case WarningTypeEnum.SystemVariable:
					text = ConverterResources.SystemVariable;
					break;
				case WarningTypeEnum.ButtonKey:
					text = ConverterResources.ButtonKey;
					break;
				case WarningTypeEnum.ShadowRoundedness:
					text = ConverterResources.ShadowRoundedness;
					break;
				case WarningTypeEnum.ShadowThickness:
					text = ConverterResources.ShadowThickness;
					break;
				case WarningTypeEnum.ShadowColor:
					text = ConverterResources.ShadowColor;
					break;
				case WarningTypeEnum.ShadowButton:
					text = ConverterResources.ShadowButton;
					break;
				case WarningTypeEnum.MessageFile:
					text = ConverterResources.MessageFile;
					break;
				case WarningTypeEnum.MessageDisplayLook:
					text = ConverterResources.MessageDisplayLook;
					break;
				case WarningTypeEnum.MessageDisplayFunction:
					text = ConverterResources.MessageDisplayFunction;
					break;
				case WarningTypeEnum.BadConditional:
					text = ConverterResources.BadConditional;
					break;
				case WarningTypeEnum.MissingAudio:
					text = ConverterResources.MissingAudio;
					break;
				case WarningTypeEnum.MissingVideo:
					text = ConverterResources.MissingVideo;
					break;
				case WarningTypeEnum.SetButtonXSaveChanges:
					text = ConverterResources.SetButtonXSaveChanges;
					break;
				case WarningTypeEnum.SetLabelLive:
					text = ConverterResources.SetLabelLive;
					break;
				case WarningTypeEnum.SetPictureData:
					text = ConverterResources.SetPictureData;
					break;
				case WarningTypeEnum.SetPictureOverlay:
					text = ConverterResources.SetPictureOverlay;
					break;
				case WarningTypeEnum.PictureButtonText:
					text = ConverterResources.PictureButtonText;
					break;
				case WarningTypeEnum.PictureButtonLook:
					text = ConverterResources.PictureButtonLook;
					break;
				case WarningTypeEnum.RemoterVariable:
					text = ConverterResources.RemoterVariable;
					break;
				case WarningTypeEnum.RemoterMacro:
					text = ConverterResources.RemoterMacro;
					break;
				case WarningTypeEnum.QuickTextAlignment:
					text = ConverterResources.QuickTextAlignment;
					break;
				case WarningTypeEnum.Prediction:
					text = ConverterResources.Prediction;
					break;
				case WarningTypeEnum.ScanSequence:
					text = ConverterResources.ScanSequence;
					break;
				case WarningTypeEnum.ScanWhereNext:
					text = ConverterResources.ScanWhereNext;
					break;
				case WarningTypeEnum.ScanPause:
					text = ConverterResources.ScanPause;
					break;
				case WarningTypeEnum.ScanUnselectable:
					text = ConverterResources.ScanUnselectable;
					break;
				case WarningTypeEnum.ScanAction:
					text = ConverterResources.ScanAction;
					break;
				case WarningTypeEnum.ScanOutOfSequence:
					text = ConverterResources.ScanOutOfSequence;
					break;
				case WarningTypeEnum.MovableSource:
					text = ConverterResources.MovableSource;
					break;
				case WarningTypeEnum.MovableSnapback:
					text = ConverterResources.MovableSnapback;
					break;
				case WarningTypeEnum.FormatMarker:
					text = ConverterResources.FormatMarker;
					break;
				case WarningTypeEnum.PreviewSpokenEmbedded:
					text = ConverterResources.PreviewSpokenEmbedded;
					break;
				case WarningTypeEnum.PreviewSound:
					text = ConverterResources.PreviewSound;
					break;
				case WarningTypeEnum.PreviewText:
					text = ConverterResources.PreviewText;
					break;
				case WarningTypeEnum.Infrared:
					text = ConverterResources.Infrared;
					break;
				case WarningTypeEnum.Shutdown:
					text = ConverterResources.Shutdown;
					break;
				case WarningTypeEnum.Hibernate:
					text = ConverterResources.Hibernate;
					break;
				case WarningTypeEnum.Restart:
					text = ConverterResources.Restart;
					break;
				case WarningTypeEnum.SetBrightness:
					text = ConverterResources.SetBrightness;
					break;
				case WarningTypeEnum.LockBoard:
					text = ConverterResources.LockBoard;
					break;
				case WarningTypeEnum.UseLoudSoftSettings:
					text = ConverterResources.UseLoudSoftSettings;
					break;
				case WarningTypeEnum.UserVoice:
					text = ConverterResources.UserVoice;
					break;
				case WarningTypeEnum.SpeakFile:
					text = ConverterResources.SpeakFile;
					break;
				case WarningTypeEnum.SpeakFileRandomMissing:
					text = ConverterResources.SpeakFileRandomMissing;
					break;
				case WarningTypeEnum.QuickTextSave:
					text = ConverterResources.QuickTextSave;
					break;
				case WarningTypeEnum.QuickRecord:
					text = ConverterResources.QuickRecord;
					break;
				case WarningTypeEnum.QuickPictureSave:
					text = ConverterResources.QuickPictureSave;
					break;
				case WarningTypeEnum.QuickPictureEverything:
					text = ConverterResources.QuickPictureEverything;
					break;
				case WarningTypeEnum.AccessMethod:
					text = ConverterResources.AccessMethod;
					break;
				case WarningTypeEnum.RestToggle:
					text = ConverterResources.RestToggle;
					break;
				case WarningTypeEnum.ReadWithHighlightingBoth:
					text = ConverterResources.ReadWithHighlightingBoth;
					break;
				case WarningTypeEnum.Stopwatch:
					text = ConverterResources.Stopwatch;
					break;
				case WarningTypeEnum.WriteText:
					text = ConverterResources.WriteText;
					break;
				case WarningTypeEnum.ReadWriteVariables:
					text = ConverterResources.ReadWriteVariables;
					break;
				case WarningTypeEnum.PauseSpeech:
					text = ConverterResources.PauseSpeech;
					break;
				case WarningTypeEnum.CancelSpeech:
					text = ConverterResources.CancelSpeech;
					break;
				case WarningTypeEnum.PreviewVolume:
					text = ConverterResources.PreviewVolume;
					break;
				case WarningTypeEnum.NormalVolume:
					text = ConverterResources.NormalVolume;
					break;
				case WarningTypeEnum.LaunchApplication:
					text = ConverterResources.LaunchApplication;
					break;
				case WarningTypeEnum.InvalidBoard:
					text = ConverterResources.InvalidBoard;
					break;
				case WarningTypeEnum.ButtonExport:
					text = ConverterResources.ButtonExport;
					break;
				// Unknown has its own resource, separate from the DefaultWarning fallback used for
				// unlisted values.
				case WarningTypeEnum.Unknown:
					text = ConverterResources.Unknown;
					break;
				// Reached by enum members without a case and by any integer cast to
				// WarningTypeEnum that matches no member.
				default:
					text = ConverterResources.DefaultWarning;
					break;
			}
			return text;
		}

		/// <summary>
		/// Returns a fixed number from 1 to 10 for the warning type; the counts and board paths
		/// play no part.
		/// </summary>
		public int GetLevel()
		{
			switch(WarningType)
			{
				case WarningTypeEnum.DefaultVariable:
					return 5;
				case WarningTypeEnum.SystemVariable:
					return 6;
				case WarningTypeEnum.ButtonKey:
					return 3;
				case WarningTypeEnum.ShadowRoundedness:
					return 3;
				case WarningTypeEnum.ShadowThickness:
					return 3;
				case WarningTypeEnum.ShadowColor:
					return 1;
				case WarningTypeEnum.ShadowButton:
					return 3;
				case WarningTypeEnum.MessageFile:
					return 2;
				case WarningTypeEnum.MessageDisplayLook:
					return 5;
				case WarningTypeEnum.MessageDisplayFunction:
					return 5;
				case WarningTypeEnum.BadConditional:
					// BadConditional is the only type mapped to 10, the largest value returned.
					return 10;
				case WarningTypeEnum.MissingAudio:
					return 7;
				case WarningTypeEnum.MissingVideo:
					return 7;
				case WarningTypeEnum.SetButtonXSaveChanges:
					return 6;
				case WarningTypeEnum.SetLabelLive:
					return 6;
				case WarningTypeEnum.SetPictureData:
					return 8;
				case WarningTypeEnum.SetPictureOverlay:
					return 6;
				case WarningTypeEnum.PictureButtonText:
					return 5;
				case WarningTypeEnum.PictureButtonLook:
					return 5;
				case WarningTypeEnum.RemoterVariable:
					return 9;
				case WarningTypeEnum.RemoterMacro:
					return 9;
				case WarningTypeEnum.QuickTextAlignment:
					return 2;
				case WarningTypeEnum.Prediction:
					return 3;
				case WarningTypeEnum.ScanSequence:
					return 8;
				case WarningTypeEnum.ScanWhereNext:
					return 8;
				case WarningTypeEnum.ScanPause:
					return 5;
				case WarningTypeEnum.ScanUnselectable:
					return 2;
				case WarningTypeEnum.ScanAction:
					return 5;
				case WarningTypeEnum.ScanOutOfSequence:
					return 3;
				case WarningTypeEnum.MovableSource:
					return 7;
				case WarningTypeEnum.MovableSnapback:
					return 6;
				case WarningTypeEnum.FormatMarker:
					return 4;
				case WarningTypeEnum.PreviewSpokenEmbedded:
					return 7;
				case WarningTypeEnum.PreviewSound:
					return 7;
				case WarningTypeEnum.PreviewText:
					return 7;
				case WarningTypeEnum.Infrared:
					return 5;
				case WarningTypeEnum.Shutdown:
					return 5;
				case WarningTypeEnum.Hibernate:
					return 5;
				case WarningTypeEnum.Restart:
					return 5;
				case WarningTypeEnum.SetBrightness:
					return 5;
				case WarningTypeEnum.LockBoard:
					return 5;
				case WarningTypeEnum.UseLoudSoftSettings:
					return 5;
				case WarningTypeEnum.UserVoice:
					return 5;
				case WarningTypeEnum.SpeakFile:
					return 5;
				case WarningTypeEnum.SpeakFileRandomMissing:
					return 6;
				case WarningTypeEnum.QuickTextSave:
					return 6;
				case WarningTypeEnum.QuickRecord:
					return 5;
				case WarningTypeEnum.QuickPictureSave:
					return 5;
				case WarningTypeEnum.QuickPictureEverything:
					return 6;
				case WarningTypeEnum.AccessMethod:
					return 5;
				case WarningTypeEnum.RestToggle:
					return 5;
				case WarningTypeEnum.ReadWithHighlightingBoth:
					return 4;
				case WarningTypeEnum.Stopwatch:
					return 7;
				case WarningTypeEnum.WriteText:
					return 8;
				case WarningTypeEnum.ReadWriteVariables:
					return 8;
				case WarningTypeEnum.PauseSpeech:
					return 8;
				case WarningTypeEnum.CancelSpeech:
					return 8;
				case WarningTypeEnum.PreviewVolume:
					return 4;
				case WarningTypeEnum.NormalVolume:
					return 6;
				case WarningTypeEnum.LaunchApplication:
					return 6;
				case WarningTypeEnum.InvalidBoard:
					return 9;
				case WarningTypeEnum.ButtonExport:
					return 9;
				case WarningTypeEnum.Unknown:
					return 9;
				// Unlisted types get 1, the same value as ShadowColor, so a caller cannot tell the
				// two apart by level alone.
				default:
					return 1;
			}
		}

		/// <summary>
		/// Returns true for a fixed set of 20 types; every other type, including
		/// SpeakFileRandomMissing, QuickTextSave, QuickPictureSave, QuickPictureEverything and
		/// ReadWithHighlightingBoth, returns false.
		/// </summary>
		public bool IsMissingAction()
		{
			switch(WarningType)
			{
				case WarningTypeEnum.Infrared:
				case WarningTypeEnum.Shutdown:
				case WarningTypeEnum.Hibernate:
				case WarningTypeEnum.Restart:
				case WarningTypeEnum.SetBrightness:
				case WarningTypeEnum.LockBoard:
				case WarningTypeEnum.UseLoudSoftSettings:
				case WarningTypeEnum.UserVoice:
				case WarningTypeEnum.SpeakFile:
				case WarningTypeEnum.QuickRecord:
				case WarningTypeEnum.AccessMethod:
				case WarningTypeEnum.RestToggle:
				case WarningTypeEnum.Stopwatch:
				case WarningTypeEnum.WriteText:
				case WarningTypeEnum.ReadWriteVariables:
				case WarningTypeEnum.PauseSpeech:
				case WarningTypeEnum.CancelSpeech:
				case WarningTypeEnum.PreviewVolume:
				case WarningTypeEnum.NormalVolume:
				case WarningTypeEnum.LaunchApplication:
					return true;
				default:
					return false;
			}
		}

		public void AddIncidence(string boardPath)
		{
			// Incremented on every call, even for a board already listed, so repeated hits on one
			// board raise WarningCount but not BoardCount.
			WarningCount++;
			// List.Contains uses ordinal, case-sensitive string equality, so "a.bm2" and "A.BM2"
			// count as two boards.
			if(!BoardPathList.Contains(boardPath))
			{
				BoardPathList.Add(boardPath);
			}
		}
	}
}
