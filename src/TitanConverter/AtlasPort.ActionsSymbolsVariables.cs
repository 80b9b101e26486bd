/*
 * Converts a Titan board's contents for Atlas. It matches actions by exact type or by type group,
 * turns metafile and bitmap items into symbol references or linked images, makes embedded links
 * for sound and movie files, and creates variables and macros in a project or page folder.
 * ExportMacros resets the shared block and refresh state for each macro and runs every action
 * through ExportAction, which dispatches to a family exporter and adjusts the output for an open
 * block; it then joins the lines into the script. FindEmbeddedVariables must run before
 * VariableEmbeddedInLabel, which reads the lowercase keys that FindEmbeddedVariables stores.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;

using AseCore = PelteMex.AseCore;
using PelteMex.AseCore.Ast;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.LWData;
using ProjectSys;

namespace PelteMex.TitanConverter
{
	public partial class AtlasPort
	{
        /// <summary>
        /// True when GetSpecificAction finds at least one match; a null list yields false because
        /// the lookup returns null for it.
        /// </summary>
        public bool HasSpecificAction(List<TitanAction> actionList, TitanActionEnum targetActionType)
        {
            return GetSpecificAction(actionList, targetActionType) != null;
        }

		/// <summary>
		/// Looks only in the macro's own ActionList; titanMacro itself must not be null, since its
		/// ActionList is read directly.
		/// </summary>
		public TitanAction GetSpecificAction(TitanMacro titanMacro, TitanActionEnum targetActionType)
		{
			return GetSpecificAction(titanMacro.ActionList, targetActionType);
		}

		public TitanAction GetSpecificAction(TitanButton titanButton, TitanActionEnum targetActionType)
		{
			return GetSpecificAction(titanButton.ActionList, targetActionType);
		}

		/// <summary>
		/// Returns the first action in list order that IsSpecificAction accepts, so for a group
		/// selector such as AnyMovie the earliest PlayMovie or PictureMovie wins. A null list or no
		/// match yields null.
		/// </summary>
		private TitanAction GetSpecificAction(List<TitanAction> actionList, TitanActionEnum targetActionType)
		{
			if (actionList == null)
				return null;

			foreach (TitanAction titanAction in actionList)
			{
				if (IsSpecificAction(titanAction, targetActionType))
					return titanAction;
			}
			return null;
		}

		/// <summary>
		/// Collects matches from every button the board enumerates first, then from every macro in
		/// MacroList, so button matches come before macro matches in the result.
		/// </summary>
		public List<TitanAction> GetSpecificActionList(TitanBoard titanBoard, TitanActionEnum targetActionType)
		{
			List<TitanAction> actionList = new List<TitanAction>();

			foreach (TitanButton titanButton in titanBoard)
			{
				actionList.AddRange(GetSpecificActionList(titanButton, targetActionType));
			}

			foreach (TitanMacro titanMacro in titanBoard.MacroList)
			{
				actionList.AddRange(GetSpecificActionList(titanMacro, targetActionType));
			}

			return actionList;
		}

		public List<TitanAction> GetSpecificActionList(TitanMacro titanMacro, TitanActionEnum targetActionType)
		{
			return GetSpecificActionList(titanMacro.ActionList, targetActionType);
		}

		public List<TitanAction> GetSpecificActionList(TitanButton titanButton, TitanActionEnum targetActionType)
		{
			return GetSpecificActionList(titanButton.ActionList, targetActionType);
		}

		/// <summary>
		/// Never returns null: a null list gives an empty list, so callers such as the board
		/// overload can AddRange the result without checks. Matches keep their order from the
		/// source list.
		/// </summary>
		public List<TitanAction> GetSpecificActionList(List<TitanAction> actionList, TitanActionEnum targetActionType)
		{
			List<TitanAction> targetTitanActionList = new List<TitanAction>();

			if (actionList == null)
			{
				return targetTitanActionList;
			}

			foreach (TitanAction titanAction in actionList)
			{
				if (IsSpecificAction(titanAction, targetActionType))
				{
					targetTitanActionList.Add(titanAction);
				}
			}

			return targetTitanActionList;
		}

		/// <summary>
		/// Performs either an exact type test or a group test. targetActionType values below 154
		/// name a single action type, while higher values act as group selectors that the switch
		/// expands into a set of concrete types. A group value with no case in the switch matches
		/// nothing.
		/// </summary>
		public bool IsSpecificAction(TitanAction titanAction, TitanActionEnum targetActionType)
		{
			if ((int)targetActionType < 154)
			{
				if (titanAction.ActionType == targetActionType)
					return true;
				else
					return false;
			}

			TitanActionEnum thisActionType = titanAction.ActionType;

			switch (targetActionType)
			{
				// QuickText belongs to this group but not to AnyActiveLabel below, so a QuickText
				// action matches AnyQuickLabel only.
				case TitanActionEnum.AnyQuickLabel:
					if (thisActionType == TitanActionEnum.QuickDay || thisActionType == TitanActionEnum.QuickDate ||
						thisActionType == TitanActionEnum.QuickTime || thisActionType == TitanActionEnum.QuickMessageFileName ||
						thisActionType == TitanActionEnum.QuickText)
					{
						return true;
					}
					break;

				case TitanActionEnum.AnyActiveLabel:
					if (thisActionType == TitanActionEnum.QuickDay || thisActionType == TitanActionEnum.QuickDate ||
						thisActionType == TitanActionEnum.QuickTime || thisActionType == TitanActionEnum.QuickMessageFileName)
					{
						return true;
					}
					break;

				case TitanActionEnum.AnyPreview:
					if (thisActionType == TitanActionEnum.PreviewSpoken || thisActionType == TitanActionEnum.PreviewSound ||
						thisActionType == TitanActionEnum.PreviewText)
					{
						return true;
					}
					break;

				// The inverse of AnyPreview: every action type other than the three preview types
				// matches, Unknown included.
				case TitanActionEnum.AnyNonPreview:
					if (thisActionType != TitanActionEnum.PreviewSpoken && thisActionType != TitanActionEnum.PreviewSound &&
						thisActionType != TitanActionEnum.PreviewText)
					{
						return true;
					}
					break;

				case TitanActionEnum.AnyRecordedSound:
					if (thisActionType == TitanActionEnum.PlaySound || thisActionType == TitanActionEnum.PreviewSound ||
						thisActionType == TitanActionEnum.PictureSound)
					{
						return true;
					}
					break;

				case TitanActionEnum.AnyMovie:
					if (thisActionType == TitanActionEnum.PlayMovie || thisActionType == TitanActionEnum.PictureMovie)
					{
						return true;
					}
					break;

				// Only SpeakFile actions whose Flags are exactly zero count; a SpeakFile with any
				// flag bit set is not treated as a text file here.
				case TitanActionEnum.AnyTextFile:
					if (thisActionType == TitanActionEnum.SpeakFile && 
						titanAction.Flags == 0)
					{
						return true;
					}
					break;

				case TitanActionEnum.AnyNamedBoardChange:
					if (thisActionType == TitanActionEnum.ChangeBoard || thisActionType == TitanActionEnum.PopUpBoard)
					{
						return true;
					}
					break;

				// PictureSound and PictureMovie also belong to AnyRecordedSound and AnyMovie, so
				// one action can satisfy several groups.
				case TitanActionEnum.AnySupplementalPictureAction:
					if (thisActionType == TitanActionEnum.PictureSpeech || thisActionType == TitanActionEnum.PictureSound ||
						thisActionType == TitanActionEnum.PictureMovie)
					{
						return true;
					}
					break;

				case TitanActionEnum.AnyQuickMode:
					if (thisActionType == TitanActionEnum.DisplayToQuickText || thisActionType == TitanActionEnum.QuickTextToDisplay ||
						thisActionType == TitanActionEnum.CopyToQuickPicture || thisActionType == TitanActionEnum.SetQuickRecord)
					{
						return true;
					}
					break;

				case TitanActionEnum.AnyName:
					if (thisActionType == TitanActionEnum.SetName || thisActionType == TitanActionEnum.SetSprite ||
						thisActionType == TitanActionEnum.SetTarget)
					{
						return true;
					}
					break;
			}

			// Reached when the action's type is outside the selected group, or when
			// targetActionType is a group value with no case above.
			return false;
		}

		/// <summary>
		/// Dispatches on the runtime type; any other item type, and a null item, yields null
		/// because both type checks fail.
		/// </summary>
		public string GetSymbolIdentifier(TitanItem graphicItem)
		{
			if (graphicItem is TitanMetafileItem)
				return GetSymbolIdentifier(graphicItem as TitanMetafileItem);
			if (graphicItem is TitanBitmapItem)
				return GetSymbolIdentifier(graphicItem as TitanBitmapItem);
			return null;
		}

		/// <summary>
		/// Yields null, a SYM: name or an IMAGE:ID= name, and writes the resolved ID back into
		/// titanMetafile.ID as a side effect. For an ID of 1234 that FindID keeps, the result is
		/// SYM:1234 when the language data has that symbol record and IMAGE:ID=1234 otherwise. An
		/// ID above 60000, or a FindID result of 0, gives null.
		/// </summary>
		public string GetSymbolIdentifier(TitanMetafileItem titanMetafile)
		{
			if (titanMetafile == null)
				return null;

			// if in range [60000,65535], symbol number is stored as 16bit 2's complement
			if (titanMetafile.ID > 60000)
				titanMetafile.ID = 0;
			else
				titanMetafile.ID = MetafileIdentifier.FindID(titanMetafile.Data, titanMetafile.ID);

			// Zero means no identifier was resolved, so no symbol or image name is built.
			if (titanMetafile.ID == 0)
				return null;
			
			string symbolName = string.Format("SYM:{0}", titanMetafile.ID);

			// A failed record lookup is only logged to the console; control falls through, and the
			// item is treated as a plain image rather than ending the conversion.
			try
			{
				if (LWData.LWDataManager.LanguageManager.HasSymbolRecord(symbolName))
					return symbolName;
			}
			catch (Exception)
			{
				Console.WriteLine("There was an issue determining if we have found the symbol or not.");
			}

            return string.Format("IMAGE:ID={0}", titanMetafile.ID);
		}

        /// <summary>
        /// Returns an embedded media link for a sound action. When the resolved source file does
        /// not exist, it records a MissingAudio warning and returns an empty string, so callers
        /// must handle an empty result.
        /// </summary>
        public string CreateSoundIdentifier(TitanAction titanAction, TitanBoard titanBoard)
        {
            string titanElement = titanAction.GetString();
            string sourcePath = GetSoundSourcePath(titanElement, titanBoard);
            if (!File.Exists(sourcePath))
            {
                AddWarning(WarningTypeEnum.MissingAudio, titanBoard);
                return "";
            }

            // A value such as Board\tHello.wav on board Main gives boardName Board, soundName
            // Hello.wav and the embedded name Main-Board-Hello.wav. With no tab, both parts are
            // the whole value, so Hello.wav becomes Main-Hello.wav-Hello.wav.
            string[] elements = titanElement.Split('\t'); // split apart the board path from the file name
            string boardName = elements[0];
            string soundName = (elements.Length > 1) ? elements[1] : elements[0];      // AV_ file case only contains the file name

            string embeddedSoundName = string.Format("{0}-{1}-{2}", titanBoard.Name, boardName, soundName);
            return LocalMediaManager.CreateEmbeddedLink(sourcePath, embeddedSoundName);
        }

        /// <summary>
        /// Same contract as CreateSoundIdentifier, but with a MissingVideo warning. The embedded
        /// name drops any directory part and the extension, so clip.avi on board Main becomes
        /// Main-clip.
        /// </summary>
        public string CreateVideoIdentifier(TitanAction titanAction, TitanBoard titanBoard)
        {
            string titanElement = titanAction.GetString();
            string sourcePath = GetMovieSourcePath(titanElement, titanBoard);
            if (!File.Exists(sourcePath))
            {
                AddWarning(WarningTypeEnum.MissingVideo, titanBoard);
                return "";
            }

            string movieName = string.Format("{0}-{1}", titanBoard.Name, Path.GetFileNameWithoutExtension(titanElement));
            return LocalMediaManager.CreateEmbeddedLink(sourcePath, movieName);
        }

        /// <summary>
        /// Always returns null, so CreateSymbolRef for a bitmap goes on to decode the bitmap and
        /// write it through CreateLinkedImage.
        /// </summary>
        public string GetSymbolIdentifier(TitanBitmapItem titanBitmap)
        {
            // in theory bitmap IDs are generated in SCS if the bitmap is transparent, but SCS doesn't have the ability
            // to change the transparency of a bitmap to match the window color. good thing too, because we can't use them.

            return null;
        }

        /// <summary>
        /// Passes no preloaded image, so the chosen overload decodes the item data itself and
        /// disposes what it decodes. Unknown item types and null give null.
        /// </summary>
        public SymbolReference CreateSymbolRef(TitanItem graphicItem)
        {
            if (graphicItem is TitanMetafileItem)
                return CreateSymbolRef(graphicItem as TitanMetafileItem, null);
            if (graphicItem is TitanBitmapItem)
                return CreateSymbolRef(graphicItem as TitanBitmapItem, null);
            return null;
        }

        /// <summary>
        /// A SYM: identifier returns a library symbol reference at once, without decoding anything.
        /// Otherwise the metafile is written as a linked image: an IMAGE: identifier passes its
        /// remainder, such as ID=1234, to CreateLinkedImageIfNecessary, while a null identifier
        /// creates a fresh linked image.
        /// </summary>
        public SymbolReference CreateSymbolRef(TitanMetafileItem metafileItem, Image metafile)
        {
            string staticID = GetSymbolIdentifier(metafileItem);

            if (!String.IsNullOrEmpty(staticID) && staticID.StartsWith("SYM:"))
                return new SymbolReference(staticID);

            // The caller keeps ownership of a passed-in metafile; only a metafile decoded here
            // from the item data is disposed below.
            Image metafileToWrite = metafile;
            if (metafileToWrite == null)
                metafileToWrite = MetafileHelper.GetMetafileFromData(metafileItem.Data);

            if (!String.IsNullOrEmpty(staticID) && staticID.StartsWith("IMAGE:"))
                staticID = LocalMediaManager.CreateLinkedImageIfNecessary(metafileToWrite, staticID.Substring("IMAGE:".Length));
            else
                staticID = LocalMediaManager.CreateLinkedImage(metafileToWrite, null);

            if (!Object.ReferenceEquals(metafileToWrite, metafile))
                metafileToWrite.Dispose();

            // no need for transform - metafiles are matched to button size and handle orientation correctly
            return new SymbolReference(staticID, 0, LocalMediaManager);
        }

        /// <summary>
        /// Works like the metafile overload, but can also make the item color transparent before
        /// writing. A damaged buffer that fails to decode falls back to a fixed symbol reference
        /// instead of throwing.
        /// </summary>
        public SymbolReference CreateSymbolRef(TitanBitmapItem bitmapItem, Bitmap bitmap)
        {
            string staticID = GetSymbolIdentifier(bitmapItem);

            if (!String.IsNullOrEmpty(staticID) && staticID.StartsWith("SYM:"))
                return new SymbolReference(staticID);

            // Some bitmaps (but not all, go figure!) have a corrupted header. If we run into
            // a best-effort situation, it's best to just give up and use some random
            // universal symbol rather than crash. :(
            MemoryStream bitmapStream = null;

            // A caller-supplied bitmap is used directly, so the MakeTransparent call below changes
            // the caller's bitmap too.
            Bitmap bitmapToWrite = bitmap;
            if (bitmapToWrite == null)
            {
                try
                {
                    // The stream stays open until the bitmap is disposed, because a GDI+ Bitmap
                    // built from a stream needs that stream for its whole lifetime.
                    bitmapStream = new MemoryStream(bitmapItem.GetBmpBuffer());
                    bitmapToWrite = new Bitmap(bitmapStream);
                }
                catch
                {
                    return new SymbolReference("SYM:2835"); // happy face :)
                }
            }

            // MakeTransparent is applied only when a sampled pixel matches the item color, so
            // bitmaps without that color are written unchanged.
            if (BitmapUsesTransparency(bitmapToWrite, ConvertColor(bitmapItem.ItemColor)))
            {
                bitmapToWrite.MakeTransparent(ConvertColor(bitmapItem.ItemColor));
            }

            if (!String.IsNullOrEmpty(staticID) && staticID.StartsWith("IMAGE:"))
                staticID = LocalMediaManager.CreateLinkedImageIfNecessary(bitmapToWrite, staticID.Substring("IMAGE:".Length));
            else
                staticID = LocalMediaManager.CreateLinkedImage(bitmapToWrite, null);

            // Disposes the bitmap and its stream only when they were created here; a
            // caller-supplied bitmap is left for the caller.
            if (!Object.ReferenceEquals(bitmapToWrite, bitmap))
            {
                bitmapToWrite.Dispose();
                if (bitmapStream != null)
                    bitmapStream.Dispose();
            }

            // no need for transform - bitmaps are matched to button size and handle orientation correctly
            return new SymbolReference(staticID, 0, LocalMediaManager);
        }

        public void ExportLocalVariables(TitanBoard titanBoard)
        {
        }

        /// <summary>
        /// Sets SnapbackMethod from the first movable button and checks every later movable button
        /// against it. A board with no movable buttons leaves NotApplicable. On the first
        /// disagreement, such as one button with SpriteSnapback followed by one without, a single
        /// MovableSnapback warning is added and the scan stops, leaving the first button's setting
        /// in place.
        /// </summary>
        public void AnalyzeMovableButtons(TitanBoard titanBoard)
        {
            // Reset for each board so that a previous board's result cannot carry over.
            SnapbackMethod = TitanSnapbackEnum.NotApplicable;

            foreach (TitanButton titanButton in titanBoard.ButtonList)
            {
                if (titanButton.IsMovable)
                {
                    if (SnapbackMethod == TitanSnapbackEnum.NotApplicable)
                    {
                        if (titanButton.HasFlag(TitanButtonFlag.SpriteSnapback))
                        {
                            SnapbackMethod = TitanSnapbackEnum.SnapbackOn;
                        }
                        else
                        {
                            SnapbackMethod = TitanSnapbackEnum.SnapbackOff;
                        }
                    }
                    else
                    {
                        TitanSnapbackEnum thisSnapbackMethod = TitanSnapbackEnum.SnapbackOff;
                        if (titanButton.HasFlag(TitanButtonFlag.SpriteSnapback))
                        {
                            thisSnapbackMethod = TitanSnapbackEnum.SnapbackOn;
                        }
                        if (thisSnapbackMethod != SnapbackMethod)
                        {
                            AddWarning(WarningTypeEnum.MovableSnapback, titanBoard);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive membership test against the keys stored by FindEmbeddedVariables for
        /// the board it last scanned. variable must not be null, because it is lowercased first.
        /// </summary>
        public bool VariableEmbeddedInLabel(string variable)
        {
            string cmptVariable = variable.ToLower();

            return EmbeddedVariableDictionary.ContainsKey(cmptVariable);
        }

        /// <summary>
        /// Rebuilds EmbeddedVariableDictionary from scratch for one board, gathering the variable
        /// names referenced in the text of every text item on every button that has items. Names
        /// are stored in lowercase, so Count and count collapse into one key, and a repeated name
        /// overwrites the same entry.
        /// </summary>
        public void FindEmbeddedVariables(TitanBoard titanBoard)
        {
            EmbeddedVariableDictionary.Clear();

            foreach (TitanButton titanButton in titanBoard)
            {
                if (!titanButton.HasItems)
                {
                    continue;
                }
                foreach (TitanItem titanItem in titanButton.ItemList)
                {
                    TitanTextItem titanTextItem = titanItem as TitanTextItem;
                    if (titanTextItem != null)
                    {
                        string elScript = titanTextItem.Text;
                        List<string> varList = GetVariableListFromEmbedded(elScript);

                        if (varList.Count != 0)
                        {
                            foreach (string variable in varList)
                            {
                                string cmptVariable = variable.ToLower();
                                EmbeddedVariableDictionary[cmptVariable] = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Global variables go into the project folder and local ones into the current page's
        /// record. Both go through ExportVariable, so an existing name in the target store is left
        /// untouched, and CurrentAtlasPage must be set before a local export.
        /// </summary>
        public void ExportGlobalVariable(string variable, string titanValue)
        {
            ExportVariable(TitanProject, variable, titanValue);
        }

        public void ExportLocalVariable(string variable, string titanValue)
        {
            ExportVariable(CurrentAtlasPage.PageRecord, variable, titanValue);
        }

        /// <summary>
        /// Creates a variable in the folder's store only if that store lacks the name, and appends
        /// it with OrderIndex equal to the current count. Its type comes from the Titan value: an
        /// empty value or one containing a brace gives Text with no initial value, a number such as
        /// 42 gives Number 42, and any other value, such as hello, gives Text with that value.
        /// </summary>
        public void ExportVariable(MpsFolder folder, string variable, string titanValue)
        {
            MpsVariableStore varStore = folder.VariableStore;

            // we don't want to create new variables if they already exist as global or page variables

            if (varStore.HasVariable(variable))
            {
                return;
            }

            // create new variable

            MpsVariable atlasVariable = new MpsVariable();

            atlasVariable.Name = variable;
            atlasVariable.OrderIndex = varStore.Count;

            // try to figure out what type of data it contains

            if (String.IsNullOrEmpty(titanValue) || titanValue.Contains("{"))
            {
                atlasVariable.Type = AseValueType.Text;
            }
            else if (IsNumber(titanValue))
            {
                atlasVariable.Type = AseValueType.Number;
                atlasVariable.InitialValue = new AseSingleVar(Convert.ToInt32(titanValue));
            }
            else
            {
                atlasVariable.Type = AseValueType.Text;
                atlasVariable.InitialValue = new AseSingleVar(titanValue);
            }

            // add it into atlas

            varStore.AddVariable(atlasVariable);
        }

        /// <summary>
        /// For a given UseGlobalMacros setting, exactly one of ExportGlobalMacros and
        /// ExportLocalMacros does any work. Calling both for a board therefore exports each macro
        /// once, either to the project or to the current page.
        /// </summary>
        public void ExportGlobalMacros(TitanBoard titanBoard)
        {
            if (!UseGlobalMacros)
                return; // ignore this function ... macros will be exported locally instead
            ExportMacros(titanBoard, TitanProject);
        }

		public void ExportLocalMacros(TitanBoard titanBoard)
		{
			if (UseGlobalMacros)
				return; // ignore this function ... macros have been exported globally instead
			ExportMacros(titanBoard, CurrentAtlasPage.PageRecord);
		}

		/// <summary>
		/// Builds one Atlas macro per Titan macro and adds it to parentFolder, or updates the
		/// existing macro of the same name. A board with no macros returns at once.
		/// </summary>
		public void ExportMacros(TitanBoard titanBoard, MpsFolder parentFolder)
		{
			bool useParameterizedMacros = false; // disable for now

			if (titanBoard.MacroCount == 0)
				return;

			foreach (TitanMacro titanMacro in titanBoard.MacroList)
			{
				string macroName = GetMacroName(titanMacro.Name, null, titanBoard);

                MpsMacro atlasMacro;
				if (useParameterizedMacros)
					atlasMacro = new MpsMacro(macroName, null, null, new string[] { "thisObject" });
				else
					atlasMacro = new MpsMacro(macroName, null, null);

				// Block and refresh state is shared across exports, so it is reset before each
				// macro's actions. Without this, an open block or a pending refresh from the
				// previous macro would leak into this one.
				RemoveBlocks();
				PrepareForActionProcessing();

				List<string> actionScriptList = new List<string>();
				foreach (TitanAction titanAction in titanMacro.ActionList)
				{
					// Macro actions have no button, so null is passed in its place. The whole
					// action list is passed on, and ExportAction hands it to the picture exporter.
					actionScriptList.AddRange(ExportAction(titanAction, titanMacro.ActionList, null, titanBoard));
				}

				if (NeedsVariableRefresh)
				{
					// long ago we expected to have system variables for boards, but that was never implemented
					// since we need to recompute the variable of any device name change, we're going to refresh
					// all variables at the conclusion of any macro that has device name or sprite name changes

					actionScriptList.Add("RefreshAllVariables()");
				}

				ClearBlock(TitanBlockEnum.All); // ensure any indents or blocks left open are closed

				// Lines are joined with CRLF; an entry that already holds a CRLF, such as the
				// ReturnFalse output, stays as more than one line.
				atlasMacro.Script = String.Join("\r\n", actionScriptList.ToArray());

				// An existing macro is rewritten only when its script text differs ordinally, so
				// re-exporting an unchanged macro triggers no recompilation. A new name is added
				// instead.
				MpsMacro existingMacro = parentFolder.GetMacro(macroName);
				if (existingMacro != null)
				{
					if (String.CompareOrdinal(existingMacro.Script, atlasMacro.Script) != 0)
					{
						existingMacro.Set(atlasMacro.Name, atlasMacro.Description, atlasMacro.Params);
						existingMacro.Script = atlasMacro.Script; // uses the attribute to automatically recompile
					}
				}
				else
				{
					parentFolder.AddMacro(atlasMacro);
				}
			}
		}

		/// <summary>
		/// Must run before a macro's actions are exported, so that RefreshAllVariables is appended
		/// only when NeedsVariableRefresh becomes true during that macro's own actions.
		/// </summary>
		public void PrepareForActionProcessing()
		{
			NeedsVariableRefresh = false;
		}

        public TitanComparisonTypeEnum GetComparisonType(TitanAction titanAction)
        {
            // bitwise AND mask against comparison flags, then shift down 8 bits to match enum values

            return (TitanComparisonTypeEnum)((titanAction.Flags & TitanAction.ComparisonTypeMask) >> TitanAction.ComparisonTypeShift);
        }

		/// <summary>
		/// Tests whether the bitmap contains transparencyColor by sampling pixels, so a color
		/// present only in pixels between samples is missed and false is returned. Indexed 4-bit
		/// and 8-bit bitmaps whose palette lacks the color return false before any pixel is read.
		/// </summary>
		public bool BitmapUsesTransparency(Bitmap bitmap, Color transparencyColor)
		{
			int pixelSampling;

			if (bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed ||
				bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format4bppIndexed)
			{	
				// poor performance loading pixel color data for some 8-bit bitmaps - if bitmap
				// color palette doesn't contain the transparency color, skip pixel by pixel search and exit early

				if (bitmap.Palette != null && bitmap.Palette.Entries != null)
				{
					bool hasTransparencyColor = false;

					foreach (Color color in bitmap.Palette.Entries)
					{
						if (color == transparencyColor)
						{
							hasTransparencyColor = true;
							break;
						}
					}

					if (!hasTransparencyColor)
					{
						return false;
					}
				}
			}

			// getting pixel data is SLOW. sample a subset of the bitmap for transparency.
			// this is acceptable because we simply need the Format32bppArgb flag, but we may miss panes :(
			// dividing height x width by 25k gives a proper stride for 150x167 bitmaps (most labels)

			pixelSampling = 3; 
			// The step starts at 3 in both directions, grows only when a step of 3 would still
			// sample more than 25000 pixels, and is never below 3. A 150 by 167 bitmap has 25050
			// pixels, and 25050 / 3 = 8350, so the step stays 3. A 640 by 480 bitmap has 307200
			// pixels, and 307200 / 3 = 102400, so the step becomes 307200 / 25000 = 12, giving 40
			// rows by 54 columns of samples.
			if ((bitmap.Height * bitmap.Width) / pixelSampling > 25000)
			{	
				pixelSampling = (bitmap.Height * bitmap.Width) / 25000;
			}

			// Rows advance down the height and columns across the width, and GetPixel takes the
			// column first. The first matching pixel returns true.
			for (int longSide = 0; longSide < bitmap.Height; longSide += pixelSampling)
			{
				for (int shortSide = 0; shortSide < bitmap.Width; shortSide += pixelSampling)
				{
					if (bitmap.GetPixel(shortSide, longSide) == transparencyColor)
					{
						return true;
					}
				}
			}

			return false;
		}

        /// <summary>
        /// Decodes the item's BMP buffer, counts its colors with the Bitmap overload, and disposes
        /// both bitmap and stream afterwards. A buffer that cannot be decoded throws from the
        /// Bitmap constructor to the caller.
        /// </summary>
        public int CountColors(TitanBitmapItem bitmapItem, int colorCountThreshold)
        {
            // Once count of different colors is greater than threshold, we no longer care to actually
            // count beyond the threshold, and exiting returns that count. This saves about 30-40 ms
            // for each entry over 2*threshold and allows large gallery grids to scan much quicker.

            MemoryStream bitmapStream = new MemoryStream(bitmapItem.GetBmpBuffer());
            Bitmap bitmap = new Bitmap(bitmapStream);

            int count = CountColors(bitmap, colorCountThreshold);

            bitmap.Dispose();
            bitmapStream.Dispose();

            return count;
        }

        /// <summary>
        /// Returns the palette size for any bitmap with a non-empty palette, whether or not every
        /// entry is used. Otherwise it counts distinct non-transparent colors among the sampled
        /// pixels and returns as soon as that count reaches colorCountThreshold; with a threshold
        /// of 16, the sixteenth new color returns 16. A threshold of 1 or less returns 1 at the
        /// first opaque pixel, and an all-transparent or empty bitmap returns 0.
        /// </summary>
        public int CountColors(Bitmap bitmap, int colorCountThreshold)
        {
            // GIF maintains palette separately, enabling use of resolution, but otherwise we must count colors
            if (bitmap.Palette != null && bitmap.Palette.Entries != null && bitmap.Palette.Entries.Length > 0)
            {
                return bitmap.Palette.Entries.Length;
            }

            Dictionary<Color, int> colors = new Dictionary<Color, int> ();
            int count = 0;
            int stride = 2;	// sampling stride, 2 allows sampling every 4 pixels in 2D, reducing analyzed 
                            // colors by as much as 75% at expense of incorrectly reporting colors

            for (int y = 0; y < bitmap.Height; y += stride)
            {	
                for (int x = 0; x < bitmap.Width; x += stride)
                {
                    // use GDI+ (softw rendering) to get color of each pixel
                    Color pixel = bitmap.GetPixel (x, y);

                    // If pixel alpha = 0, pixel is transparent
                    if (pixel.A == 0)
                        continue;

                    // If pixel is not transparent, store unique color in dictionary with total count
                    if (colors.TryGetValue (pixel, out count))
                    {   
                        count++;
                        colors [pixel] = count;
                    }
                    else
                    {   
                        colors.Add (pixel, 1);
                        if (colors.Count >= colorCountThreshold)
                        {
                            return colors.Count;
                        }
                    }
                }
            }

            return colors.Count;
        }

        /// <summary>
        /// Turns one Titan action into zero or more script lines by dispatching on its type to the
        /// exporter for that family. Unknown and the three preview types produce no lines, Custom
        /// emits its stored text verbatim, ReturnTrue emits RETURN, and ReturnFalse emits
        /// CancelDragDrop() and RETURN as one entry. A type with no case throws, so every new enum
        /// member needs a case here.
        /// </summary>
        public List<string> ExportAction(TitanAction titanAction, List<TitanAction> titanActionList, TitanButton titanButton, TitanBoard titanBoard)
        {
            // Holds the single literal entry for cases that use no exporter; it is appended after
            // the switch.
            string preCommentString = null;
            List<string> actionScriptList = new List<string>();

            switch (titanAction.ActionType)
            {
                case TitanActionEnum.Speak:
                case TitanActionEnum.PauseSpeech:
                case TitanActionEnum.CancelSpeech:
                case TitanActionEnum.SpeakFile:
                case TitanActionEnum.ReadWithHighlighting:
                    actionScriptList = ExportActionSpeech(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.Type:
                case TitanActionEnum.WriteText:
                    actionScriptList = ExportActionInsert(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.ChangeBoard:
                case TitanActionEnum.Return:
                case TitanActionEnum.SetBookmark:
                case TitanActionEnum.ReturnToBookmark:
                case TitanActionEnum.PopUpBoard:
                case TitanActionEnum.ChangeBoardForward:
                case TitanActionEnum.ChangeBoardBack:
                    actionScriptList = ExportActionNavigation(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.Cut:
                case TitanActionEnum.Copy:
                case TitanActionEnum.Paste:
                case TitanActionEnum.Delete:
                case TitanActionEnum.Clear:
                case TitanActionEnum.SelectAll:
                case TitanActionEnum.SayMessageDisplay:
                case TitanActionEnum.PrintMessageDisplay:
                case TitanActionEnum.MoveUp:
                case TitanActionEnum.MoveDown:
                case TitanActionEnum.ScrollUp:
                case TitanActionEnum.ScrollDown:
                case TitanActionEnum.LeftChar:
                case TitanActionEnum.LeftWord:
                case TitanActionEnum.LeftSentence:
                case TitanActionEnum.LeftReturn:
                case TitanActionEnum.LeftBegin:
                case TitanActionEnum.RightChar:
                case TitanActionEnum.RightWord:
                case TitanActionEnum.RightSentence:
                case TitanActionEnum.RightReturn:
                case TitanActionEnum.RightEnd:
                case TitanActionEnum.SelectLeftChar:
                case TitanActionEnum.SelectLeftWord:
                case TitanActionEnum.SelectLeftSentence:
                case TitanActionEnum.SelectLeftReturn:
                case TitanActionEnum.SelectLeftBegin:
                case TitanActionEnum.SelectRightChar:
                case TitanActionEnum.SelectRightWord:
                case TitanActionEnum.SelectRightSentence:
                case TitanActionEnum.SelectRightReturn:
                case TitanActionEnum.SelectRightEnd:
                case TitanActionEnum.RetractLeftChar:
                case TitanActionEnum.RetractLeftWord:
                case TitanActionEnum.RetractLeftSentence:
                case TitanActionEnum.RetractLeftReturn:
                case TitanActionEnum.RetractRightChar:
                case TitanActionEnum.RetractRightWord:
                case TitanActionEnum.RetractRightSentence:
                case TitanActionEnum.RetractRightReturn:
                case TitanActionEnum.SaySelection:
                case TitanActionEnum.RemoveLast:
                    actionScriptList = ExportActionMessageDisplay(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.PlaySound:
                case TitanActionEnum.PlayMovie:
                    actionScriptList = ExportActionMedia(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.SendInfrared:
                case TitanActionEnum.SendX10:
                case TitanActionEnum.SendTash:
                case TitanActionEnum.SendGewa:
                case TitanActionEnum.EnqueueInfrared:
                case TitanActionEnum.FlushInfraredQueue:
                case TitanActionEnum.ClearInfraredQueue:
                    actionScriptList = ExportActionInfrared(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.AssignVariable:
                case TitanActionEnum.AssignFromDisplay:
                case TitanActionEnum.SpeakVariable:
                case TitanActionEnum.DisplayVariable:
                case TitanActionEnum.Delay:
                case TitanActionEnum.AdjustVariable:
                case TitanActionEnum.RunMacro:
                case TitanActionEnum.Comment:
                case TitanActionEnum.ReadVariables:
                case TitanActionEnum.WriteVariable:
                    actionScriptList = ExportActionProgramming(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.Random:
                case TitanActionEnum.EndRandom:
                case TitanActionEnum.If:
                case TitanActionEnum.ElseIf:
                case TitanActionEnum.EndIf:
                case TitanActionEnum.Otherwise:
                    actionScriptList = ExportActionBlock(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.CapsNext:
                case TitanActionEnum.CapsOn:
                case TitanActionEnum.CapsOff:
                case TitanActionEnum.NormalVolumeUp:
                case TitanActionEnum.NormalVolumeDown:
                case TitanActionEnum.AccessMethod:
                case TitanActionEnum.RestToggle:
                case TitanActionEnum.PredictionToggle:
                case TitanActionEnum.ExpandAbbreviation:
                case TitanActionEnum.ShortcutSetting:
                case TitanActionEnum.PreviewVolumeUp:
                case TitanActionEnum.PreviewVolumeDown:
                case TitanActionEnum.Voice1:
                case TitanActionEnum.Voice2:
                case TitanActionEnum.Voice3:
                case TitanActionEnum.Voice4:
                case TitanActionEnum.UseLoudSettings:
                case TitanActionEnum.UseSoftSettings:
                case TitanActionEnum.ResetStopwatch:
                case TitanActionEnum.LockBoard:
                    actionScriptList = ExportActionSettings(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.Quit:
                case TitanActionEnum.Shutdown:
                case TitanActionEnum.LaunchApplication:
                case TitanActionEnum.Design:
                case TitanActionEnum.Hibernate:
                case TitanActionEnum.Restart:
                case TitanActionEnum.PrintBoard:
                case TitanActionEnum.SetBrightness:
                    actionScriptList = ExportActionSystem(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.DisplayToQuickText:
                case TitanActionEnum.QuickTextToDisplay:
                case TitanActionEnum.QuickText:
                case TitanActionEnum.QuickSpeak:
                case TitanActionEnum.QuickDay:
                case TitanActionEnum.QuickDate:
                case TitanActionEnum.QuickTime:
                case TitanActionEnum.QuickMessageFileName:
                case TitanActionEnum.VariableToQuickText:
                case TitanActionEnum.ButtonSpeak:
                case TitanActionEnum.ButtonDisplay:
                case TitanActionEnum.QuickType:
                case TitanActionEnum.QuickPicture:
                case TitanActionEnum.CopyToQuickPicture:
                case TitanActionEnum.QuickRecord:
                case TitanActionEnum.SetQuickRecord:
                    actionScriptList = ExportActionQuick(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.Picture:
                case TitanActionEnum.PictureSpeech:
                case TitanActionEnum.PictureSound:
                case TitanActionEnum.PictureMovie:
                    // Only picture actions receive the surrounding action list; the other
                    // exporters see the action alone.
                    actionScriptList = ExportActionPicture(titanAction, titanActionList, titanButton, titanBoard);
                    break;

                case TitanActionEnum.SetPicture:
                case TitanActionEnum.SetLabel:
                case TitanActionEnum.SetProperties:
                case TitanActionEnum.SetPosition:
                    actionScriptList = ExportActionSet(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.OpenMessageFile:
                case TitanActionEnum.SaveMessageFile:
                case TitanActionEnum.SaveMessageFileAs:
                case TitanActionEnum.DeleteMessageFile:
                case TitanActionEnum.OK:
                case TitanActionEnum.Cancel:
                case TitanActionEnum.NextFiles:
                case TitanActionEnum.PrevFiles:
                case TitanActionEnum.NewMessageFile:
                    actionScriptList = ExportActionMessageFile(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.X10:
                case TitanActionEnum.Animate:
                case TitanActionEnum.NotAButton:
                case TitanActionEnum.NotAGroup:
                case TitanActionEnum.SetName:
                case TitanActionEnum.SetSprite:
                case TitanActionEnum.SetTarget:
                    actionScriptList = ExportActionLegacy(titanAction, titanButton, titanBoard);
                    break;

                case TitanActionEnum.Unknown:
                case TitanActionEnum.PreviewText:
                case TitanActionEnum.PreviewSpoken:
                case TitanActionEnum.PreviewSound:
                    break;

                case TitanActionEnum.Custom: // this is for atlas macro support within titan buttons
                    preCommentString = titanAction.GetString();
                    break;

                case TitanActionEnum.ReturnTrue:
                    preCommentString = "RETURN";
                    break;

                case TitanActionEnum.ReturnFalse:
                    preCommentString = "CancelDragDrop()\r\nRETURN";
                    break;

                default:
                    throw new Exception("Unknown action: " + titanAction.ActionType);
            }

			if (preCommentString != null)
				actionScriptList.Add(preCommentString);

            // Post-processing for actions inside a block that InDangerousBlock reports. When an
            // action produces more than one entry and no option block is active, the top block is
            // replaced by RandomWithOption; then, while InOptionBlock holds, OPTION is put ahead
            // of the action's lines. An action that produces nothing is left out entirely, and
            // ReturnFalse counts as one entry despite its embedded line break.
            if (actionScriptList.Count > 0 && InDangerousBlock)
            {
                if (actionScriptList.Count > 1 && !InOptionBlock)
                {
                    PopBlock();   // replace RandomWithOption with RandomWithOption|UseOption
                    PushBlock(TitanBlockEnum.RandomWithOption);
                }
                if (InOptionBlock)
                {
                    actionScriptList.Insert(0, "OPTION");
                }
            }
			return actionScriptList;
		}
	}
}
