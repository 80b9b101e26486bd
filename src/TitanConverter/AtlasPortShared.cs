/*
 * Converts the pictures, lines, button actions, message and preview displays and prediction
 * widgets of a loaded TitanBoard into Atlas atoms and event scripts, as part of the partial
 * AtlasPort class. The export methods share mutable state: each creates an atom, stores it in
 * CurrentAtlasAtom (and for buttons CurrentAtlasButton), attaches it to the current button, page
 * or parent, and then calls region, style and script helpers, so the current atom must be set and
 * attached before those helpers run. Button actions flow from ExportButtonActions through
 * ExtractMovableActions, which slices a button's actions by the gate variable of each top-level
 * If, into ImportScript, which builds script lines, wraps them for quick modes and appends them to
 * an event through ImportSimpleScript. Board-level helpers name unnamed buttons, find a picture
 * covering the whole board, and grow a list of board files by following board-change actions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.Themes;
using PelteMex.TitanConverter;

namespace PelteMex.TitanConverter
{
  using Atom = PelteMex.Atom.Atom;
  using Button = PelteMex.Atom.Button;

  ///////////////////////////////////////////////////////////////////////////
  // item conversion

  public partial class AtlasPort
  {
    /// <summary>
    /// Turns a metafile item into a SmartSym under the current button, or under the page when no
    /// button is current, and sets its region, aspect policy and, when metafile export is enabled,
    /// its symbol reference.
    /// </summary>
    public void ExportMetafileItem(TitanMetafileItem metafileItem, TitanButton titanButton, TitanBoard titanBoard)
    {
      // An item without data produces no atom at all.
      if (metafileItem.Data == null)
        return;
      // A picture counts as a background only when it sits on the board's background button and
      // IsBackgroundImage accepts its bounds.
      bool bgImage = (titanButton == titanBoard.BackgroundButton) && IsBackgroundImage(titanBoard, metafileItem);
      // With UseBackgroundImages on, a background picture gets no SmartSym from this method.
      if (UseBackgroundImages && bgImage)
        return;
      CurrentAtlasAtom = new SmartSym(LocalMainWindow);
      if (CurrentAtlasButton == null)
        CurrentAtlasPage.AddChild(CurrentAtlasAtom);
      else
        CurrentAtlasButton.AddChild(CurrentAtlasAtom);
      // Called only after CurrentAtlasAtom is set and attached, so the region helper acts on the
      // new SmartSym.
      ExportItemRegion(metafileItem, titanButton);
      // The metafile is disposed when the block ends; if it can't be read, the SmartSym keeps its
      // region but gets no aspect setting or symbol.
      using (Metafile metafile = MetafileHelper.GetMetafileFromData(metafileItem.Data))
      {
        if (metafile != null)
        {
          SmartSym smartSym = CurrentAtlasAtom as SmartSym;
          // A background kept as an ordinary atom is stretched to its box and locked so it stays
          // fixed behind the other atoms.
          if (!UseBackgroundImages && bgImage)
          {
            smartSym.MaintainAspect = false;
            smartSym.Locked = true;
          }
          else
          {
            // Aspect is kept only when the image and its box differ by at most 5%. Example: a
            // 400x300 metafile in a 200x150 box gives 1.333/1.333 = 1.0, so aspect is kept; in a
            // 200x100 box it gives 1.333/2.0 = 0.667, so the picture is stretched.
            double imageAspect = metafile.Width / ((double)metafile.Height);
            double displayAspect = metafileItem.BoundingBox.Width / ((double)metafileItem.BoundingBox.Height);
            double ratio = imageAspect / displayAspect;
            if ((ratio < 0.95) || (ratio > 1.05))
              smartSym.MaintainAspect = false;
            else
              smartSym.MaintainAspect = true;
          }
          // With metafile export off, the atom stays in place with its region and aspect but
          // without a symbol.
          if (!ExportingMetafiles)
            return;
          smartSym.SymbolRef = CreateSymbolRef(metafileItem, metafile);
        }
      }
    }

    /// <summary>
    /// Same flow as ExportMetafileItem, but the image size comes from LocalInfo and no symbol data
    /// is decoded here.
    /// </summary>
    public void ExportBitmapItem(TitanBitmapItem bitmapItem, TitanButton titanButton, TitanBoard titanBoard)
    {
	    // Unlike metafiles, disabled bitmap export means no atom at all is created.
	    if (!ExportingBitmaps)
		    return;
      // The zero-size checks keep the aspect division below from dividing by zero.
      if ((bitmapItem.Data == null) || (bitmapItem.LocalInfo == null) || (bitmapItem.BoundingBox.Width == 0) || (bitmapItem.BoundingBox.Height == 0))
        return;
      bool bgImage = (titanButton == titanBoard.BackgroundButton) && IsBackgroundImage(titanBoard, bitmapItem);
      if (UseBackgroundImages && bgImage)
        return;
      CurrentAtlasAtom = new SmartSym(LocalMainWindow);
      if (CurrentAtlasButton == null)
        CurrentAtlasPage.AddChild(CurrentAtlasAtom);
      else
        CurrentAtlasButton.AddChild(CurrentAtlasAtom);
      ExportItemRegion(bitmapItem, titanButton);
      SmartSym smartSym = CurrentAtlasAtom as SmartSym;
      if (!UseBackgroundImages && bgImage)
      {
        smartSym.MaintainAspect = false;
        smartSym.Locked = true;
      }
      else
      {
        double imageAspect = bitmapItem.LocalInfo.Width / ((double)bitmapItem.LocalInfo.Height);
        double displayAspect = bitmapItem.BoundingBox.Width / ((double)bitmapItem.BoundingBox.Height);
        double ratio = imageAspect / displayAspect;
        if ((ratio < 0.95) || (ratio > 1.05))
          smartSym.MaintainAspect = false;
        else
          smartSym.MaintainAspect = true;
      }
      // A null metafile is passed, so CreateSymbolRef works from the bitmap item alone.
      smartSym.SymbolRef = CreateSymbolRef(bitmapItem, null);
    }

    /// <summary>
    /// Builds a Line atom, picks its slope direction from the signed view box, sets colour, dash
    /// style and width, then widens its box so the stroke fits inside it.
    /// </summary>
    public void ExportLineItem(TitanLineItem lineItem, TitanButton titanButton, TitanBoard titanBoard)
    {
      Line atomLine = new Line(LocalMainWindow);
      CurrentAtlasAtom = atomLine;
      if (CurrentAtlasButton == null)
        CurrentAtlasPage.AddChild(CurrentAtlasAtom);
      else
        CurrentAtlasButton.AddChild(CurrentAtlasAtom);
      ExportItemRegion(lineItem, titanButton);

      // The slope runs down when the view box width and height have the same sign and up when they
      // differ. Example: width -20 with height -10 gives SlopeDown true; width 20 with height -10
      // gives false.
      if (lineItem.ViewBoundingBox.Width < 0)
      {
        if (lineItem.ViewBoundingBox.Height < 0)
          atomLine.SlopeDown = true;
        else
          atomLine.SlopeDown = false;
      }
      else
      {
        if (lineItem.ViewBoundingBox.Height < 0)
          atomLine.SlopeDown = false;
        else
          atomLine.SlopeDown = true;
      }

      atomLine.BorderColor = ConvertColor(lineItem.ItemColor);
      // Odd thicknesses map to a square dashed stroke and even ones to a round stroke.
      if (lineItem.Thickness % 2 == 1)
        atomLine.BorderStyle = ThemeLineStyle.SquareDash;
      else
        atomLine.BorderStyle = ThemeLineStyle.Round;

      // The box is captured before BorderWidth is set and restored after it, so the order of these
      // three lines matters.
      Rectangle atomBoundingBox = atomLine.BoundingBox;
      atomLine.BorderWidth = ConvertThickness(lineItem.Thickness);
      atomLine.LiteralBoundingBox = atomBoundingBox;                        // this overrules the effect of BorderWidth

      // A horizontal line gets a box at least 10 units tall, centred on the line. Example: box
      // (100, 50, 200 wide) with BorderWidth 4 becomes (98, 45, 204, 10).
      if (lineItem.ViewBoundingBox.Height == 0)
      {
        int height = 10;
        if (atomLine.BorderWidth > height)
          height = (int)atomLine.BorderWidth;
        atomLine.BoundingBox = new Rectangle(atomLine.BoundingBox.Left - ((int)atomLine.BorderWidth) / 2, atomLine.BoundingBox.Top - height / 2, atomLine.BoundingBox.Width + ((int)atomLine.BorderWidth), height);
      }
      else if (lineItem.ViewBoundingBox.Width == 0)
      {
        // A vertical line gets the same treatment across its width: at least 10 units wide,
        // lengthened by the border width.
        int width = 10;
        if (atomLine.BorderWidth > width)
          width = (int)atomLine.BorderWidth;
        atomLine.BoundingBox = new Rectangle(atomLine.BoundingBox.Left - width / 2, atomLine.BoundingBox.Top - ((int)atomLine.BorderWidth) / 2, width, atomLine.BoundingBox.Height + ((int)atomLine.BorderWidth));
      }
      else
      {
        // A sloped line grows by the border width in both directions, half on each side. Example:
        // BorderWidth 5 moves Left and Top back by 2 and adds 5 to Width and Height.
        atomLine.BoundingBox = new Rectangle(atomLine.BoundingBox.Left - ((int)atomLine.BorderWidth) / 2, atomLine.BoundingBox.Top - ((int)atomLine.BorderWidth) / 2, atomLine.BoundingBox.Width + ((int)atomLine.BorderWidth), atomLine.BoundingBox.Height + ((int)atomLine.BorderWidth));
      }
    }

    /// <summary>
    /// Splits a button's actions by role and routes each part to a different script event: drag
    /// events for movable buttons, target events for targets, and Selected for everything else.
    /// </summary>
    public void ExportButtonActions(TitanButton titanButton, TitanBoard titanBoard)
    {
      // Prediction buttons pass this check even without actions, so they still reach ImportScript
      // with an empty list in the final branch.
      if ((titanButton.ActionCount == 0) && (!titanButton.IsMovable) && (!titanButton.IsTarget) && (titanButton.ButtonType != TitanButtonType.Prediction))
        return;
      List<TitanAction> actionList = null;
      if (titanButton.IsMovable)
      {
        // For a movable button, the first top-level block gated on the destination variables
        // becomes the DragDrop script.
        actionList = ExtractMovableActions(titanButton, TitanMovableTypeEnum.Target);
        if (actionList.Count > 0)
        {
          ImportScript(actionList, ScriptEventType.DragDrop, titanButton, titanBoard);
          // A top-level Otherwise in that block marks the page itself as a drop target; If and
          // EndIf raise and lower the depth so nested Otherwise actions are ignored.
          int nestingLevel = 0;
          foreach (TitanAction action in actionList)
          {
            if (action.ActionType == TitanActionEnum.If)
              nestingLevel += 1;
            else if (action.ActionType == TitanActionEnum.EndIf)
              nestingLevel -= 1;
            else if ((action.ActionType == TitanActionEnum.Otherwise) && (nestingLevel == 0))
            {
              CurrentAtlasPage.IsTarget = true;
              break;
            }
          }
        }
        // Actions gated on the source variables are not converted; only a warning is raised.
        actionList = ExtractMovableActions(titanButton, TitanMovableTypeEnum.Source);
        if (actionList.Count > 0)
          AddWarning(WarningTypeEnum.MovableSource, titanBoard);
        // Everything outside movable-gated blocks runs when the drag starts.
        actionList = ExtractMovableActions(titanButton, TitanMovableTypeEnum.None);
        if (actionList.Count > 0)
          ImportScript(actionList, ScriptEventType.DragStart, titanButton, titanBoard);
      }
      else if (titanButton.IsTarget)
      {
        // For a target, the first top-level block gated on the movable variables becomes the
        // TargetAdd script.
        actionList = ExtractMovableActions(titanButton, TitanMovableTypeEnum.Movable);
        // A centring target that holds items gets a leading custom action: a script that centres
        // the dropped object when UseScriptedCentering is set, otherwise one that only brings it
        // to the front.
        if (titanButton.HasFlag(TitanButtonFlag.TargetCenter) && (titanButton.ItemCount > 0))
        {
          if (AtlasPort.UseScriptedCentering)
          {
            string targetScript = "SetPosition(dragObject, NewPosition((GetWidth(thisObject) - GetWidth(dragObject))/2, (GetHeight(thisObject) - GetHeight(dragObject))/2))";
            TitanAction action = new TitanAction(TitanActionEnum.Custom, targetScript);
            actionList.Insert(0, action);
          }
          else
          {
            string targetScript = "BringToFront(dragObject)";
            TitanAction action = new TitanAction(TitanActionEnum.Custom, targetScript);
            actionList.Insert(0, action);
          }
        }
        // With snapback on, a drop the script does not accept must return false. An empty list
        // becomes a lone ReturnFalse; a list without any Otherwise whose last action is EndIf gets
        // Otherwise and ReturnFalse inserted before that EndIf. Example: If, Play, EndIf becomes
        // If, Play, Otherwise, ReturnFalse, EndIf. A list not ending in EndIf is left unchanged.
        if (SnapbackMethod == TitanSnapbackEnum.SnapbackOn)
        {
          if (actionList.Count == 0)
            actionList.Add(new TitanAction(TitanActionEnum.ReturnFalse));
          else if (!HasSpecificAction(actionList, TitanActionEnum.Otherwise))
          {
            TitanAction lastAction = actionList[actionList.Count - 1];
            if (lastAction.ActionType == TitanActionEnum.EndIf)
            {
              actionList.RemoveAt(actionList.Count - 1);
              actionList.Add(new TitanAction(TitanActionEnum.Otherwise));
              actionList.Add(new TitanAction(TitanActionEnum.ReturnFalse));
              actionList.Add(lastAction);
            }
          }
        }
        if (actionList.Count > 0)
          ImportScript(actionList, ScriptEventType.TargetAdd, titanButton, titanBoard);
        actionList = ExtractMovableActions(titanButton, TitanMovableTypeEnum.Source);
        if (actionList.Count > 0)
          AddWarning(WarningTypeEnum.MovableSource, titanBoard);
        // Actions gated on the lost-movable variables run when an object leaves the target.
        actionList = ExtractMovableActions(titanButton, TitanMovableTypeEnum.LostMovable);
        if (actionList.Count > 0)
          ImportScript(actionList, ScriptEventType.TargetRemove, titanButton, titanBoard);
        actionList = ExtractMovableActions(titanButton, TitanMovableTypeEnum.None);
        if (actionList.Count > 0)
          ImportScript(actionList, ScriptEventType.Selected, titanButton, titanBoard);
      }
      else
      {
        // The full list is passed without slicing; for a Prediction button with no actions it is
        // empty.
        actionList = titanButton.ActionList;
        ImportScript(actionList, ScriptEventType.Selected, titanButton, titanBoard);
      }
    }

    // this is the super-method that handles other scripting stuff
    // uses CurrentAtlasButton as a context for aspects not otherwise specified
    // assumes inputList is in Atlas format
    public void ImportScript(List<TitanAction> actionList, ScriptEventType atomEventType, TitanButton titanButton, TitanBoard titanBoard)
    {
      // A null list returns before any block state is touched.
      if (actionList == null)
        return;
      // RemoveBlocks runs before any action is converted and ClearBlock(All) runs after the script
      // is stored, bracketing the conversion.
      RemoveBlocks();
      Atom atom = CurrentAtlasButton;
      // Scripts on the background button belong to the page, and a Selected script there becomes
      // the page-open script.
      if (titanButton == titanBoard.BackgroundButton)       // must be an action list for a board - the only remaining boardscript
      {
        atom = CurrentAtlasPage;
        if (atomEventType == ScriptEventType.Selected)
          atomEventType = ScriptEventType.PageOpen;
      }

      List<string> scriptList = new List<string>();

      // PrepareForActionProcessing runs once before the loop; each ExportAction call also receives
      // the whole list and may return several lines for one action.
      PrepareForActionProcessing();
      foreach (TitanAction action in actionList)
      {
        List<string> list = ExportAction(action, actionList, titanButton, titanBoard);
        scriptList.AddRange(list);
      }

      // The refresh call is appended once, after all actions, when NeedsVariableRefresh is set at
      // that point.
      if (NeedsVariableRefresh)
        scriptList.Add("RefreshAllVariables()");

      // process quick modes if needed
      if (titanBoard.HasQuickMode && (titanButton != titanBoard.BackgroundButton))
      {
        // QuickText is checked first, so a button holding both quick actions gets only the text
        // branches; in both quick branches quickMode is reset after the outer END.
        if (HasSpecificAction(titanButton, TitanActionEnum.QuickText))
        {
          scriptList.Insert(0, "IF quickMode = \"None\"");
          scriptList.Add("ELSEIF quickMode = \"Display To Quick Text\"");
          scriptList.Add("SetText(thisObject, GetMessageWindowText())");
          scriptList.Add("ELSEIF quickMode = \"Quick Text To Display\"");
          scriptList.Add("IF quickOption = \"Clear Display First\"");
          scriptList.Add("ClearMessageWindow()");
          scriptList.Add("END");
          scriptList.Add("InsertLabel()");
          scriptList.Add("END");
          scriptList.Add("quickMode = \"None\"");
        }
        else if (HasSpecificAction(titanButton, TitanActionEnum.QuickPicture))
        {
          scriptList.Insert(0, "IF quickMode = \"None\"");
          scriptList.Add("ELSEIF quickMode = \"Copy To Quick Picture\"");
          scriptList.Add("SetSymbol(thisObject, GetSymbol(quickSource))");
          scriptList.Add("IF quickOption = \"Copy Everything\"");
          scriptList.Add("SetText(thisObject, GetText(quickSource))");
          scriptList.Add("END");
          TitanAction titanAction = GetSpecificAction(titanButton, TitanActionEnum.QuickPicture);
          // SaveChanges is emitted only when every QuickPicture action on the board has the save
          // bit; a mixed board gets a warning and no save call.
          if (titanAction.HasFlag(TitanAction.SaveChangesBit))
          {
            if (AllQuickPicturesSaveChanges(titanBoard))
              scriptList.Add("SaveChanges()");
            else
              AddWarning(WarningTypeEnum.QuickPictureSave, titanBoard);
          }
          scriptList.Add("END");
          scriptList.Add("quickMode = \"None\"");
        }
        else
        {
          scriptList.Insert(0, "IF quickMode = \"None\"");
          scriptList.Add("ELSE");
          scriptList.Add("quickMode = \"None\"");
          scriptList.Add("END");
        }
      }

      ImportSimpleScript(atom, atomEventType, scriptList);
      ClearBlock(TitanBlockEnum.All);
    }

    // adds a script with no name or policy to the specified event
    // if the event already exists, script lines are added to the end
    // the atom has to already exist
    public void ImportSimpleScript(Atom atom, ScriptEventType atomEventType, List<string> scriptList)
    {
      // Finds the event of this type on the atom or creates and adds one, so the atom must already
      // exist.
      ScriptEvent atomScriptEvent = atom.Events.GetEvent(atomEventType);
      if (atomScriptEvent == null)
      {
        atomScriptEvent = new ScriptEvent(atomEventType, null);
        atom.Events.Add(atomScriptEvent);
      }
      // Lines are joined with CRLF; an existing script is kept and the new lines follow it.
      // Example: existing "A" plus [B, C] gives "A\r\nB\r\nC".
      if (atomScriptEvent.Script == null)
        atomScriptEvent.Script = string.Join("\r\n", scriptList.ToArray());
      else
        atomScriptEvent.Script = string.Format("{0}\r\n{1}", atomScriptEvent.Script, string.Join("\r\n", scriptList.ToArray()));
    }

    public void ImportSimpleScript(Atom atom, ScriptEventType atomEventType, string script)
    {
      // Wraps one script line in a list so both overloads share the same append rules.
      List<string> scriptList = new List<string>();
      scriptList.Add(script);
      ImportSimpleScript(atom, atomEventType, scriptList);
    }

    // assumes inputList is in Atlas format
    public List<TitanAction> ExtractMovableActions(TitanButton titanButton, TitanMovableTypeEnum titanMovableType)
    {
      // Returns an empty list for a button that is neither movable nor a target, has no actions,
      // or, for a gated type, has no If action at all.
      List<TitanAction> outputList = new List<TitanAction>();
      if (!titanButton.IsMovable && !titanButton.IsTarget)
        return outputList;
      if ((titanButton.ActionCount == 0) || ((titanMovableType != TitanMovableTypeEnum.None) && !HasSpecificAction(titanButton, TitanActionEnum.If)))
        return outputList;

      List<string> variableNameList = new List<string>();
      // Each gated type has one pair of lowercase gate variable names; None collects all eight so
      // that every gated block can be excluded.
      if (titanMovableType == TitanMovableTypeEnum.Target)
      {
        variableNameList.Add("svdestination");
        variableNameList.Add("svdestinationexists");
      }
      else if (titanMovableType == TitanMovableTypeEnum.Movable)
      {
        variableNameList.Add("svmovable");
        variableNameList.Add("svmovableexists");
      }
      else if (titanMovableType == TitanMovableTypeEnum.Source)
      {
        variableNameList.Add("svsource");
        variableNameList.Add("svsourceexists");
      }
      else if (titanMovableType == TitanMovableTypeEnum.LostMovable)
      {
        variableNameList.Add("svlostmovable");
        variableNameList.Add("svlostmovableexists");
      }
      else
      {
        variableNameList.Add("svdestination");
        variableNameList.Add("svdestinationexists");
        variableNameList.Add("svmovable");
        variableNameList.Add("svmovableexists");
        variableNameList.Add("svsource");
        variableNameList.Add("svsourceexists");
        variableNameList.Add("svlostmovable");
        variableNameList.Add("svlostmovableexists");
      }

      // For a gated type, collection starts at the first top-level If whose gate matches and stops
      // at the EndIf that closes it, so only the first matching block is returned. For None,
      // collection is on except inside matching blocks. Example: [Say, If svmovable, Play, EndIf,
      // If other, Beep, EndIf] gives [If svmovable, Play, EndIf] for Movable and [Say, If other,
      // Beep, EndIf] for None.
      int nestingLevel = 0;
      bool addIt = false;
      if (titanMovableType == TitanMovableTypeEnum.None)
        addIt = true;
      foreach (TitanAction action in titanButton.ActionList)
      {
        if (nestingLevel == 0)
        {
          if (action.ActionType == TitanActionEnum.If)
          {
            nestingLevel += 1;
            string gate, expected;
            // Only the first string of the If data, the gate variable, decides membership; it is
            // lowercased before the lookup.
            GetTwoStringsFromDataBuffer(action.Data, out gate, out expected);
            gate = gate.ToLower();
            if (variableNameList.Contains(gate))
            {
              if (titanMovableType == TitanMovableTypeEnum.None)
                addIt = false;
              else
                addIt = true;
            }
          }
          if (addIt)
            outputList.Add(action);
        }
        else
        {
          // The add happens before the depth check, so the closing EndIf of a collected block is
          // kept while that of an excluded block is dropped.
          if (addIt)
            outputList.Add(action);
          if (action.ActionType == TitanActionEnum.EndIf)
          {
            nestingLevel -= 1;
            if (nestingLevel == 0)
            {
              if (titanMovableType == TitanMovableTypeEnum.None)
                addIt = true;
              else if (addIt)
                break;
            }
          }
          else if (action.ActionType == TitanActionEnum.If)
            nestingLevel += 1;
        }
      }
      return outputList;
    }

    ///////////////////////////////////////////////////////////////////////////
    // message and preview conversion

    public void ExportMessageDisplay(TitanButton titanButton, TitanButton parentButton, TitanBoard titanBoard)
    {
      // Turns the board's message display into a MessageWindow under CurrentAtlasParent, copying
      // font, colours, border and response mode, and raises warnings for settings that are not
      // carried over.
      TitanMessage titanMessage = titanBoard.MessageDisplay;
      MessageWindow atomMessageWindow = new MessageWindow(LocalMainWindow);
      CurrentAtlasAtom = atomMessageWindow;
      CurrentAtlasParent.AddChild(CurrentAtlasAtom);
      ExportButtonName(titanButton, titanBoard);
      ExportButtonRegion(titanButton, parentButton);
      ExportButtonScan(titanButton, titanBoard);

      FontDescr fontDescr = ExportFont(titanButton.Status.Font);
      atomMessageWindow.PropertyFont = fontDescr;

      // The button body colour is used both as the window colour and as the text background
      // colour.
      atomMessageWindow.TextBackgroundColor = ConvertColor(titanButton.BodyColor);

      atomMessageWindow.PropertyColor = ConvertColor(titanButton.BodyColor);
      atomMessageWindow.PropertyTextColor = ConvertColor(titanButton.Status.Color);

      // Odd thicknesses get a square dashed border; even ones keep the window's default style.
      if (titanButton.Thickness % 2 == 1)
        atomMessageWindow.BorderStyle = ThemeLineStyle.SquareDash;

      // A zero converted thickness becomes a transparent border one unit wide instead of no
      // border.
      int thickness = ConvertThickness(titanButton.Thickness);
      if (thickness == 0)
      {
        atomMessageWindow.PropertyBorderColor = Color.Transparent;
        thickness = 1;
      }
      else
      {
        atomMessageWindow.PropertyBorderColor = ConvertColor(titanButton.BorderColor);
      }
      atomMessageWindow.PropertyBorderWidth = thickness;

      // A selectable display speaks when touched; otherwise a touch moves the cursor.
      if (titanBoard.MessageDisplay.IsSelectable)
        atomMessageWindow.ResponseType = MsgWndResponse.Speak;
      else
        atomMessageWindow.ResponseType = MsgWndResponse.MoveCursor;

      if (titanButton.IsShadowed || (titanButton.Corner != 0))
        AddWarning(WarningTypeEnum.MessageDisplayLook, titanBoard);

      atomMessageWindow.SymbolateHgt = ConvertDimension(titanMessage.PictureHeight);
      if (titanMessage.UseUniformLines || titanMessage.UseSelectAll || (titanMessage.HighlightTime > 0) || titanMessage.UseSayLetters || titanMessage.UseSayWords)
        AddWarning(WarningTypeEnum.MessageDisplayFunction, titanBoard);
    }

    /// <summary>
    /// Stands in for the preview display with a plain, non-selectable button showing the fixed text
    /// "Preview", and always raises the PreviewText warning.
    /// </summary>
    public void ExportPreviewDisplay(TitanButton titanButton, TitanButton parentButton, TitanBoard titanBoard)
    {
      AddWarning(WarningTypeEnum.PreviewText, titanBoard);
      Button atomButton = new Button(LocalMainWindow);
      CurrentAtlasButton = atomButton;
      CurrentAtlasAtom = CurrentAtlasButton;
      CurrentAtlasParent.AddChild(CurrentAtlasButton);
      CurrentAtlasButton.ButtonType = ButtonType.Standard;
      CurrentAtlasButton.SymbolLayout = SmartSymLayout.LabelOnlyCenter;
      CurrentAtlasButton.Selectable = false;
      CurrentAtlasButton.Shape = ShapeType.Rectangle;

      ExportButtonName(titanButton, titanBoard);
      ExportButtonRegion(titanButton, parentButton);
      ExportButtonGraphics(titanButton, titanBoard);
      ExportButtonStyle(titanButton, titanBoard);

      CurrentAtlasButton.MarkedUpText = "Preview";
      CurrentAtlasButton.TextColor = ConvertColor(titanButton.Status.Color);
      FontDescr fd = ExportFont(titanButton.Status.Font);
      // Here the Font is built from the descriptor, whereas the other exporters assign
      // PropertyFont directly.
      Font targetFont = fd.GetFont();
      CurrentAtlasButton.Font = targetFont;
    }

    ///////////////////////////////////////////////////////////////////////////
    // widget conversion

    public void ExportPredictionButton(TitanButton titanButton, TitanButton parentButton, TitanBoard titanBoard)
    {
      // Builds a word-prediction button that fills its layout. It becomes the current button
      // before the helper calls, and its actions are converted last, after all properties are set.
      Button atomButton = new Button(LocalMainWindow);
      CurrentAtlasButton = atomButton;
      CurrentAtlasAtom = CurrentAtlasButton;
      CurrentAtlasParent.AddChild(CurrentAtlasButton);

      CurrentAtlasButton.ButtonType = ButtonType.WordPredictor;
      CurrentAtlasButton.LayoutType = AtomLayoutType.Fill;
      CurrentAtlasButton.LayoutEnabled = true;
      CurrentAtlasButton.Shape = ShapeType.Rectangle;
      CurrentAtlasButton.SymbolLayout = SmartSymLayout.LabelOnlyCenter;
      CurrentAtlasButton.VertJust = VerticalJust.Center;
      // Center maps to centred, Near to left, and every other alignment to right.
      if (titanButton.Status.HorizontalAlign == StringAlignment.Center)
        CurrentAtlasButton.HorzJust = HorizontalJust.Center;
      else if (titanButton.Status.HorizontalAlign == StringAlignment.Near)
        CurrentAtlasButton.HorzJust = HorizontalJust.Left;
      else
        CurrentAtlasButton.HorzJust = HorizontalJust.Right;
      AddWarning(WarningTypeEnum.Prediction, titanBoard);

      ExportButtonName(titanButton, titanBoard);
      ExportButtonRegion(titanButton, parentButton);
      ExportButtonGraphics(titanButton, titanBoard);
      ExportButtonStatus(titanButton, titanBoard);
      ExportButtonStyle(titanButton, titanBoard);
      ExportButtonScan(titanButton, titanBoard);
      ExportButtonPreview(titanButton, titanBoard);

      CurrentAtlasButton.TextColor = ConvertColor(titanButton.Status.Color);
      FontDescr fd = ExportFont(titanButton.Status.Font);
      CurrentAtlasButton.PropertyFont = fd;

      ExportButtonActions(titanButton, titanBoard);
    }

    /// <summary>
    /// Sets the text of the existing CurrentAtlasButton from a quick action, so that button must
    /// already be current. Day, date, time and file name actions map to embedded variables,
    /// QuickText uses its own string, and any other action type passes null to
    /// ConvertEmbeddedToEmbedded.
    /// </summary>
    public void ExportQuickLabel(TitanAction specialAction, TitanButton titanButton, TitanBoard titanBoard)
    {
      CurrentAtlasButton.ButtonType = ButtonType.Standard;
      string specialContent = null;
      if (specialAction.ActionType == TitanActionEnum.QuickDay)
        specialContent = "{svDay}";
      if (specialAction.ActionType == TitanActionEnum.QuickDate)
        specialContent = "{svDay}, {svDate}";
      if (specialAction.ActionType == TitanActionEnum.QuickTime)
        specialContent = "{svTime}";
      if (specialAction.ActionType == TitanActionEnum.QuickMessageFileName)
        specialContent = "{svMessageFile}";
      if (specialAction.ActionType == TitanActionEnum.QuickText)
        specialContent = specialAction.GetString();
      string markedUpText = ConvertEmbeddedToEmbedded(specialContent, titanButton, titanBoard);
      CurrentAtlasButton.MarkedUpText = markedUpText;

      CurrentAtlasButton.TextColor = ConvertColor(titanButton.Status.Color);
      FontDescr fd = ExportFont(titanButton.Status.Font);
      CurrentAtlasButton.PropertyFont = fd;
      if (specialAction.ActionType == TitanActionEnum.QuickText)
        AddWarning(WarningTypeEnum.QuickTextAlignment, titanBoard);

      // Near alignment puts the label right of the symbol, Far puts it left, and anything else
      // shows the label alone, centred.
      if (titanButton.Status.HorizontalAlign == StringAlignment.Near)
        CurrentAtlasButton.SymbolLayout = SmartSymLayout.LabelRightSymbolLeft;
      else if (titanButton.Status.HorizontalAlign == StringAlignment.Far)
        CurrentAtlasButton.SymbolLayout = SmartSymLayout.LabelLeftSymbolRight;
      else
        CurrentAtlasButton.SymbolLayout = SmartSymLayout.LabelOnlyCenter;
    }

    /// <summary>
    /// Collects the buttons whose ParentButton is the given one and, when recursion is on, their
    /// descendants after them. Example: A with children B and C, where B contains D, gives [B, C,
    /// D].
    /// </summary>
    public List<TitanButton> GenerateChildList(TitanButton parentButton, TitanBoard titanBoard, bool useRecursion)
    {
      List<TitanButton> outputList = new List<TitanButton>();
      foreach (TitanButton b in titanBoard.ButtonList)
      {
        if (b.ParentButton == parentButton)
          outputList.Add(b);
      }

      if (!useRecursion)
        return outputList;

      // The loop runs over a snapshot because descendants are appended to outputList during it;
      // only buttons with a non-null ChildButton are descended into.
      foreach (TitanButton b in outputList.ToList())
      {
        if (b.ChildButton != null)
        {
          List<TitanButton> supplementalList = GenerateChildList(b, titanBoard, true);
          if (supplementalList.Count > 0)
          {
            foreach (TitanButton added in supplementalList)
            {
              outputList.Add(added);
            }
          }
        }
      }
      return outputList;
    }

    // some buttons don't have names for the button editor
    // normally generate them when exporting
    // also generate conflicts
    public void EstablishButtonNames(TitanBoard titanBoard)
    {
      // Existing names are recorded lowercased first, with the first button keeping a duplicate
      // name, so generated names avoid every existing one.
      int countForNames = 1;
      Dictionary<string, TitanButton> nameTable = new Dictionary<string, TitanButton>();
      foreach (TitanButton b in titanBoard.ButtonList)
      {
        if (b.HasName)
        {
          TitanButton c = b;
          if (!nameTable.Where(z => z.Key == c.Name.ToLower()).Any())
            nameTable.Add(b.Name.ToLower(), b);
        }
      }
      foreach (TitanButton b in titanBoard.ButtonList)
      {
        if (!b.HasName)
        {
          if (b.ButtonType == TitanButtonType.Message)
          {
            b.Name = "message_window";
            // The message window and preview always get fixed names, and the indexer overwrites
            // any earlier entry under that name.
            nameTable[b.Name.ToLower()] = b;
          }
          else if (b.ButtonType == TitanButtonType.Preview)
          {
            b.Name = "preview_button";
            nameTable[b.Name.ToLower()] = b;
          }
          else
          {
            // The counter is shared across buttons and skips taken names. Example: with "Button_2"
            // already present, the first unnamed button gets button_1 and the next gets button_3.
            do
            {
              b.Name = string.Format("button_{0}", countForNames++);
            } while (nameTable.ContainsKey(b.Name));
            nameTable.Add(b.Name, b);
          }
        }
      }
    }

    public bool HasBackgroundImage(TitanBoard titanBoard)
    {
      // True when any bitmap or metafile on the background button passes IsBackgroundImage;
      // GetBackgroundGraphic runs the same test and returns that first item instead.
      foreach (TitanItem titanItem in titanBoard.BackgroundButton.ItemList)
      {
        if ((titanItem is TitanBitmapItem) || (titanItem is TitanMetafileItem))
        {
          if (IsBackgroundImage(titanBoard, titanItem))
            return true;
        }
      }
      return false;
    }

    public TitanItem GetBackgroundGraphic(TitanBoard titanBoard)
    {
      foreach (TitanItem titanItem in titanBoard.BackgroundButton.ItemList)
      {
        if ((titanItem is TitanBitmapItem) || (titanItem is TitanMetafileItem))
        {
          if (IsBackgroundImage(titanBoard, titanItem))
            return titanItem;
        }
      }
      return null;
    }

    /// <summary>
    /// A picture counts as the background when its box equals the background button's, or when its
    /// left and top lie within ±5000 of the origin and its right and bottom edges lie within about
    /// 5000 of the button's. Example: button (0, 0, 10000, 8000) and picture (100, 200, 9000, 7000)
    /// give differences of 900 and 800, so it counts.
    /// </summary>
    public bool IsBackgroundImage(TitanBoard titanBoard, TitanItem titanPicture)
    {
      TitanButton titanButton = titanBoard.BackgroundButton;
      if (titanPicture.BoundingBox == titanButton.BoundingBox)
        return true;
      if ((titanPicture.BoundingBox.Left > -5000) && (titanPicture.BoundingBox.Left < 5000))
      {
        if ((titanPicture.BoundingBox.Top > -5000) && (titanPicture.BoundingBox.Top < 5000))
        {
          int widthDiff = titanBoard.BackgroundButton.BoundingBox.Right - titanPicture.BoundingBox.Right;
          int heightDiff = titanBoard.BackgroundButton.BoundingBox.Bottom - titanPicture.BoundingBox.Bottom;
          if ((widthDiff >= -5000) && (widthDiff < 5000) && (heightDiff > -5000) && (heightDiff < 5000))
            return true;
        }
      }
      return false;
    }

    ///////////////////////////////////////////////////////////////////////////
    // board path list operations (not part of TitanBoard because there are differences among systems)

    // this method is for when you need to load more boards, cross-referenced in button actions
    // also, rootPath constrains what is added, for when converting from a subfolder, for safety
    // looks for any action with a reference to a board
    // does not help out with indirect (i.e., variable) references
    public void ExpandBoardPathList(List<string> boardPathList, int boardLimit, string rootPath)
    {
      // The root is lowercased and given backslashes so it can be matched against lowercased
      // candidate paths.
      if (rootPath != null)
        rootPath = rootPath.ToLower().Replace('/', '\\');
      // The list grows while it is walked by index, so every newly added board is loaded and
      // scanned for further references in turn; boards that fail to load are skipped.
      for (int index = 0; index < boardPathList.Count; index++)
      {
        TitanBoard titanBoard = TitanHelper.LoadBoard(boardPathList[index]);
        if (titanBoard != null)
        {
          List<TitanAction> actionList = GetSpecificActionList(titanBoard, TitanActionEnum.AnyNamedBoardChange);
          foreach (TitanAction action in actionList)
          {
            string name = action.GetString();
            name = name.Replace('/', '\\');
            // A single leading backslash is dropped to make the name relative, while a double one
            // is kept as a network path.
            if ((name.Length > 1) && (name[0] == '\\') && (name[1] != '\\'))
              name = name.Substring(1);
            if (ContainsVariable(name))
              continue;
            string combinedPath = ConstructBoardPath(name, titanBoard);
            // Only references to existing files under the root are added, compared
            // case-insensitively against existing entries, and added with their original case.
            if (System.IO.File.Exists(combinedPath))
            {
              string path = combinedPath.ToLower();
              if ((rootPath != null) && !path.StartsWith(rootPath))
                continue;
              bool found = false;
              foreach (string entry in boardPathList)
              {
                if (string.CompareOrdinal(path, entry.ToLower()) == 0)
                {
                  found = true;
                  break;
                }
              }
              if (!found)
              {
                boardPathList.Add(combinedPath);
                // The limit is checked after each addition and again after each board, so the scan
                // stops as soon as the list reaches boardLimit.
                if (boardPathList.Count >= boardLimit)
                  break;
              }
            }
          }
          if (boardPathList.Count >= boardLimit)
            break;
        }
      }
    }

    // for creating a board path entry from a general value
    public string ConstructBoardPath(string boardName, TitanBoard referenceTitanBoard)
    {
      // The .bm2 extension is added unless already present in any case. Example: "menu.BM2" is
      // kept, "menu.txt" becomes "menu.txt.bm2".
      string extension = System.IO.Path.GetExtension(boardName);
      if (extension == null || extension.ToLower() != ".bm2")
        boardName = boardName + ".bm2";
      // Network paths and paths containing a colon are returned as they are; anything else is
      // taken as relative to the referencing board's folder.
      if (boardName.StartsWith(@"\\") || boardName.Contains(@":"))
        return boardName;
      return CombinePathElements(referenceTitanBoard.Folder, boardName);
    }

    // for when you want to check for a menu
    // callers will probably call ConstructBoardPath to make it usable 
    public TitanButton GetSpecificButton(TitanBoard titanBoard, TitanButtonType buttonType)
    {
      // Returns the first button of the requested type in list order, or null when none exists.
      foreach (TitanButton button in titanBoard.ButtonList)
      {
        if (button.ButtonType == buttonType)
          return button;
      }
      return null;
    }

    // quickPictures should either all save or all not save for atomValue
    public bool AllQuickPicturesSaveChanges(TitanBoard titanBoard)
    {
      // Returns true when every QuickPicture action on the board has the save bit, which includes
      // a board without any QuickPicture.
      List<TitanAction> actionList = GetSpecificActionList(titanBoard, TitanActionEnum.QuickPicture);
      foreach (TitanAction action in actionList)
      {
        if (!action.HasFlag(TitanAction.SaveChangesBit))
          return false;
      }
      return true;
    }

    // for when you're really sure
    public bool HasSpecificAction(TitanBoard titanBoard, TitanActionEnum targetActionType)
    {
      // Checks every button of the board and then every macro, stopping at the first match.
      foreach (TitanButton button in titanBoard)
      {
        if (HasSpecificAction(button, targetActionType))
          return true;
      }
      foreach (TitanMacro titanMacro in titanBoard.MacroList)
      {
        if (HasSpecificAction(titanMacro, targetActionType))
          return true;
      }
      return false;
    }

    public bool HasSpecificAction(TitanMacro titanMacro, TitanActionEnum targetActionType)
    {
      return HasSpecificAction(titanMacro.ActionList, targetActionType);
    }

    public bool HasSpecificAction(TitanButton titanButton, TitanActionEnum targetActionType)
    {
      return HasSpecificAction(titanButton.ActionList, targetActionType);
    }
  }
}
