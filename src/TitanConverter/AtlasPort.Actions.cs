/*
 * Translates one Titan button action into a list of Atlas script lines. Each public method covers
 * one family of action types with a switch. Multi-line sequences go straight into actionList, and
 * at most one single call is held in functionCall and appended after them. Features with no Atlas
 * form record a warning on the board through AddWarning instead of emitting a line.
 * ExportActionBlock keeps IF/ELSEIF/ELSE/END and RANDOM nesting in block state shared across
 * calls, so the order in which actions are passed in decides how those lines match up.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace PelteMex.TitanConverter
{
    public partial class AtlasPort
    {
        /// <summary>
        /// Builds the lines for the SetProperties, SetLabel, SetPosition and SetPicture actions;
        /// any other type gets no lines except a possible SaveChanges(). Each branch first resolves
        /// the target: "@" becomes thisObject, and any other name goes through
        /// ConvertEmbeddedToAction. The result holds the actionList sequence first, then
        /// functionCall if it was set, then SaveChanges() when SaveChangesBit is set.
        /// </summary>
        public List<string> ExportActionSet( TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard )
        {
            string objectName;
            // Stays null in branches that write only into actionList, so nothing extra is appended
            // for them at the end.
            string functionCall = null;
            List<string> actionList = new List<string>();

            switch (titanAction.ActionType)
            {
                case TitanActionEnum.SetProperties:
                    // Change a color, border thickness, visibility, or selectability.
                    objectName = titanAction.GetString();
                    // The test runs before any conversion, so only a literal "@" maps to
                    // thisObject; every other name, embedded or not, is passed to
                    // ConvertEmbeddedToAction.
                    if (objectName == "@")
                    {
                        objectName = "thisObject";
                    }
                    else
                    {
                        objectName = ConvertEmbeddedToAction(objectName, titanButton, titanBoard);
                    }
                    // The array is read by position: background color, border color, border width,
                    // text color, transparency. UInt32.MaxValue in a slot means that property is
                    // left alone, so only slots holding another value produce a line.
                    uint[] setPropertiesParameters = GetSetPropertiesParameters(titanAction.Data);
                    uint backgroundColor = setPropertiesParameters[0];
                    uint borderColor = setPropertiesParameters[1];
                    uint borderWidth = setPropertiesParameters[2];
                    uint textColor = setPropertiesParameters[3];
                    uint transparency = setPropertiesParameters[4];
                    // Lines come out in a fixed order (background, border color, text color,
                    // border width), not the array order. For example, with only border width and
                    // text color set, SetTextColor is listed before SetBorderWidth.
                    if (backgroundColor != UInt32.MaxValue)
                    {
                        actionList.Add( String.Format("SetColor({0}, {1})", objectName, GetNewColorScript(backgroundColor)) );
                    }
                    if (borderColor != UInt32.MaxValue)
                    {
                        actionList.Add( String.Format("SetBorderColor({0}, {1})", objectName, GetNewColorScript(borderColor)) );
                    }
                    if (textColor != UInt32.MaxValue)
                    {
                        actionList.Add( String.Format("SetTextColor({0}, {1})", objectName, GetNewColorScript(textColor)) );
                    }
                    if (borderWidth != UInt32.MaxValue)
                    {
                        // The border width goes to ConvertDimension unscaled, while SetPosition
                        // below multiplies plain numbers by 100 before the same conversion.
                        actionList.Add( String.Format("SetBorderWidth({0}, {1})", objectName, ConvertDimension((int)borderWidth)) );
                    }
                    // Check for visibility flags.
                    if( (titanAction.Flags & TitanAction.UseHiddenBits) != 0x00 )
                    {
                        // The set bit wins over the unset bit when both are present. If a hidden
                        // bit is set but neither of these two is, the emitted line negates
                        // GetHidden at run time, toggling visibility.
                        if( titanAction.HasFlag(TitanAction.UseHiddenSetBit) )
                        {
                            actionList.Add( String.Format("Hide({0})", objectName) );
                        }
                        else if( titanAction.HasFlag(TitanAction.UseHiddenUnsetBit) )
                        {
                            actionList.Add( String.Format("Show({0})", objectName) );
                        }
                        else
                        {
                            actionList.Add( String.Format("SetHidden({0}, !GetHidden({0}))", objectName) );
                        }
                    }
                    // Check for selectability flags.
                    if( (titanAction.Flags & TitanAction.UseUnselectBits) != 0x00 )
                    {
                        // Same three-way choice for selectability, with the sense reversed: the
                        // unselect set bit yields FALSE, the unselect unset bit yields TRUE, and
                        // otherwise GetSelectable is inverted at run time.
                        if( titanAction.HasFlag(TitanAction.UseUnselectSetBit) )
                        {
                            actionList.Add( String.Format("SetSelectable({0}, FALSE)", objectName ));
                        }
                        else if( titanAction.HasFlag(TitanAction.UseUnselectUnsetBit) )
                        {
                            actionList.Add( String.Format("SetSelectable({0}, TRUE)", objectName ));
                        }
                        else
                        {
                            actionList.Add( String.Format("SetSelectable({0}, !GetSelectable({0}))", objectName ));
                        }
                    }
                    // This branch never assigns functionCall, so its output is only the actionList
                    // lines plus a possible SaveChanges().
                    break;

                case TitanActionEnum.SetLabel:
                    // Set the button label, prefix and/or suffix.  This is a SET action, which uses a typical String-String
                    // parameter block.
                    string labelMarkup;
                    // The buffer holds two strings: the target object name, then the label text.
                    GetTwoStringsFromDataBuffer(titanAction.Data, out objectName, out labelMarkup);
                    if( objectName == "@" )
                    {
                        objectName = "thisObject";
                    }
                    else
                    {
                        objectName = ConvertEmbeddedToAction(objectName, titanButton, titanBoard);
                    }
                    // A format marker has the shape "<@X>", with the letter at index 2 and '>' at
                    // index 3. The length test needs at least one character after it, so a bare
                    // "<@B>" stays as label text. Example: "<@C>Hello" adds the warning, reads 'C'
                    // and leaves "Hello".
                    if (labelMarkup.StartsWith("<@") && labelMarkup.Length > 4 && labelMarkup[3] == '>')
                    {
                        AddWarning(WarningTypeEnum.FormatMarker, titanBoard);

                        char markupType = labelMarkup[2];
                        // Only the four marker characters are removed; the rest of the label is
                        // kept whole.
                        labelMarkup = labelMarkup.Substring(4);

                        switch (markupType)
                        {
                            case 'B':
                                break;
                            case 'C':
                                break;
                            case 'T':
                                break;
                            default:
                                break;
                        }
                        
                    }

                    // Label can be encoded to store returns, which are used to delimit font data.
                    labelMarkup = labelMarkup.Replace("\\r", "\r\n");
                    // By this point the two-character sequence backslash-r has already become a
                    // CRLF pair. This check only adds a warning; the text still goes through
                    // ConvertEmbeddedToExpression below in either case.
                    if ( ContainsLiveVariable(labelMarkup) )
                    {
                        // SetLabel can sometimes contain live variables, which we don't want to convert to
                        // embedded actions.
                        AddWarning(WarningTypeEnum.SetLabelLive, titanBoard);
                    }
                    labelMarkup = ConvertEmbeddedToExpression(labelMarkup, titanButton, titanBoard);
                    // The converted label is placed verbatim as the second argument, with no
                    // quotes added here.
                    functionCall = String.Format("SetText({0}, {1})", objectName, labelMarkup);
                    break;

                case TitanActionEnum.SetPosition:
                    // Change the position or alignment of the object.
                    string yPosition;
                    // yPosition receives the whole second string, which holds either one combined
                    // value or an x and y pair.
                    GetTwoStringsFromDataBuffer(titanAction.Data, out objectName, out yPosition);
                    if( objectName == "@" )
                    {
                        objectName = "thisObject";
                    }
                    else
                    {
                        objectName = ConvertEmbeddedToAction(objectName, titanButton, titanBoard);
                    }
                    // Splitting on spaces, commas and tabs with empty entries dropped turns "10,
                    // 20" into ["10", "20"]; only the first two tokens are used below.
                    var strings = yPosition.Split( new char[]{ ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries );
                    // A single token is handled only when the whole string is wrapped in braces,
                    // such as "{pos}". A lone number such as "10" matches neither inner test and
                    // yields no position line.
                    if (strings.Length == 1)
                    {
                        // We may have a variable supplying the combined x and y values.
                        if( yPosition.StartsWith("{") && yPosition.EndsWith("}") )
                        {
                            // It's a variable.
                            yPosition = ConvertEmbeddedToExpression(yPosition, titanButton, titanBoard);
                            // With one combined value, offset mode emits MovePosition. Center mode
                            // wraps the value in NewPosition to read its x and y, subtracts half
                            // the object's width and height, and writes that line straight into
                            // actionList. Otherwise a plain SetPosition is used.
                            if (titanAction.HasFlag(TitanAction.UseOffsetBit))
                            {
                                functionCall = String.Format("MovePosition({0}, {1})", objectName, yPosition);
                            }
                            else if (titanAction.HasFlag(TitanAction.UseCenterBit))
                            {
                                // Position is center.
                                actionList.Add(String.Format("SetPosition({0}, GetXpos(NewPosition({1})) - GetWidth({0})/2, GetYpos(NewPosition({1})) - GetHeight({0})/2)", objectName, yPosition));
                            }
                            else
                            {
                                // Here the combined value is the only coordinate argument to
                                // SetPosition.
                                functionCall = String.Format("SetPosition({0}, {1})", objectName, yPosition);
                            }
                        }
                    }
                    else
                    {
                        // The xPosition and yPosition might be in raw form, converted to a variable, or vice versa.
                        string xPosition = ConvertEmbeddedToExpression(strings[0], titanButton, titanBoard);
                        // Each token is converted on its own, so one side may become a variable
                        // expression while the other stays a raw number.
                        string yPositionExpression = ConvertEmbeddedToExpression(strings[1], titanButton, titanBoard);
                        // Only a token that is still a plain number after conversion is scaled: it
                        // is multiplied by 100 and passed to ConvertDimension, so "12" becomes
                        // ConvertDimension(1200). Variable expressions pass through unscaled.
                        if( IsNumber(xPosition) )
                        {
                            xPosition = ConvertDimension(System.Convert.ToInt32(xPosition) * 100).ToString();
                        }
                        if (IsNumber(yPositionExpression) )
                        {
                            yPositionExpression = ConvertDimension(System.Convert.ToInt32(yPositionExpression) * 100).ToString();
                        }
                        // The same three modes apply to an x and y pair. In center mode the point
                        // is shifted by half the object's size at run time; for example, center
                        // (500, 300) on a 100 by 40 object puts its top-left at (450, 280).
                        if (titanAction.HasFlag(TitanAction.UseOffsetBit))
                        {
                            functionCall = String.Format("MovePosition({0}, {1}, {2})", objectName, xPosition, yPositionExpression);
                        }
                        else if (titanAction.HasFlag(TitanAction.UseCenterBit))
                        {
                            // Position is center.
                            functionCall = String.Format("SetPosition({0}, {1} - GetWidth({0})/2, {2} - GetHeight({0})/2)", objectName, xPosition, yPositionExpression);
                        }
                        else
                        {
                            functionCall = String.Format("SetPosition({0}, {1}, {2})", objectName, xPosition, yPositionExpression);
                        }
                    }
                    break;
                    
                case TitanActionEnum.SetPicture:
                    // Set the symbol, local symbol, word path (up and down).
                    string pictureData;
                    int pictureDataIndex;
                    GetTwoStringsFromDataBufferSafely(titanAction.Data, out objectName, out pictureData);
                    // This offset is computed from the raw strings before objectName is rewritten
                    // below. It counts one position per character of each string plus two, and the
                    // 'd' branch reads embedded image bytes from there to the end of Data.
                    // Example: object "btn" and picture data "dm" give 3 + 2 + 2 = 7.
                    pictureDataIndex = objectName.Length + pictureData.Length + 2;
                    if( objectName == "@" )
                    {
                        objectName = "thisObject";
                    }
                    else
                    {
                        objectName = ConvertEmbeddedToAction(objectName, titanButton, titanBoard);
                    }
                    // Only the first character picks the picture source. Index 0 throws on an
                    // empty pictureData, and the 'b', 'i' and 's' branches expect a second
                    // character followed by the payload from index 2 on.
                    switch (pictureData[0])
                    {
                        // 'b' copies another object's symbol. The payload from index 2 names the
                        // source object, and "@" at index 2 means the button itself.
                        case 'b':
                            string newSymbol = "thisObject";
                            if (pictureData[2] != '@')
                            {
                                newSymbol = ConvertEmbeddedToExpression(pictureData.Substring(2), titanButton, titanBoard);
                            }
                            functionCall = String.Format("SetSymbol({0}, GetSymbol({1}))", objectName, newSymbol);
                            break;
                        case 'i':
                            // 'i' adds the "SYM:" prefix before conversion, so embedded parts of
                            // the name are still converted inside the prefixed string.
                            string symbol = String.Format("SYM:{0}", pictureData.Substring(2));
                            symbol = ConvertEmbeddedToExpression(symbol, titanButton, titanBoard);
                            functionCall = String.Format("SetSymbol({0}, {1})", objectName, symbol);
                            break;
                        case 's':
                            string wordPath = pictureData.Substring(2);
                            // 's' picks a symbol by word. A "&&" prefix emits a guarded block that
                            // calls SetSymbol only when BestSymbolForWord returns something other
                            // than NULL, so the current symbol is kept on no match. A "!!" prefix
                            // is also stripped by two characters but assigns the result directly,
                            // as a path with no prefix does.
                            if( wordPath.StartsWith("&&") )
                            {
                                // Special case.
                                wordPath = wordPath.Substring("&&".Length);
                                wordPath = ConvertEmbeddedToExpression(wordPath, titanButton, titanBoard);
                                // The local holds the lookup result, so it is computed once and
                                // used for both the NULL test and the assignment.
                                actionList.Add( String.Format("LOCAL _symbolMatch = BestSymbolForWord({0})", wordPath) );
                                actionList.Add( "IF _symbolMatch != NULL" );
                                actionList.Add( String.Format("SetSymbol({0}, _symbolMatch)", objectName) );
                                actionList.Add( "END" );
                            }
                            else if( wordPath.StartsWith("!!") )
                            {
                                // Special case.
                                wordPath = wordPath.Substring("&&".Length);
                                wordPath = ConvertEmbeddedToExpression(wordPath, titanButton, titanBoard);
                                functionCall = String.Format("SetSymbol({0}, BestSymbolForWord({1}))", objectName, wordPath);
                            }
                            else
                            {
                                wordPath = ConvertEmbeddedToExpression(wordPath, titanButton, titanBoard);
                                functionCall = String.Format("SetSymbol({0}, BestSymbolForWord({1}))", objectName, wordPath);
                            }
                            break;
                        case 'd':
                            // Embedded picture data.
                            // Cases:  
                            //      di - Image in BMP format.
                            //      dm - Image in Metafile format.
                            bool isMetafile = false;
                            // In this branch, index 1 holds the format letter. 'm' means a
                            // metafile, and any other letter is treated as BMP symbol data.
                            if (pictureData[1] == 'm')
                            {
                                isMetafile = true;
                            }
                            // The key stays null when loading fails, which sends the code to the
                            // warning below instead of emitting SetSymbol.
                            string embeddedImageKey = null;
                            if (isMetafile)
                            {
                                // Metafile.
                                try
                                {
                                    // The stream reads the trailing bytes of Data in place,
                                    // starting at pictureDataIndex. Any exception from the stream,
                                    // the Metafile or CreateLinkedImage is swallowed, and
                                    // embeddedImageKey stays null.
                                    MemoryStream ms = new MemoryStream(titanAction.Data, pictureDataIndex, titanAction.Data.Length - pictureDataIndex);
                                    Metafile metafile = new Metafile(ms);
                                    // The key returned here is later written into the script as a
                                    // quoted string.
                                    embeddedImageKey = LocalMediaManager.CreateLinkedImage(metafile);
                                    metafile.Dispose();
                                    ms.Dispose();
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                // Symbol.
                                try
                                {
                                    // BMP path: the trailing bytes are copied into the helper's
                                    // Buffer, GetBmpBuffer produces the bytes given to Bitmap, and
                                    // the bitmap is handed to CreateLinkedImage. Failures are
                                    // swallowed as in the metafile path.
                                    TitanSymbolHelper ss = new TitanSymbolHelper();
                                    ss.Buffer = new byte[titanAction.Data.Length - pictureDataIndex];
                                    Array.Copy(titanAction.Data, pictureDataIndex, ss.Buffer, 0, ss.Buffer.Length);
                                    MemoryStream ms = new MemoryStream(ss.GetBmpBuffer());
                                    Bitmap bitmap = new Bitmap(ms);
                                    embeddedImageKey = LocalMediaManager.CreateLinkedImage(bitmap);
                                    bitmap.Dispose();
                                    ms.Dispose();
                                }
                                catch
                                {
                                }
                            }
                            // An empty key is handled like a failure: no SetSymbol line, only the
                            // SetPictureData warning.
                            if( !String.IsNullOrEmpty(embeddedImageKey) )
                            {
                                // Unlike the other picture sources, which pass expressions, the
                                // key is written as a quoted string literal.
                                functionCall = String.Format("SetSymbol({0}, \"{1}\")", objectName, embeddedImageKey);
                            }
                            else 
                            {
                                AddWarning(WarningTypeEnum.SetPictureData, titanBoard);
                            }
                            break;
                        // 'n', 'u' and unknown source letters produce no picture line; only the
                        // overlay warning and SaveChanges() below can still apply.
                        case 'n':
                            break;
                        case 'u':
                            // Unused.
                            break;
                        default:
                            break;
                    }
                    // Because this check runs after the switch, the overlay warning is added
                    // whichever picture source was chosen.
                    if( titanAction.HasFlag(TitanAction.AddPictureBit) )
                    {
                        AddWarning(WarningTypeEnum.SetPictureOverlay, titanBoard);
                    }
                    break;
            }

            // Appending functionCall after actionList lets a branch use both, with any multi-line
            // sequence running before the single call.
            if (functionCall != null)
            {
                actionList.Add(functionCall);
            }

            // Check for remote save.
            if (titanAction.HasFlag(TitanAction.SaveChangesBit))
            {
                AddWarning(WarningTypeEnum.SetButtonXSaveChanges, titanBoard);
                actionList.Add("SaveChanges()");
            } 

            return actionList;
        }

        /// <summary>
        /// Maps message-file actions to fixed script calls. OK, Cancel, NextFiles and PrevFiles
        /// emit no line, only a MessageFile warning. Types not listed return an empty list without
        /// any warning.
        /// </summary>
        public List<string> ExportActionMessageFile( TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard )
        {
            string functionCall = null;
            List<string> actionList = new List<string>();
           
            switch (titanAction.ActionType)
            {
                case TitanActionEnum.OpenMessageFile:
                    functionCall = "LoadText()";
                    break;
                case TitanActionEnum.SaveMessageFile:
                    functionCall = "SaveText()";
                    break;
                case TitanActionEnum.SaveMessageFileAs:
                    functionCall = "SaveTextAs()";
                    break;
                case TitanActionEnum.OK:
                    // Not supported.
                    AddWarning(WarningTypeEnum.MessageFile, titanBoard);
                    break;
                case TitanActionEnum.Cancel:
                    // Not supported.
                    AddWarning(WarningTypeEnum.MessageFile, titanBoard);
                    break;
                case TitanActionEnum.NextFiles:
                case TitanActionEnum.PrevFiles:
                    // Not supported.
                    AddWarning(WarningTypeEnum.MessageFile, titanBoard);
                    break;
                case TitanActionEnum.NewMessageFile:
                    functionCall = "FileNew()";
                    break;
            }

            if (functionCall != null)
            {
                actionList.Add(functionCall);
            }
            
            return actionList;
        }

        /// <summary>
        /// Emits playback lines for PlaySound and PlayMovie; any other type returns an empty list.
        /// </summary>
        public List<string> ExportActionMedia( TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard )
        {
            string functionCall = null;
            List<string> actionList = new List<string>();

            switch (titanAction.ActionType)
            {
                case TitanActionEnum.PlaySound:
                    // Play a sound file.
                    string soundFileIdentifier = CreateSoundIdentifier(titanAction, titanBoard);
                    // The identifier from CreateSoundIdentifier is wrapped in quotes, so it is
                    // written as a string literal.
                    functionCall = String.Format("PlaySound(\"{0}\", TRUE)", soundFileIdentifier);
                    break;
                // With flag 0x02 set, PopupVideo gets only the identifier. Without it, the video
                // is given explicit bounds through a two-line sequence.
                case TitanActionEnum.PlayMovie:
                    // Play a video file.  
                    if( titanAction.HasFlag( 0x02 ) )
                    {
                        // Fullscreen
                        functionCall = String.Format("PopupVideo(\"{0}\")", CreateVideoIdentifier(titanAction, titanBoard));
                    }
                    else
                    {
                        // By default the bounds come from the button's own screen rectangle.
                        // PlayMovieInMessageDisplay swaps in the rectangle of the screen object
                        // named "message_window".
                        string rectangleTarget = "GetScreenRectangle(thisObject)";
                        if( titanAction.HasFlag( TitanAction.PlayMovieInMessageDisplay ) )
                        {
                            // Current Window Object
                            rectangleTarget = "GetScreenRectangle(GetScreenObject(\"message_window\"))";
                        }
                        
                        // The rectangle is stored once in a local and read four times for x, y,
                        // width and height. Both lines go into actionList, so functionCall stays
                        // null on this path.
                        actionList.Add( String.Format("LOCAL videoRectangle = {0}", rectangleTarget) );
                        actionList.Add( String.Format("PopupVideo(\"{0}\", GetXpos(videoRectangle), GetYpos(videoRectangle), GetWidth(videoRectangle), GetHeight(videoRectangle))", CreateVideoIdentifier(titanAction, titanBoard)) );
                    }
                    break;
            }

            if (functionCall != null)
            {
                actionList.Add(functionCall);
            }
            
            return actionList;
        }

        /// <summary>
        /// Every listed type leaves functionCall null and adds nothing, so this method always
        /// returns an empty list.
        /// </summary>
        public List<string> ExportActionLegacy( TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard )
        {
            string functionCall = null;
            List<string> actionList = new List<string>();

            // X10 and Animate should be handled elsewhere.
            switch (titanAction.ActionType)
            {
                case TitanActionEnum.X10:
                    break;
                case TitanActionEnum.Animate:
                    break;
                case TitanActionEnum.NotAButton:
                    break;
                case TitanActionEnum.NotAGroup:
                    break;
                case TitanActionEnum.SetPicture:
                    break;
                case TitanActionEnum.SetLabel:
                    break;
                case TitanActionEnum.SetName:
                    break;
                case TitanActionEnum.SetSprite:
                    break;
                case TitanActionEnum.SetTarget:
                    break;
            }

            if (functionCall != null)
            {
                actionList.Add(functionCall);
            }

            return actionList;
        }

        /// <summary>
        /// Handles the Picture action, whose output depends on the button's other actions:
        /// titanActionList is searched for the first supplemental picture action, and that action
        /// decides which lines are emitted. PictureSpeech, PictureSound and PictureMovie give
        /// nothing on their own here; they are read through the Picture action instead.
        /// </summary>
        public List<string> ExportActionPicture( TitanAction titanAction, List<TitanAction> titanActionList, TitanButton titanButton, TitanBoard titanBoard )
        {
            string functionCall = null;
            List<string> actionList = new List<string>();

            switch (titanAction.ActionType)
            {
                case TitanActionEnum.Picture:
                    // Customize the button's look and behavior when used in a Dictionary page.
                    TitanAction firstSupplementalPictureAction = GetSpecificAction(titanActionList, TitanActionEnum.AnySupplementalPictureAction);
                    // PictureButtonLook is added for every Picture action; PictureButtonText is
                    // also added when any flag is set.
                    AddWarning(WarningTypeEnum.PictureButtonLook, titanBoard);
                    if (titanAction.HasAnyFlag())
                    {
                        AddWarning(WarningTypeEnum.PictureButtonText, titanBoard);
                    }
                    // Without a supplemental action, the button just inserts its symbol. A
                    // supplemental action of a type other than PictureSpeech or PictureSound
                    // matches neither branch below and yields only the warnings.
                    if (firstSupplementalPictureAction == null)
                    {
                        functionCall = "InsertSymbol()";
                    }
                    else if ( firstSupplementalPictureAction.ActionType == TitanActionEnum.PictureSpeech)
                    {
                        string pictureSpeechStatement = GetIndicatedText(firstSupplementalPictureAction, titanButton);
                        // An empty statement becomes a single space, so the conversion and the
                        // speech calls receive one space instead of empty text.
                        if( String.IsNullOrEmpty(pictureSpeechStatement) )
                        {
                            pictureSpeechStatement = " ";
                        }
                        pictureSpeechStatement = ConvertEmbeddedToExpression(pictureSpeechStatement, titanButton, titanBoard );
                        
                        // Look for the "ignore label text" flag and handle appropriately.
                        if (firstSupplementalPictureAction.HasFlag(2))
                        {
                            // With flag 2, the button's current label is registered through
                            // GetText(thisObject) instead of the stored statement.
                            actionList.Add("PictureSpeech(GetText(thisObject))");
                        }
                        else
                        {
                            // ConvertReturnsToMarkup is applied each time the statement is
                            // emitted, always with true as its second argument.
                            actionList.Add(String.Format("PictureSpeech({0})", ConvertReturnsToMarkup(pictureSpeechStatement, true)));
                        }
                        // When flag 1 is clear, the text is also spoken right away, using the same
                        // source chosen above: the label when flag 2 is set, the stored statement
                        // otherwise.
                        if (!firstSupplementalPictureAction.HasFlag(1))
                        {
                            if (firstSupplementalPictureAction.HasFlag(2))
                            {
                                actionList.Add("SpeakLabel()");
                            }
                            else
                            {
                                actionList.Add(String.Format("SpeakText({0})", ConvertReturnsToMarkup(pictureSpeechStatement, true)));
                            }
                        }
                    }
                    else if( firstSupplementalPictureAction.ActionType == TitanActionEnum.PictureSound )
                    {
                        // One identifier serves both registration and playback. Immediate playback
                        // is added only when the supplemental action has no flags at all.
                        string pictureSoundData = CreateSoundIdentifier(firstSupplementalPictureAction, titanBoard);
                        actionList.Add( String.Format("PictureSound(\"{0}\")", pictureSoundData ) );
                        if (!firstSupplementalPictureAction.HasAnyFlag())
                        {
                            actionList.Add(String.Format("PlaySound(\"{0}\")", pictureSoundData));
                        }
                    }
                    break;
                case TitanActionEnum.PictureSpeech:
                    break;
                case TitanActionEnum.PictureSound:
                    break;
                case TitanActionEnum.PictureMovie:
                    break;
            }

            if (functionCall != null)
            {
                actionList.Add(functionCall);
            }

            return actionList;
        }

        /// <summary>
        /// Maps quick-text actions. Several emit only assignments to quickMode, quickOption and
        /// quickSource instead of function calls, and SetQuickRecord only adds a warning.
        /// </summary>
        public List<string> ExportActionQuick( TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard )
        {
            string functionCall = null;
            List<string> actionList = new List<string>();

            switch (titanAction.ActionType)
            {
                case TitanActionEnum.QuickSpeak:
                case TitanActionEnum.ButtonSpeak:
                    // Speaking needs a quick-label action on the button. A prediction button
                    // without one speaks and then inserts its label, and any other button gets no
                    // line.
                    if( HasSpecificAction( titanButton, TitanActionEnum.AnyQuickLabel ) )
                    {
                        functionCall = "SpeakLabel()";
                    }
                    else if( titanButton.ButtonType == TitanButtonType.Prediction )
                    {
                        // Need to speak and insert a prediction that touches down.
                        actionList.Add( "SpeakLabel()" );
                        actionList.Add( "InsertLabel()" );
                    }
                    break;

                case TitanActionEnum.ButtonDisplay:
                case TitanActionEnum.QuickType:
                    // Typing also needs a quick-label action. Any flag on the action puts
                    // ClearMessageWindow() before InsertLabel(), so the display is cleared first.
                    if( HasSpecificAction( titanButton, TitanActionEnum.AnyQuickLabel ) )
                    {
                        if( titanAction.HasAnyFlag() )
                        {
                            // Clear display first.
                            actionList.Add( "ClearMessageWindow()" );
                        }
                        functionCall = "InsertLabel()";
                    }
                    break;

                case TitanActionEnum.DisplayToQuickText:
                    functionCall = "quickMode = \"Display To Quick Text\"";
                    break;
                case TitanActionEnum.QuickTextToDisplay:
                    // The mode is set first, then the option: "Clear Display First" when any flag
                    // is set, "Default" otherwise.
                    actionList.Add( "quickMode = \"Quick Text To Display\"" );
                    // Options.
                    if (titanAction.HasAnyFlag())
                    {
                        actionList.Add("quickOption = \"Clear Display First\"");
                    }
                    else
                    {
                        actionList.Add("quickOption = \"Default\"");
                    }
                    break;
                case TitanActionEnum.VariableToQuickText:
                    // The name goes through three steps in order: assignment markers are removed,
                    // it is converted as a left-side variable, and a system variable is then
                    // turned into an expression. The result becomes this button's text.
                    string inputVariableName = titanAction.GetString();
                    inputVariableName = RemoveVariableAssignmentMarkers(inputVariableName); 
                    inputVariableName = ConvertLeftSideVariable( inputVariableName );
                    if( IsSystemVariable( inputVariableName ) )
                    {
                        inputVariableName = ConvertSystemVariableToExpression( inputVariableName, titanBoard );
                    }
                    functionCall = String.Format("SetText(thisObject, {0})", inputVariableName );
                    break;

                case TitanActionEnum.CopyToQuickPicture:
                    actionList.Add("quickMode = \"Copy To Quick Picture\"");
                    // Options.
                    if (titanAction.HasAnyFlag())
                    {
                        // Any flag selects "Copy Everything"; quickSource then records this
                        // button's name through GetName(thisObject).
                        actionList.Add("quickOption = \"Copy Everything\"");
                    }
                    else
                    {
                        actionList.Add("quickOption = \"Default\"");
                    }

                    actionList.Add("quickSource = GetName(thisObject)");
                    break;

                    case TitanActionEnum.SetQuickRecord:
                    // Quick recording has no Atlas line here, only this warning.
                    AddWarning(WarningTypeEnum.QuickRecord, titanBoard);
                    break;
            }

            if (functionCall != null)
            {
                actionList.Add(functionCall);
            }

            return actionList;
        }

        /// <summary>
        /// Maps settings actions. Some toggles expand inline into IF/ELSE/END blocks that read the
        /// current value at run time, and unsupported settings add a warning and emit nothing.
        /// </summary>
        public List<string> ExportActionSettings( TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard )
        {
            string functionCall = null;
            List<string> actionList = new List<string>();

            switch (titanAction.ActionType)
            {
                case TitanActionEnum.CapsNext:
                    functionCall = "ToggleKeyModifier(\"Shift\")";
                    break;
                case TitanActionEnum.ExpandAbbreviation:
                    functionCall = "ExpandAbbreviation()";
                    break;
                case TitanActionEnum.PredictionToggle:
                    // These lines flip the Prediction setting; ResetPrediction() follows the block
                    // and runs whichever branch was taken.
                    actionList.Add("IF GetBooleanSettings(\"Prediction\")");
                    actionList.Add("SetBooleanSetting(\"Prediction\", FALSE)");
                    actionList.Add("ELSE");
                    actionList.Add("SetBooleanSetting(\"Prediction\", TRUE)");
                    actionList.Add("END");
                    actionList.Add("ResetPrediction()");
                    break;
                case TitanActionEnum.CapsOn:
                    functionCall = "EnableKeyModifier(\"CapsLock\")";
                    break;
                case TitanActionEnum.CapsOff:
                    functionCall = "DisableKeyModifier(\"CapsLock\")";
                    break;
                case TitanActionEnum.ShortcutSetting:
                    // Autocapitalize and autospace are both set from the autocapitalize value
                    // alone, so if they differ beforehand, one toggle leaves them equal.
                    actionList.Add("IF GetBooleanSettings(\"MsgWndAutocapitalize\")");
                    actionList.Add("SetBooleanSetting(\"MsgWndAutocapitalize\", FALSE)");
                    actionList.Add("SetBooleanSetting(\"MsgWndAutospace\", FALSE)");
                    actionList.Add("ELSE");
                    actionList.Add("SetBooleanSetting(\"MsgWndAutocapitalize\", TRUE)");
                    actionList.Add("SetBooleanSetting(\"MsgWndAutospace\", TRUE)");
                    actionList.Add("END");
                    break;
                case TitanActionEnum.NormalVolumeUp:
                case TitanActionEnum.NormalVolumeDown:
                    AddWarning(WarningTypeEnum.NormalVolume, titanBoard); 
                    break;
                case TitanActionEnum.PreviewVolumeUp:
                case TitanActionEnum.PreviewVolumeDown:
                    AddWarning(WarningTypeEnum.PreviewVolume, titanBoard);
                    break;
                case TitanActionEnum.UseLoudSettings:
                    AddWarning(WarningTypeEnum.UseLoudSoftSettings, titanBoard);
                    break;
                case TitanActionEnum.UseSoftSettings:
                    AddWarning(WarningTypeEnum.UseLoudSoftSettings, titanBoard);
                    break;
                case TitanActionEnum.Voice1:
                case TitanActionEnum.Voice2:
                case TitanActionEnum.Voice3:
                case TitanActionEnum.Voice4:
                    AddWarning(WarningTypeEnum.UserVoice, titanBoard);
                    break;
                case TitanActionEnum.RestToggle:
                    AddWarning(WarningTypeEnum.RestToggle, titanBoard);
                    break;
                case TitanActionEnum.AccessMethod:

                    string accessMethodString = null;
                    // Flags is reduced by one before the cast, so a Flags value of 1 maps to the
                    // enum member with value 0. A value matching none of the four cases leaves
                    // accessMethodString null, which adds the AccessMethod warning instead of a
                    // call.
                    switch( (TitanAccessMethodEnum)(titanAction.Flags - 1))
                    {
                        case TitanAccessMethodEnum.PointClick:
                            accessMethodString = "Simple Touch";
                            break;
                        case TitanAccessMethodEnum.PointTime:
                            accessMethodString = "Mouse Pause";
                            break;
                        case TitanAccessMethodEnum.TouchRelease:
                            accessMethodString = "Touch Exit";
                            break;
                        case TitanAccessMethodEnum.AutoKey:
                            accessMethodString = "Scanning";
                            break;
                    }

                    if( accessMethodString != null )
                    {
                        functionCall = String.Format("SetAccessMethod(\"{0}\")", accessMethodString);
                    }
                    else
                    {
                        AddWarning(WarningTypeEnum.AccessMethod, titanBoard);
                    }
                    break;

                case TitanActionEnum.ResetStopwatch:
                    AddWarning(WarningTypeEnum.Stopwatch, titanBoard);
                    break;

                case TitanActionEnum.LockBoard:
                    AddWarning( WarningTypeEnum.LockBoard, titanBoard );
                    break;
            }

            if (functionCall != null)
            {
                actionList.Add(functionCall);
            }
            
            return actionList;
        }

        /// <summary>
        /// Maps application-level actions; Shutdown, Hibernate, Restart and SetBrightness add only
        /// warnings.
        /// </summary>
        public List<string> ExportActionSystem( TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard )
        {
            string functionCall = null;
            List<string> actionList = new List<string>();

            switch (titanAction.ActionType)
            {
                case TitanActionEnum.Quit:
                    functionCall = "ExitApplication()";
                    break;
                
                case TitanActionEnum.Shutdown:
                    // Not needed for Atlas.
                    AddWarning(WarningTypeEnum.Shutdown, titanBoard);
                    break;
                
                case TitanActionEnum.Design:
                    functionCall = "ExitRunMode()";
                    break;
                
                case TitanActionEnum.Hibernate:
                    // Not needed for Atlas.
                    AddWarning(WarningTypeEnum.Hibernate, titanBoard);
                    break;
                
                case TitanActionEnum.Restart:
                    // Not needed for Atlas.
                    AddWarning(WarningTypeEnum.Restart, titanBoard);
                    break;
                
                case TitanActionEnum.SetBrightness:
                    AddWarning(WarningTypeEnum.SetBrightness, titanBoard);
                    break;
                
                case TitanActionEnum.PrintBoard:
                    functionCall = "Print()";
                    break;

                case TitanActionEnum.LaunchApplication:
                    // Parse string for command line, see if file can be found in Externals folder.
                    // Some data is extra information after a split--need to preserve that.
                    bool foundFile = false;
                    string launchParameter = titanAction.GetString();
                    // Text after the first "??" is kept as a second argument. The test is > 0, so
                    // a string that starts with "??" is not split. Example: "tool.exe??-x" gives
                    // launchParameter "tool.exe" and split info "-x".
                    int launchParameterSplitIndex = launchParameter.IndexOf( "??" );
                    string launchParameterSplitInfo = null;
                    if( launchParameterSplitIndex > 0 )
                    {
                        launchParameterSplitInfo = launchParameter.Substring( launchParameterSplitIndex + 2 );
                        launchParameter = launchParameter.Substring( 0, launchParameterSplitIndex );
                    }
                    // If the file isn't fully qualified, we can often find it in the Externals folder.
                    if( !Path.IsPathRooted( launchParameter ) )
                    {
                        // A relative name is joined to the Externals folder read from the
                        // registry. The full path is used only when that file exists; otherwise
                        // the relative name stays as it was.
                        string externalsPath = Path.Combine( GetTitanFolderFromRegistry( TitanFolderEnum.Externals ), launchParameter );
                        if( File.Exists( externalsPath ) )
                        {
                            foundFile = true;
                            launchParameter = externalsPath;
                        }
                    }
                    else
                    {
                        // Fully qualified path.  Check to see if it exists on the PC.
                        if( File.Exists( launchParameter ) )
                        {
                            foundFile = true;
                        }
                    }
                    // A missing file only adds a warning; the LaunchApplication line is still
                    // produced with whichever path was chosen.
                    if( !foundFile )
                    {
                        AddWarning( WarningTypeEnum.LaunchApplication, titanBoard );
                    }
                    // Null or empty split info gives the one-argument form. Both the path and the
                    // extra info go through ConvertEmbeddedToAction.
                    if (String.IsNullOrEmpty(launchParameterSplitInfo))
                    {
                        functionCall = String.Format("LaunchApplication({0})", ConvertEmbeddedToAction(launchParameter, titanButton, titanBoard));
                    }
                    else
                    {
                        functionCall = String.Format("LaunchApplication({0}, {1})", ConvertEmbeddedToAction(launchParameter, titanButton, titanBoard), ConvertEmbeddedToAction(launchParameterSplitInfo, titanButton, titanBoard));
                    }
                    break;
            }

            if (functionCall != null)
            {
                actionList.Add(functionCall);
            }
            
            return actionList;
        }

        /// <summary>
        /// Translates conditional and random blocks. Nesting is tracked with PushBlock, SwapBlock,
        /// InBlock and ClearBlock, state that persists from one call to the next, so actions must
        /// arrive in execution order for ELSEIF, ELSE and END to match their IF.
        /// </summary>
        public List<string> ExportActionBlock( TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard )
        {
            string functionCall = null;
            List<string> actionList = new List<string>();

            switch (titanAction.ActionType)
            {
                case TitanActionEnum.If:
                case TitanActionEnum.ElseIf:
                    // Pair up the subjects (something to the left of the IF data object), and the comparison, 
                    // of which there are quite a few on the left (after conversions).  Everything right of the IF 
                    // data object is referred to as a Destination (e.g., a parameter in Atlas).  The left can be a
                    // parameter or a constant, where the constants are typically strings, numbers, or Boolean value flags.  
                    // If both are given to Atom, it will generate a Boolean expression - it can do this at run-time 
                    // with Evaluate on the expression as a string, but crashes immediately if it cannot parse it prior 
                    // to that point.
                    
                    // Note that with IF / ELSE IF, the last can be another IF (or the first one) in Titan.  
                    // One way you can tell that's the case - the Otherwise and following EndIf directives will occur 
                    // *right after* their original IF instead of at the end as expected.  The way the blocks are 
                    // set up by Titan Trainer, it matches directives by execution depth - so you just need to watch 
                    // subsequent IF / ELSE IF / ELSE / END IF directives as the execution progresses to see where 
                    // the matches are or if there are any errors.  One detail that's different from Communicator:  
                    // Atlas does not do anything to convert the showWindow action object to message_window as part of 
                    // a comparison.

                    if (titanAction.ActionType == TitanActionEnum.If)
                    {
                        // IF opens a new block. ELSEIF only retags an open IF-family block; with
                        // none open it adds a warning but still emits the ELSEIF line below.
                        PushBlock( TitanBlockEnum.If );
                    }
                    else
                    {
                        // Safeguard to avoid null reference exception.
                        if( InBlock( TitanBlockEnum.AnyIf ) )
                        {
                            SwapBlock( TitanBlockEnum.AnyIf, TitanBlockEnum.ElseIf );
                        }
                        else
                        {
                            AddWarning( WarningTypeEnum.BadConditional, titanBoard );
                        }
                    }
                    string data1;
                    string data2Destination;
                    // data1 is the left operand and data2Destination the right; the two sides are
                    // converted differently below.
                    GetTwoStringsFromDataBuffer(titanAction.Data, out data1, out data2Destination);
                    // Check to see if data on left needs any conversion since it's part of a 
                    // legacy construct that's being reused, specifically for variables.
                    data1 = ConvertLeftSideVariable(data1);
                    if( IsSystemVariable( data1 ) )
                    {
                        data1 = ConvertSystemVariableToExpression( data1, titanBoard );
                    }
                    data2Destination = ConvertEmbeddedToExpression( data2Destination, titanButton, titanBoard );
                    // The comparison includes the quote characters, so it matches when the
                    // converted right side is the quoted literal "background" in any letter case
                    // and the left side mentions targetObject. The current page name is then
                    // compared instead, and the page is marked as a target.
                    if( data2Destination.ToLower() == @"""background""" && data1.Contains( "targetObject" ) )
                    {
                        data2Destination = "GetName(GetCurrentPage())";
                        CurrentAtlasPage.IsTarget = true;
                    }
                    // Comparison types not covered by the switch keep this default of "=".
                    string comparisonString = "=";
                    switch (titanAction.GetComparisonType())
                    {
                        case TitanComparisonTypeEnum.Equal:
                            comparisonString = "=";
                            break;
                        case TitanComparisonTypeEnum.NotEqual:
                            comparisonString = "!=";
                            break;
                        case TitanComparisonTypeEnum.GreaterThan:
                            comparisonString = ">";
                            break;
                        case TitanComparisonTypeEnum.GreaterThanOrEqual:
                            comparisonString = ">=";
                            break;
                        case TitanComparisonTypeEnum.LessThan:
                            comparisonString = "<";
                            break;
                        case TitanComparisonTypeEnum.LessThanOrEqual:
                            comparisonString = "<=";
                            break;
                        case TitanComparisonTypeEnum.Or:
                            comparisonString = "OR";
                            break;
                        case TitanComparisonTypeEnum.And:
                            comparisonString = "AND";
                            break;
                    }
                    // Coercion applies only to comparisons other than = and !=, which includes OR
                    // and AND. The left side is wrapped in ToNumber when the right side contains a
                    // variable or is a number, and in ToString otherwise. Example: left x,
                    // GreaterThan, and a right side that converts to 5 give "IF ToNumber(x) > 5".
                    if( UseTypeCoercion && comparisonString != "=" && comparisonString != "!=" )
                    {
                        bool translate = true; 
                        if( !ContainsVariable( data2Destination ) && !IsNumber( data2Destination ) ) 
                        {
                            translate = false;
                        }
                        if( translate )
                        {
                            // The "@IF@" placeholder lets IF and ELSEIF share one format; the
                            // right keyword replaces it after the switch.
                            functionCall = String.Format("@IF@ ToNumber({0}) {1} {2}", data1, comparisonString, data2Destination);
                        }
                        else
                        {
                            functionCall = String.Format("@IF@ ToString({0}) {1} {2}", data1, comparisonString, data2Destination);
                        }
                    }
                    else
                    {
                        functionCall = String.Format("@IF@ {0} {1} {2}", data1, comparisonString, data2Destination);
                    }
                    if (titanAction.ActionType == TitanActionEnum.If)
                    {
                        functionCall = functionCall.Replace("@IF@", "IF");
                    }
                    else
                    {
                        functionCall = functionCall.Replace("@IF@", "ELSEIF");
                    }
                    break;

                case TitanActionEnum.Otherwise:
                    // Safeguard to avoid null reference exception.
                    if( InBlock( TitanBlockEnum.AnyIf ) )
                    {
                        // ELSE is emitted only while an IF-family block is open; otherwise the
                        // action gives just a BadConditional warning and no line.
                        SwapBlock( TitanBlockEnum.AnyIf, TitanBlockEnum.Else );
                        functionCall = "ELSE";
                    }
                    else
                    {
                        AddWarning( WarningTypeEnum.BadConditional, titanBoard );
                    }
                    break;

                case TitanActionEnum.EndIf:
                    // END closes whichever conditional block is open; with none open, no END is
                    // written.
                    if( InBlock( TitanBlockEnum.AnyConditional ) )
                    {
                        ClearBlock( TitanBlockEnum.AnyConditional );
                        functionCall = "END";
                    }
                    else
                    {
                        AddWarning( WarningTypeEnum.BadConditional, titanBoard );
                    }
                    break;

                case TitanActionEnum.Random:
                    // RANDOM always pushes a block, and EndRandom clears it and emits END without
                    // checking for an open block.
                    PushBlock(TitanBlockEnum.RandomWithoutOption);
                    functionCall = "RANDOM";
                    break;
                case TitanActionEnum.EndRandom:
                    ClearBlock( TitanBlockEnum.AnyRandom );
                    functionCall = @"END";
                    break;
            }

            if (functionCall != null)
            {
                actionList.Add(functionCall);
            }
            
            return actionList;
        }
    }
}
