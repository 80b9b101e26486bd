using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.TitanConverter
{
  /// <summary>
  /// Exports Titan objects to an Atlas file.
  /// </summary>
  public partial class AtlasPort
  {
    #region Public Methods

    /// <summary>
    /// Positions bounding box on Atlas objects.
    /// </summary>
    /// <param name="titanItem">Object with bounding box to map onto Atlas atom.</param>
    public void ExportItemRegion(TitanItem titanItem, TitanButton parentButton)
    {
      Rectangle titanRect = titanItem.ViewBoundingBox;

      // Ensure that rect is not negative
      if ((titanRect.Width < 0) || (titanRect.Height < 0))
      {
        int titanLeft = titanRect.X;
        int titanTop = titanRect.Y;
        int titanWidth = titanRect.Width;
        if (titanWidth < 0)
        {
          titanLeft += titanWidth;
          titanWidth = -titanWidth;
        }
        int titanHeight = titanRect.Height;
        if (titanHeight < 0)
        {
          titanTop += titanHeight;
          titanHeight = -titanHeight;
        }
        titanRect = new Rectangle(titanLeft, titanTop, titanWidth, titanHeight);
      }

      if (parentButton != null)
      {
        int scanRectLeft = 0, scanRectTop = 0;
        if (CurrentAtlasButton != null)
        {
          scanRectLeft = CurrentAtlasButton.ClientRect.Left;
          scanRectTop = CurrentAtlasButton.ClientRect.Top;
        }

        int atlasLeft = titanRect.Left - parentButton.ViewBoundingBox.Left - scanRectLeft;
        int atlasTop = titanRect.Top - parentButton.ViewBoundingBox.Top - scanRectTop;
        CurrentAtlasAtom.BoundingBox = new Rectangle(atlasLeft, atlasTop, titanRect.Width, titanRect.Height);
      }
      else
      {
        CurrentAtlasAtom.BoundingBox = titanRect;
      }
    }

    /// <summary>
    /// Convert a Titan color (actually uint) to an Atlas Color.
    /// </summary>
    /// <param name="titanColor">Titan color value.</param>
    /// <returns>Atlas color.</returns>
    public Color ConvertColor(uint titanColor)
    {
      // The alpha byte is always forced to 0xff, so a Titan colour always comes out fully opaque.
      // For example, 0x00336699 becomes ARGB ff,33,66,99.
      return Color.FromArgb((int)titanColor | unchecked((int)0xff000000));
    }

    /// <summary>
    /// Convert a dimension value such as width or height from Titan to Atlas (apply scale).
    /// </summary>
    public int ConvertDimension(int titanDimension)
    {
      double result = Scale * titanDimension;
      return (int)result;
    }

    /// <summary>
    /// Convert a line thickness from Titan to Atlas (apply scale, and round 
    /// odd numbers down, since those will mean tiny dotted lines in Atlas).
    /// </summary>
    /// <param name="titanThickness">Titan thickness to convert.</param>
    /// <returns>Atlas thickness.</returns>
    public int ConvertThickness(int titanThickness)
    {
      // Only positive odd values are rounded down here, because -3 % 2 is -1 in C#. For example, 3
      // becomes 2, and it then scales to 1 when Scale is 0.5.
      if (titanThickness % 2 == 1)
        titanThickness--;

      int atlasThickness = ConvertDimension(titanThickness);
      // A nonzero even thickness that scales down to 0 is raised to 1, so a visible border is
      // never lost. A Titan thickness of 1 is first reduced to 0 and so stays 0.
      if ((atlasThickness == 0) && (titanThickness != 0))
        atlasThickness = 1;

      return atlasThickness;
    }

    /// <summary>
    /// Export the graphics style of a Titan button to Atlas.
    /// </summary>
    /// <param name="titanButton">Titan button to export.</param>
    public void ExportButtonGraphics(TitanButton titanButton,
      TitanBoard titanBoard)
    {
      if (titanButton.IsTransparent)
      {
        CurrentAtlasButton.BgColor = Color.Transparent;
      }
      else
      {
        CurrentAtlasButton.BgColor = ConvertColor(titanButton.BodyColor);
      }

      bool isShadowedInAtlas = IsShadowedInAtlas(titanButton,
        titanBoard, false);

      if (!isShadowedInAtlas)
      {
        CurrentAtlasButton.BorderColor = ConvertColor(titanButton.BorderColor);
      }

      // Atlas does not support dash-dots, but it will convert
      // a square dash to a dotted line.
      if ((titanButton.Thickness % 2) == 1)
      {
        CurrentAtlasButton.BorderStyle = ThemeLineStyle.SquareDash;
      }

      if (!isShadowedInAtlas)
      {
        int atlasThickness = ConvertThickness(titanButton.Thickness);
        CurrentAtlasButton.BorderWidth = atlasThickness;

        // A zero width is represented as a 1-pixel transparent border rather than a width of 0.
        if (atlasThickness == 0)
        {
          CurrentAtlasButton.BorderColor = Color.Transparent;
          CurrentAtlasButton.BorderWidth = 1;
        }
      }
    }

    /// <summary>
    /// Determines if the SPB button shadows will appear in Atlas.
    /// </summary>
    /// <param name="titanButton">Button to check for shadows.</param>
    /// <param name="titanBoard">Board containing the button.</param>
    /// <param name="addWarnings">Add warnings about shadow text.</param>
    /// <returns>Is the SPB button shadowed?</returns>
    public bool IsShadowedInAtlas(TitanButton titanButton,
      TitanBoard titanBoard, bool addWarnings)
    {
      // Warnings are recorded only when addWarnings is true. ExportButtonStyle passes true and
      // ExportButtonGraphics passes false, so each board gets its shadow warnings only once.
      if (titanButton.IsShadowed == false) return false;

      // Check for 3D shadowed buttons with rounded corners (not supported 
      // in Atlas).
      if (titanButton.Corner != 0)
      {
        if (addWarnings)
          AddWarning(WarningTypeEnum.ShadowRoundedness, titanBoard);
        return false;
      }

      // Check for 3D shadowed buttons with light gray shadows.  
      // (These will most likely result from a translation error.)
      int buttonShorterSide;
      // The shorter side is a tenth of the bounding box. For example, a 20000x12000 box gives
      // min(2000,1200)=1200, and a thickness of 300 then gives a shadow size of 900, which is
      // within the 1500 limit.
      int buttonWidthTen = titanButton.BoundingBox.Width / 10;
      int buttonHeightTen = titanButton.BoundingBox.Height / 10;
      if (buttonWidthTen < buttonHeightTen)
      {
        buttonShorterSide = buttonWidthTen;
      }
      else
      {
        buttonShorterSide = buttonHeightTen;
      }

      int shadowSize = buttonShorterSide - titanButton.Thickness;
      if (shadowSize < 0) shadowSize = -shadowSize;

      // A shadow size above 1500 is taken as a bad translation, so the button is treated as not
      // shadowed.
      if (shadowSize > 1500)
      {
        if (addWarnings)
          AddWarning(WarningTypeEnum.ShadowThickness, titanBoard);
        return false;
      }

      if (addWarnings)
        AddWarning(WarningTypeEnum.ShadowColor, titanBoard);

      return true;
    }

    /// <summary>
    /// Export the button style from Titan to Atlas.
    /// </summary>
    /// <param name="titanButton">Titan button to export.</param>
    public void ExportButtonStyle(TitanButton titanButton,
      TitanBoard titanBoard)
    {
      if (titanButton.IsFreeform)
      {
        FreeformButton freeformButton = CurrentAtlasButton as FreeformButton;
        if (freeformButton == null)
          throw new Exception("Trouble interpreting freeform button in ExportButtonStyle()");

        // The last Titan vertex is dropped, so VertexCount must be at least 1. Vertices are made
        // relative to the bounding box size, so a zero width or height gives infinity or NaN.
        PointF[] vertexArray = new PointF[titanButton.VertexCount - 1];
        byte[] typeArray = new byte[titanButton.VertexCount - 1];

        for (int v = 0; v < titanButton.VertexCount - 1; v++)
        {
          PointF point = new PointF();
          point.X = titanButton.Vertices[v].X /
              (float)titanButton.BoundingBox.Width;
          point.Y = titanButton.Vertices[v].Y /
              (float)titanButton.BoundingBox.Height;
          vertexArray[v] = point;

          // The first point is marked 0x80 and every later point 0x81.
          if (v == 0)
            typeArray[v] = 0x80;
          else
            typeArray[v] = 0x81;
        }

        VertexArray va = new VertexArray();
        va.SetArray(vertexArray, typeArray);
        freeformButton.SetVerticies(va);
      }
      else if (titanButton.IsHotspot == true)
      {
        // Hotspot buttons keep whatever shape they already have.
        return;
      }
      else if (IsShadowedInAtlas(titanButton, titanBoard, true))
      {
        CurrentAtlasButton.Shape = ShapeType.RectangleChiseledEdge;
      }
      else
      {
        // A negative Corner means a circle. Positive values are banded by the thresholds 15300,
        // 20800 and 52000, for example 18000 maps to RoundedRect2.
        if (titanButton.Corner < 0)
        {
          CurrentAtlasButton.Shape = ShapeType.Circle;
        }
        else if (titanButton.Corner == 0)
        {
          CurrentAtlasButton.Shape = ShapeType.Rectangle;
        }
        else if (titanButton.Corner <= 15300)
        {
          CurrentAtlasButton.Shape = ShapeType.RoundedRect1;
        }
        else if (titanButton.Corner <= 20800)
        {
          CurrentAtlasButton.Shape = ShapeType.RoundedRect2;
        }
        else if (titanButton.Corner <= 52000)
        {
          CurrentAtlasButton.Shape = ShapeType.RoundedRect3;
        }
        else
        {
          CurrentAtlasButton.Shape = ShapeType.RoundedRect4;
        }
      }
    }

    /// <summary>
    /// Add a warning to the warning list.
    /// </summary>
    /// <param name="warningType">Type of warning to add.</param>
    /// <param name="titanBoard">Board that originated the warning.</param>
    public void AddWarning(WarningTypeEnum warningType, TitanBoard titanBoard)
    {
      string boardPath = "Unknown";
      if (titanBoard != null)
        boardPath = titanBoard.FullPath;
      AddWarning(warningType, boardPath);
    }

    /// <summary>
    /// Add a warning to the warning list.
    /// </summary>
    /// <param name="warningType">Type of warning to add.</param>
    /// <param name="boardPath">Path to board that originated the warning.</param>
    public void AddWarning(WarningTypeEnum warningType, string boardPath)
    {
      // A null or empty path is recorded as "Unknown", the same placeholder the TitanBoard
      // overload uses for a null board.
      if (string.IsNullOrEmpty(boardPath)) boardPath = "Unknown";

      // There is one AtlasWarning per warning type. A repeated type adds another board path to the
      // existing entry instead of adding a new entry.
      foreach (AtlasWarning warning in WarningList)
      {
        if (warning.WarningType == warningType)
        {
          warning.AddIncidence(boardPath);
          return;
        }
      }

      AtlasWarning newWarning = new AtlasWarning(warningType, boardPath);
      WarningList.Add(newWarning);
    }

    /// <summary>
    /// Gather all warnings pertaining to particular board in the conversion process.
    /// </summary>
    /// <param name="boardPath">Path to board being converted.</param>
    public List<AtlasWarning> GetBoardWarningList(string boardPath)
    {
      List<AtlasWarning> boardWarningList = new List<AtlasWarning>();

      foreach (AtlasWarning warning in WarningList)
        if (warning.BoardPathList.Contains(boardPath))
          boardWarningList.Add(warning);

      return boardWarningList;
    }

    /// <summary>
    /// Get the warnings at or above the specified level.
    /// </summary>
    /// <param name="level">Level of warning.</param>
    /// <returns>Count of warnings meeting criteria.</returns>
    public int GetWarningCount(int level)
    {
      int count = 0;

      foreach (AtlasWarning warning in WarningList)
        if (warning.GetLevel() >= level)
          count++;

      return count;
    }

    /// <summary>
    /// Export the scanning options associated with a button to Atlas.
    /// </summary>
    /// <param name="titanButton">Button to export.</param>
    public void ExportButtonScan(TitanButton titanButton, TitanBoard titanBoard)
    {
      bool isUnselectable = titanButton.IsUnselectable;

      if (CurrentAtlasAtom == null) return;

      if (titanButton.InCustomSequence)
      {
        // A sequence number of 0 inside a custom sequence can't be expressed, so only a warning is
        // recorded.
        if (titanButton.Sequence == 0)
          AddWarning(WarningTypeEnum.ScanOutOfSequence, titanBoard);
        else
        {
          // The inner null check repeats the early return above. Unselectable buttons in a custom
          // sequence keep their default scan order.
          if ((!isUnselectable) && (CurrentAtlasAtom != null))
            CurrentAtlasAtom.ScanOrder = titanButton.Sequence;
        }
      }
      if (titanButton.StopScanType != TitanStopScanType.None)
      {
        AddWarning(WarningTypeEnum.ScanPause, titanBoard);
      }
      if (titanButton.WhereNextButton != null)
      {
        AddWarning(WarningTypeEnum.ScanWhereNext, titanBoard);
      }
      if (titanButton.IsParent)
      {
        List<TitanAction> scanActionList = GetSpecificActionList(titanButton, TitanActionEnum.AnyPreview);
        // Any actions beyond the preview actions on a parent button can't be carried over to
        // scanning, so a warning is raised.
        int remainingActionCount = titanButton.ActionCount - scanActionList.Count;

        if (remainingActionCount > 0)
          AddWarning(WarningTypeEnum.ScanAction, titanBoard);
      }
    }

    /// <summary>
    /// Export the status display.
    /// </summary>
    /// <param name="titanButton">Button with the status display to export.</param>
    public void ExportButtonStatus(TitanButton titanButton, TitanBoard titanBoard)
    {
      if (titanButton.Status == null)
        return;

      ExportFont(titanButton.Status.Font);
    }

    /// <summary>
    /// Export SPB preview actions to Atlas format.
    /// </summary>
    /// <param name="titanButton">Button to export.</param>
    /// <param name="titanBoard">Board the button came from.</param>
    public void ExportButtonPreview(TitanButton titanButton, TitanBoard titanBoard)
    {
      string atlasScript;
      string rightBrace;

      TitanAction previewAction = GetSpecificAction(titanButton, TitanActionEnum.AnyPreview);

      // On boards with a preview display, a highlighted button that has no text preview clears
      // "preview_button". Otherwise the previous button's preview text would stay visible.
      if (titanBoard.HasPreviewDisplay == true)
      {
        if ((previewAction == null) ||
            (previewAction.ActionType != TitanActionEnum.PreviewText))
        {
          rightBrace = string.Format("if isHighLight\nSetText(\"preview_button\", \"\")\nend");
          ImportSimpleScript(CurrentAtlasAtom, ScriptEventType.Highlighted,
            rightBrace);
        }
      }

      if (previewAction == null) return;

      switch (previewAction.ActionType)
      {
        case TitanActionEnum.PreviewSpoken:
          string textToSpeak = GetIndicatedText(previewAction, titanButton);
          // Text that contains variables has to be spoken through a script expression. Plain text
          // goes into AudioCue instead.
          if (ContainsVariable(textToSpeak) == true)
          {
            textToSpeak =
              ConvertEmbeddedToExpression(textToSpeak, titanButton,
                titanBoard);
            rightBrace = string.Format("if isHighLight\nSpeakText({0})\nend",
              ConvertReturnsToMarkup(textToSpeak, true));
            ImportSimpleScript(CurrentAtlasAtom, ScriptEventType.Highlighted,
              rightBrace);
          }
          else
          {
            // This conversion doesn't actually work at present, since Atlas
            // doesn't permit inserting material containing returns and tabs.
            textToSpeak = ConvertEmbeddedToEmbedded(textToSpeak,
              titanButton, titanBoard);
            CurrentAtlasButton.AudioCue = textToSpeak;
          }
          break;

        case TitanActionEnum.PreviewSound:
          string soundIdentifier =
            CreateSoundIdentifier(previewAction, titanBoard);
          rightBrace = string.Format("if isHighLight\nPlaySound(\"{0}\")\nend",
            soundIdentifier);
          ImportSimpleScript(CurrentAtlasAtom, ScriptEventType.Highlighted,
            rightBrace);
          break;

        case TitanActionEnum.PreviewText:
          if (titanBoard.HasPreviewDisplay == true)
          {
            string textToDisplay = GetIndicatedText(previewAction, titanButton);
            textToDisplay = ConvertEmbeddedToAction(textToDisplay, titanButton, titanBoard);
            rightBrace = string.Format("if isHighLight\nSetText(\"preview_button\", {0})\nend",
              textToDisplay);
            ImportSimpleScript(CurrentAtlasAtom, ScriptEventType.Highlighted,
              rightBrace);
          }
          break;
      }
    }

    /// <summary>
    /// Get the Atlas page identifier for a given Titan board.  Use the
    /// folder from the paging board for this Titan board if we can.  If
    /// not, just use the Titan board's name (which means it will be
    /// assumed to be in the same folder as the current Atlas page.)
    /// </summary>
    /// <param name="titanBoard">Titan board to locate in Atlas.</param>
    /// <returns>Path or identifier used to locate Titan page.</returns>
    public string GetAtlasPageIdentifier(TitanBoard titanBoard)
    {
      string atlasPageIdentifier;

      // PageDictionary is keyed by the Titan full path. When there is no entry, the bare board
      // name is returned, which resolves relative to the current page folder.
      if (PageDictionary.TryGetValue(titanBoard.FullPath,
        out atlasPageIdentifier) == true )
        return atlasPageIdentifier;

      return titanBoard.Name;
    }

    /// <summary>
    /// Get the Atlas folder for a given Titan board.  Use the
    /// folder from the paging board for this Titan board if we can.
    /// </summary>
    /// <param name="titanBoard">Titan board to locate in Atlas.</param>
    /// <returns>Path to folder for Titan page.</returns>
    public string GetAtlasPageFolder(TitanBoard titanBoard)
    {
      string atlasPagePath = Path.GetDirectoryName(GetAtlasPageIdentifier(titanBoard));

      // Path.GetDirectoryName returns null for a root path, and null becomes "". A bare name gives
      // "".
      if (atlasPagePath == null)
        return "";

      return atlasPagePath;
    }

    /// <summary>
    /// Identify the path used to locate another Titan board.
    /// </summary>
    /// <param name="targetBoardName">Target board to find.</param>
    /// <param name="titanButton">Button on current page.</param>
    /// <param name="titanBoard">Board on which navigation/script is 
    /// originating.</param>
    /// <returns>Path or identifier used to locate another Titan board.
    /// </returns>
    public string GetPageIdentifier(string targetBoardName,
    TitanButton titanButton, TitanBoard titanBoard)
    {
      string result;

      // Convert forward slashes to backslashes (easier to work with)
      targetBoardName = targetBoardName.Replace("/", "\\");

      // Remove a single leading "\" (but leave a leading "\\" of a
      // remote path alone).
      if ((targetBoardName.Length > 1) &&
        (targetBoardName[0] == '\\') && (targetBoardName[1] != '\\'))
      {
        targetBoardName = targetBoardName.Substring(1);
      }

      // This is a variable being used to locate a remote board
      if (Path.IsPathRooted(targetBoardName) == false)
      {
        return ConvertEmbeddedToAction(targetBoardName, titanButton, titanBoard);
      }

      ConstructBoardPath(targetBoardName, titanBoard);

      if (Path.IsPathRooted(targetBoardName) == true)
      {
        // Folders are compared in lower case, because Windows paths are case-insensitive.
        string pageFolder = Path.GetDirectoryName(titanBoard.FullPath).ToLower();
        string boardFolder = Path.GetDirectoryName(targetBoardName).ToLower();

        if (boardFolder == pageFolder)
        {
          targetBoardName = Path.GetFileName(targetBoardName);
        }
        else
        {
          // If target board is contained within page folder tree, remove
          // the subfolder prefix.
          if (boardFolder.StartsWith(pageFolder))
          {
            // The prefix length plus 1 skips the separator. For example, with page "c:\b" and
            // board "c:\b\sub\x", the result is "sub\x".
            targetBoardName = targetBoardName.Substring(pageFolder.Length + 1);
          }
          else
          {
            // If board foler is a superfolder of page folder, use a superfolder prefix.
            if (pageFolder.StartsWith(boardFolder))
            {
              // One "..\" is added for each folder level that the page sits below the board
              // folder. For example, with page "c:\a\b\c" and board "c:\a", the remainder "b\c"
              // gives "..\..\x".
              string superfolder = pageFolder.Substring(boardFolder.Length + 1);
              string superfolderPrefix = "..\\";
              int slashIndex = superfolder.IndexOf("\\");
              while (slashIndex >= 0)
              {
                superfolderPrefix += "..\\";
                slashIndex = superfolder.IndexOf("\\", slashIndex + 1);
              }
              targetBoardName = superfolderPrefix + Path.GetFileName(targetBoardName);
            }
            else
            {
              // Not in page folder and is not superfolder
              // Check for same drive  -- If so, try to generate an ancestor path
              string pageDrive = Path.GetPathRoot(pageFolder);
              string boardDrive = Path.GetPathRoot(boardFolder);
              if (pageDrive == boardDrive)
              {
                // This walks up from the page folder's parent until it reaches a common ancestor
                // of the board folder, adding "..\" at each step. For example, with page "c:\a\b"
                // and board "c:\a\z", the walk stops at "c:\a" and gives "..\z\name".
                string superfolderPrefix = "..\\";
                string tempSuperfolder = Path.GetDirectoryName(pageFolder);
                while (tempSuperfolder.Length > Path.GetPathRoot(tempSuperfolder).Length &&
                       tempSuperfolder.Contains("\\"))
                {
                  if (boardFolder.StartsWith(tempSuperfolder))
                    break;
                  tempSuperfolder = Path.GetDirectoryName(tempSuperfolder);
                  superfolderPrefix += "..\\";
                }
                targetBoardName = superfolderPrefix + targetBoardName.Substring(tempSuperfolder.Length + 1);
              }
              else
              {
                // A board on another drive can't be made relative, so its absolute path is
                // returned quoted.
                return string.Format("\"{0}\"", targetBoardName);
              }
            }
          }
        }
      }

      string pageIdentifier, pageFolderPath;
      pageIdentifier = GetAtlasPageIdentifier(titanBoard);
      pageFolderPath = GetAtlasPageFolder(titanBoard);
      if (ContainsVariable(targetBoardName) == true)
      {
        result = CombinePathElements(pageFolderPath, targetBoardName);

        result = ConvertEmbeddedToAction(result, titanButton, titanBoard);
        return (result);
      }

      // Plain paths are returned as a quoted literal. Paths containing variables are returned as
      // an unquoted expression.
      result = CombinePathElements(pageFolderPath, targetBoardName);
      return string.Format("\"{0}\"", result);
    }

    /// <summary>
    /// Assumption: paths are using backslash (\) as a separator.
    /// Given a base path and a suffix path, produce a combined path. 
    /// This will not always work for strings containing variables.
    /// </summary>
    /// <param name="basePath">Starting location (like "sp+ipw");</param>
    /// <param name="suffixPath">Path to add to starting path 
    /// (like "..\resources" or "font8")</param>
    public string CombinePathElements(string basePath, string suffixPath)
    {
      return CombinePathElements(basePath, suffixPath, '\\');
    }

    /// <summary>
    /// Assumption is that paths are using backslash (\) as a separator.
    /// Given a base path and a suffix path, produce a combined path.
    /// This will not always work for strings containing variables.
    /// </summary>
    /// <param name="basePath">Starting location (like "sp+ipw");</param>
    /// <param name="suffixPath">Path to add to starting path (like 
    /// "..\\resources" or "font8")</param>
    /// <param name="divider">The path character to use as a delimiter
    /// in the resulting path.</param>
    public string CombinePathElements(string basePath, string suffixPath, char divider)
    {
      basePath = basePath.Replace('/', '\\');
      suffixPath = suffixPath.Replace('/', '\\');

      // An empty base returns the suffix unchanged, including any leading "..".
      if (basePath.Length == 0)
      {  // Return the path above root.
        return (suffixPath.Replace('\\', divider));
      }

      // Trailing separators are stripped so the join below produces exactly one backslash.
      while (basePath.EndsWith("\\"))
        basePath = basePath.Substring(0, basePath.Length - 1);

      string resultingPath = string.Format("{0}\\{1}", basePath, suffixPath);
      // Each "\..\" cancels the element before it. For example, "a\b" combined with "..\c" gives
      // "a\b\..\c" and then "a\c". With no earlier element, the leading part is dropped, so "a"
      // combined with "..\c" gives "c".
      int relativeElement = resultingPath.IndexOf("\\..\\");

      while (relativeElement >= 0)
      {
        int beginElement = resultingPath.Substring(0, relativeElement).LastIndexOf('\\');
        if (beginElement < 0)
          resultingPath = resultingPath.Substring(relativeElement + 4);
        else
          resultingPath = string.Format("{0}\\{1}",
                                        resultingPath.Substring(0, beginElement),
                                        resultingPath.Substring(relativeElement + 4));
        relativeElement = resultingPath.IndexOf("\\..\\");
      }

      return (resultingPath.Replace('\\', divider));
    }

    /// <summary>
    /// Handle the types of actions which can indicate text.
    /// </summary>
    /// <param name="titanAction">Scanning or naviagtion action to analyze.
    /// </param>
    /// <param name="titanButton">Button which helps with text flags.</param>
    /// <returns>Indicated text string.</returns>
    public string GetIndicatedText(TitanAction titanAction,
                                   TitanButton titanButton)
    {
      if (titanAction != null)
      {
        // When the label flag is set, the action's own string is ignored. A button without a text
        // item then yields "".
        if (titanAction.HasFlag(TitanActionFlag.TextFromButtonLabel))
        {
          if (titanButton != null)
          {
            TitanTextItem titanTextItem = titanButton.GetFirstTextItem();
            if (titanTextItem != null)
            {
              return titanTextItem.Text;
            }
          }
          return "";
        }

        return titanAction.GetString();
      }

      return "";
    }

    /// <summary>
    /// Obtain the source path for a sound.
    /// </summary>
    /// <param name="rawName">Name of WAV file.</param>
    /// <param name="titanBoard">Board that sound appears on.</param>
    /// <returns>Source path.</returns>
    public string GetSoundSourcePath(string rawName, TitanBoard titanBoard)
    {
      string soundSimpleName;

      // Anything after the first tab is discarded. A tab at index 0 keeps the whole name.
      int tabIndex = rawName.IndexOf('\t');
      if (tabIndex > 0)
        soundSimpleName = rawName.Substring(0, tabIndex);
      else
        soundSimpleName = rawName;

      // Sounds are read from the "<board name>.mm" folder next to the board, with ".wav" appended.
      return (string.Format("{0}\\{1}.mm\\{2}.wav",
        titanBoard.Folder, titanBoard.Name, soundSimpleName));
    }

    /// <summary>
    /// Obtain the source path for a movie.
    /// </summary>
    /// <param name="rawName">Name of movie file.</param>
    /// <param name="titanBoard">Board that movie appears on.</param>
    /// <returns>Source path.</returns>
    public string GetMovieSourcePath(string rawName, TitanBoard titanBoard)
    {
      return (string.Format("{0}\\{1}.mm\\{2}",
        titanBoard.Folder, titanBoard.Name, rawName));
    }

    /// <summary>
    /// Obtain the source path for a text file.
    /// </summary>
    /// <param name="rawName">Name of text file.</param>
    /// <param name="titanBoard">Board that text file appears on.</param>
    /// <returns>Source path.</returns>
    public string GetTextSourcePath(string rawName, TitanBoard titanBoard)
    {
      string messageFilesFolderPath = GetTitanFolderFromRegistry(TitanFolderEnum.MessageFiles);
      return (string.Format("{0}\\{1}.txt",
        messageFilesFolderPath, rawName));
    }

    #endregion // Public Methods

    #region Private Methods

    /// <summary>
    /// Remove assignment markers.
    /// </summary>
    /// <param name="variable">Variable to modify.</param>
    /// <returns>Unassigned variable.</returns>
    private string RemoveVariableAssignmentMarkers(string variable)
    {
      // This removes exactly one outer pair of braces. For example, "{x}" becomes "x".
      if (variable.StartsWith("{") &&
          variable.EndsWith("}"))
        return variable.Substring("{".Length, 
          variable.Length - "{".Length - "}".Length);
      return variable;
    }

    /// <summary>
    /// Modifies a left side variable by removing type specifiers and assignment operator.
    /// </summary>
    /// <param name="variable">Variable to modify.</param>
    /// <returns>Unassigned variable.</returns>
    private string ConvertLeftSideVariable(string variable)
    {
      variable = RemoveVariableAssignmentMarkers(variable);

      // A name without a full brace pair is a plain variable. Names that still contain braces are
      // converted as embedded expressions and re-wrapped.
      if ((variable.Contains("{") == false) ||
          (variable.Contains("}") == false))
        return CleanVariableName(variable);

      return string.Format("{{{0}}}",
        ConvertEmbeddedToVariable(variable, null, null));
    }

    /// <summary>
    /// Convert a color data buffer for Titan to an Atlas new color format string.
    /// </summary>
    /// <param name="colorData">Pared color data buffer from Titan.</param>
    /// <returns>String containing Atlas equivalent for Titan color.</returns>
    private string GetNewColorScript(uint colorData)
    {
      // If it's set to RGB = 100 then it's actually a
      // transparent color indicator (with 0 saturation, as by default).
      if ((colorData & 0x00FFFFFF) == 0x00010000)
        return "NewColor(0, 0, 0, 0)";

      uint redVal = (colorData & 0x00FF0000) >> 16;
      uint greenVal = (colorData & 0x0000FF00) >> 8;
      uint blueVal = (colorData & 0x000000FF);

      // Each channel is scaled to 0 to 100 and rounded. For example, 128 becomes 50. Blue is
      // written first and red last.
      return string.Format("NewColor({0}, {1}, {2})",
        (int)(100.0 * blueVal / 255 + 0.5),
        (int)(100.0 * greenVal / 255 + 0.5),
        (int)(100.0 * redVal / 255 + 0.5));
    }

    /// <summary>
    /// Get the two zero-padded strings stored in a data buffer.  Assume first string
    /// has a zero-padded terminator, but that the second string is the end of the data
    /// block and NOT terminated by a zero.
    /// </summary>
    /// <param name="data">Data block to extract from.</param>
    /// <param name="string1">Value of first string found.</param>
    /// <param name="string2">Value of second string found.</param>
    private void GetTwoStringsFromDataBuffer(byte[] data, out string string1, out string string2)
    {
      Encoding titanTextEncoding = Encoding.GetEncoding(TitanHelper.CodePage);

      int terminationIndex;
      terminationIndex = Array.IndexOf(data, (byte)0);
      if (terminationIndex < 0)
        terminationIndex = data.Length;

      string1 = titanTextEncoding.GetString(data, 0, terminationIndex);

      // The second string runs to the end of the buffer minus 2 bytes. For a 10-byte buffer with
      // the zero at index 3, that gives 5 bytes starting at index 4.
      int length = data.Length - terminationIndex - 2;
      if (length > 0)
      {
        string2 = titanTextEncoding.GetString(data, terminationIndex + 1, length);
      }
      else
      {
        string2 = "";
      }
    }

    // this one assumes that there might be more data after the second string
    private void GetTwoStringsFromDataBufferSafely(byte[] data, out string string1, out string string2)
    {
      Encoding titanTextEncoding = Encoding.GetEncoding(TitanHelper.CodePage);

      int terminationIndex;
      terminationIndex = Array.IndexOf(data, (byte)0);
      if (terminationIndex < 0)
        terminationIndex = data.Length;

      string1 = titanTextEncoding.GetString(data, 0, terminationIndex);

      // If no second zero exists, IndexOf returns -1 and the length goes negative, so string2 is
      // "".
      int length = Array.IndexOf(data, (byte)0, terminationIndex + 1) - terminationIndex - 1;
      if (length > 0)
      {
        string2 = titanTextEncoding.GetString(data, terminationIndex + 1, length);
      }
      else
      {
        string2 = "";
      }
    }

    /// <summary>
    /// Get the five-integer set properties parameters from a data buffer.
    /// </summary>
    /// <param name="data">Data block to extract from.</param>
    /// <returns>Parameter array from data block.</returns>
    private UInt32[] GetSetPropertiesParameters(byte[] data)
    {
      UInt32[] parms = new UInt32[5];

      int terminationIndex;
      terminationIndex = Array.IndexOf(data, (byte)0);
      if (terminationIndex < 0)
        terminationIndex = data.Length;

      for (int p = 0; p < 5; p++)
      {
        // Five little-endian uint32 values follow the first zero byte. The buffer must hold at
        // least 21 bytes after the terminator, or BitConverter throws.
        parms[p] = BitConverter.ToUInt32(data, terminationIndex + 1 + (p * 4));
      }

      return (parms);
    }

    /// <summary>
    /// Obtain the requested folder from the registry (if possible).
    /// </summary>
    /// <param name="folderType">The directory you wish to retrieve.</param>
    public static string GetTitanFolderFromRegistry(TitanFolderEnum folderType)
    {
      string pathFromRegistry = null;
      string pathPrefix;
      string pathSuffix;

      // A missing key leaves sdProKey null, and each branch then falls back to a fixed default
      // path.
      RegistryKey sdProKey =
        Registry.LocalMachine.OpenSubKey(
        @"SOFTWARE\Mayer-Johnson\BM_SDP" + @"\Application");

      if (folderType == TitanFolderEnum.MessageFiles)
      {
        if (sdProKey != null)
        {
          pathSuffix = (string)sdProKey.GetValue("SDP Message Files");
          if (pathSuffix == null)
          {
            pathSuffix = @"SDP Message Files";
          }

          pathPrefix = (string)sdProKey.GetValue("Global Path");
          if (pathPrefix != null)
          {
            pathFromRegistry = string.Format(@"{0}\{1}", pathPrefix, pathSuffix);
            // The registry value is used only if the directory exists. Otherwise the code tries
            // App Path, then the hard-coded default.
            if (Directory.Exists(pathFromRegistry))
            {
              return pathFromRegistry;
            }
            else
            {
              pathFromRegistry = null;
            }
          }

          if (pathFromRegistry == null)
          {
            pathPrefix = (string)sdProKey.GetValue("App Path");
            if (pathPrefix != null)
            {
              pathFromRegistry = string.Format(@"{0}\{1}", pathPrefix, pathSuffix);
              if (Directory.Exists(pathFromRegistry))
              {
                return pathFromRegistry;
              }
              else
              {
                pathFromRegistry = null;
              }
            }
          }
        }

        if (pathFromRegistry == null)
        {
          return (@"C:\Program Files\Evnelia with SD Pro\SDP Message Files");
        }
      }
      else if (folderType == TitanFolderEnum.SymbolFolder)
      {
        if (sdProKey != null)
        {
          pathSuffix = (string)sdProKey.GetValue("Symbol Folder");
          if (pathSuffix == null)
          {
            pathSuffix = @"Symbol Folder";
          }

          pathPrefix = (string)sdProKey.GetValue("Graphics Path");
          if (pathPrefix != null)
          {
            pathFromRegistry = string.Format(@"{0}\{1}", pathPrefix, pathSuffix);
            if (Directory.Exists(pathFromRegistry))
            {
              return pathFromRegistry;
            }
            else
            {
              pathFromRegistry = null;
            }
          }

          if (pathFromRegistry == null)
          {
            pathPrefix = (string)sdProKey.GetValue("App Path");
            if (pathPrefix != null)
            {
              pathFromRegistry = string.Format(@"{0}\{1}", pathPrefix, pathSuffix);
              if (Directory.Exists(pathFromRegistry))
              {
                return pathFromRegistry;
              }
              else
              {
                pathFromRegistry = null;
              }
            }
          }
        }

        if (pathFromRegistry == null)
        {
          return (@"C:\Program Files\Evnelia with SD Pro\Symbol Folder");
        }
      }
      else if (folderType == TitanFolderEnum.MySymbols)
      {
        // The symbol folder is resolved first because My Symbols lives inside it. If the My
        // Symbols subfolder is missing, the symbol folder itself is returned.
        string symbolFolderPath = GetTitanFolderFromRegistry(TitanFolderEnum.SymbolFolder);

        if ((symbolFolderPath != null) && (Directory.Exists(symbolFolderPath)))
        {
          // Now get the WMMF library path (should use the same as "Add Folder" dialog box in 
          // Evnelia
          string mySymbolsPath = null;
          if (sdProKey != null)
          {
            mySymbolsPath = (string)sdProKey.GetValue("My Symbols");
          }

          if (mySymbolsPath == null) mySymbolsPath = @"My Symbols";

          pathFromRegistry = string.Format(@"{0}\{1}", symbolFolderPath, mySymbolsPath);
          if (Directory.Exists(pathFromRegistry))
          {
            return pathFromRegistry;
          }

          return symbolFolderPath;  // If the My Symbols isn't there, return the default symbol folder
        }

        return (@"C:\Program Files\Evnelia with SD Pro\Symbol Folder\MySymbols");
      }
      else if (folderType == TitanFolderEnum.Externals)
      {
        if (sdProKey != null)
        {
          pathSuffix = (string)sdProKey.GetValue("SDP Externals");
          if (pathSuffix == null)
          {
            pathSuffix = @"SDP Externals";
          }

          pathPrefix = (string)sdProKey.GetValue("Global Path");
          if (pathPrefix != null)
          {
            pathFromRegistry = string.Format(@"{0}\{1}", pathPrefix, pathSuffix);
            if (Directory.Exists(pathFromRegistry))
            {
              return pathFromRegistry;
            }
            else
            {
              pathFromRegistry = null;
            }
          }

          if (pathFromRegistry == null)
          {
            pathPrefix = (string)sdProKey.GetValue("App Path");
            if (pathPrefix != null)
            {
              pathFromRegistry = string.Format(@"{0}\{1}", pathPrefix, pathSuffix);
              if (Directory.Exists(pathFromRegistry))
              {
                return pathFromRegistry;
              }
              else
              {
                pathFromRegistry = null;
              }
            }
          }
        }

        if (pathFromRegistry == null)
        {
          return (@"C:\Program Files\Evnelia with SD Pro\SDP Externals");
        }
      }
      else if (folderType == TitanFolderEnum.MyBoards)
      {
        if (sdProKey != null)
        {
          // First check the registry, and if the directory exists, go with that, if not use the "My Doucments"
          string mungeableFolder = (string)sdProKey.GetValue("My Boards Path");
          // This falls back to the user's Documents folder when the registry entry is absent or
          // points to a folder that doesn't exist.
          if (mungeableFolder == null ||
              Directory.Exists(mungeableFolder) == false)
          {
            mungeableFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
          }

          pathSuffix = (string)sdProKey.GetValue("My Boards");
          if (pathSuffix == null)
          {
            pathSuffix = @"My Boards";
          }

          pathFromRegistry = Path.Combine(mungeableFolder, pathSuffix);
          if (Directory.Exists(pathFromRegistry))
          {
            return pathFromRegistry;
          }
          else
          {
            pathFromRegistry = null;
          }
        }

        if (pathFromRegistry == null)
        {
          return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My Boards");
        }
      }

      // Folder types that no branch handles return "".
      return "";
    }

    /// <summary>
    /// Export the items associated with a button to Atlas.
    /// </summary>
    /// <param name="titanButton">Button to export.</param>
    public void ExportButtonItems(TitanButton titanButton, TitanBoard titanBoard)
    {
      if (titanButton.ItemCount == 0) return;

      foreach (TitanItem titanItem in titanButton.ItemList)
      {
        // Each item exporter sets CurrentAtlasAtom to the atom it creates. The button's atom is
        // restored afterwards so the next item and the caller see it again.
        Atom.Atom parentAtomStorage = CurrentAtlasAtom;
        CurrentAtlasAtom = null;

        if (titanItem is TitanTextItem)
        {
          ExportTextItem((TitanTextItem)titanItem, titanButton, titanBoard);
        }
        else if (titanItem is TitanMetafileItem)
        {
          ExportMetafileItem((TitanMetafileItem)titanItem, titanButton, titanBoard);
        }
        else if (titanItem is TitanBitmapItem)
        {
          ExportBitmapItem((TitanBitmapItem)titanItem, titanButton, titanBoard);
        }
        else if (titanItem is TitanLineItem)
        {
          ExportLineItem((TitanLineItem)titanItem, titanButton, titanBoard);
        }

        if (titanItem.IsAnchored == true && CurrentAtlasAtom != null)
          CurrentAtlasAtom.Locked = true;

        // For Atlas we don't need to do labels through Lua since the Atlas Controls handle the labels,
        // however we don't need to do this for now as it is because it causes the size and scaling issues.
        // For now it's just easier to lock them down.
        if (!UseScriptedCentering && titanButton.IsTarget &&
            titanButton.HasFlag(TitanButtonFlag.TargetCenter) && CurrentAtlasAtom != null)
          CurrentAtlasAtom.Locked = true;

        CurrentAtlasAtom = parentAtomStorage;
      }
    }

    /// <summary>
    /// Clean text using the rules of xml: http://www.w3.org/TR/xml/#charsets
    /// Character Range
    /// [2] Char ::= #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF] 
    /// /* any Unicode character, excluding the surrogate blocks, FFFE, and FFFF. */ 
    /// </summary>
    /// <param name="text">Text to clean.</param>
    /// <returns>Text without characters that are invalid in XML.</returns>
    public static string CleanInvalidXmlChars(string text)
    {
      string re = @"[\uD800-\uDBFF][\uDC00-\uDFFF]|[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD]";
      // A surrogate pair is matched as two characters and kept. A lone surrogate or any other
      // illegal character matches as one character and is removed.
      return Regex.Replace(text, re, match => match.Length == 2 ? match.Value : "");
    }

    /// <summary>
    /// Export a Titan text item to a corresponding Atlas item.
    /// </summary>
    /// <param name="textItem">Titan text item.</param>
    public void ExportTextItem(TitanTextItem textItem, TitanButton titanButton, TitanBoard titanBoard)
    {
      // Text export is serialized so that only one label is written
      // through the Atlas API at a time.
      lock (exportTextLock)
      {
        textItem.Text = CleanInvalidXmlChars(textItem.Text);
        string newText = textItem.Text.Replace("\r\n", "\n");

        // Returning here leaves CurrentAtlasAtom null, so ExportButtonItems skips locking for
        // empty labels.
        if (newText.Length == 0)
          return;  // Ignore since Titan sometimes will place this on buttons for no reason

        if ((newText.Length == 1) && (newText[0] == '\n'))
          return;  // Ignore stray proper endings

        // A leading newline is padded with a space so that Atlas keeps the blank first line.
        if (newText[0] == '\n')
          newText = " " + newText;  // fix apparent difference in leading CR handling between Titan and Atlas

        HorizontalJust labelJust = HorizontalJust.Center;
        if (textItem.HorizontalAlign == StringAlignment.Near)
          labelJust = HorizontalJust.Left;
        else if (textItem.HorizontalAlign == StringAlignment.Far)
          labelJust = HorizontalJust.Right;
        VerticalJust vertJust = VerticalJust.Top;

        Rectangle position = new Rectangle(0, 0, 100, 50);
        TextFormatting labelFormat =
          new TextFormatting(ExportFont(textItem.Font),
          ConvertColor(textItem.ItemColor), Color.Transparent);

        // Fall back to a default font if the described one cannot be created.
        try
        {
          // The font is built only to test that it can be created. If construction throws, the
          // format falls back to Arial Regular 10.
          Font mono = new Font(labelFormat.FontDescr.Name, labelFormat.FontDescr.PtSize,
            labelFormat.FontDescr.Style);
        }
        catch
        {
          labelFormat.FontDescr.Name = "Arial";
          labelFormat.FontDescr.Style = FontStyle.Regular;
          labelFormat.FontDescr.PtSize = 10;
        }

        Label atlasLabel = new Label(LocalMainWindow, "test", labelFormat,
          labelJust,
          vertJust,
          position);
        CurrentAtlasAtom = atlasLabel;

        // Add to button rather than page so we can position it relative
        // to the button.
        if (CurrentAtlasButton == null)
          CurrentAtlasPage.AddChild(atlasLabel);
        else
          CurrentAtlasButton.AddChild(atlasLabel);
        ExportItemRegion(textItem, titanButton);
        atlasLabel.ResizeContent();	// Turns out this is important in making sure labels are centered.

        char autoSizeDirection = 'A';
        // A "<@X>" prefix is stripped and its third character is kept as the autosize direction.
        // For example, "<@C>Hi" becomes "Hi" with direction 'C'.
        if ((newText.StartsWith("<@") == true) &&
            (newText.Length > 3) &&
            (newText[3] == '>'))
        {
          AddWarning(WarningTypeEnum.FormatMarker, titanBoard);
          autoSizeDirection = newText[2];
          newText = newText.Substring("<@C>".Length);
        }

        string atlasText = ConvertTitanTextToAtlasText(newText, titanButton, titanBoard);
        atlasLabel.SetMarkupText(atlasText);
        atlasLabel.HorzJust = labelJust;
        // Multi-line text, or any autosize direction other than 'A', grows the label in height and
        // resizes it again after the text is set.
        if ((autoSizeDirection != 'A') ||
            (newText.Contains("\n")) ||
            (newText.Contains("\r")))
        {
          atlasLabel.AutoGrow = AutogrowLabel.Height;
          atlasLabel.ResizeContent();
        }
      }
    }

    /// <summary>
    /// Read in a list of entries from a random text file.
    /// </summary>
    /// <param name="textPath">Path to text file import.</param>
    /// <returns>List of strings corresponding to entries in text file.</returns>
    public List<string> GetRandomList(string textPath)
    {
      List<string> messageList = new List<string>();

      if (File.Exists(textPath) == false) return messageList;

      StreamReader getText = new StreamReader(textPath);
      string messageText = getText.ReadToEnd();
      getText.Close();

      // Blank lines are dropped, so CRLF and lone CR or LF endings all give one entry per
      // non-empty line.
      string[] messageLines = messageText.Split(new char[] { '\n', '\r' },
        StringSplitOptions.RemoveEmptyEntries);

      if (messageLines != null && messageLines.Length != 0)
      {
        foreach (string message in messageLines)
          messageList.Add(message);
      }

      return messageList;
    }

    /// <summary>
    /// Change a symbol name into something acceptable to Atlas.
    /// </summary>
    /// <param name="rawName">Original short name for symbol.</param>
    /// <returns>Symbol name compatible with Atlas.</returns>
    public string CleanVariableName(string rawName)
    {
      return CleanMacroName(rawName);
    }

    /// <summary>
    /// Change a macro name into something acceptable to Atlas.
    /// </summary>
    /// <param name="rawName">Original short name for macro.</param>
    /// <returns>Macro name compatible with Atlas.</returns>
    public string CleanMacroName(string rawName)
    {
      // Odd note: empty strings or clean strings return allValid == true
      bool allValid = true;
      foreach (char testChar in rawName)
      {
        if (char.IsLetter(testChar) == false &&
            char.IsNumber(testChar) == false &&
            testChar != '_')
        {
          allValid = false;
          break;
        }
      }

      // Names made only of letters, digits and '_' are returned unchanged, and that includes the
      // empty string.
      if (allValid == true) return rawName;

      // In Specialist 1000 at least, there is a commonly used macro used to find the 
      // length, which normally is MacroName#.  According to SPB developers, that # is
      // replaced by "_length".
      if (rawName[rawName.Length - 1] == '#')
      {
        rawName = rawName.Replace("#", "_length");
      }

      StringBuilder adjustedName = new StringBuilder(rawName);
      for (int characterInString = 0; characterInString < rawName.Length; characterInString++)
      {
        char testChar = rawName[characterInString];
        if (char.IsLetter(testChar) == false &&
            char.IsNumber(testChar) == false &&
            testChar != '_')
        {
          // Each remaining invalid character becomes '_' at the same position, so the length is
          // preserved.
          adjustedName[characterInString] = '_';
        }
      }

      return adjustedName.ToString();
    }

    /// <summary>
    /// Retrieve the macro name from the list of actions (returns null in failure).
    /// </summary>
    /// <param name="rawMacroName">Text in macro action.</param>
    /// <param name="titanButton">Button targeted in part of macro name.</param>
    /// <param name="titanBoard">Current board.</param>
    /// <returns>Atlas name for macro.</returns>
    public string GetMacroName(string rawMacroName, TitanButton titanButton, TitanBoard titanBoard)
    {
      string macroName = rawMacroName;
      string boardName = titanBoard.Name;

      // Check for ocurrences that refer to another board (such as in a Remoter board).
      int remoteMacroSeparator = rawMacroName.IndexOf('@');
      // "name@board" refers to a macro on another board. A leading '@' at index 0 is not treated
      // as a separator.
      if (remoteMacroSeparator > 0)
      {
        macroName = rawMacroName.Substring(0, remoteMacroSeparator);
        boardName = rawMacroName.Substring(remoteMacroSeparator + 1);
        if (UseGlobalMacros == false)
          AddWarning(WarningTypeEnum.RemoterMacro, titanBoard);
      }

      string combinedMacroName = macroName;

      // Atlas applies all macros globally, so create a unique board prefix for this macro name.
      // Atlas macro names cannot contain spaces or "*".  
      if (UseGlobalMacros == true)
      {
        // Global macros get a board-name prefix so that same-named macros on different boards
        // don't collide. For example, board "Home" with macro "go" gives "Home_go".
        combinedMacroName = string.Format("{0}_{1}", boardName, macroName);
      }

      if (ContainsVariable(combinedMacroName))
        return (ConvertEmbeddedToVariable(combinedMacroName, titanButton, titanBoard));

      return CleanMacroName(combinedMacroName);
    }

    /// <summary>
    /// Export a symbol item to a corresponding Atlas item.
    /// </summary>
    /// <param name="symbolItem">Titan symbol item.</param>
    public void ExportSymbolItem(TitanItem titanItem, TitanButton titanButton, TitanBoard titanBoard)
    {

    }
    #endregion // Private Methods
  }
}
