/*
 * Decides what happens when a smart symbol is dropped onto a button in the designer, and carries
 * it out. ExecuteOp picks a case from the target button's current symbol, its button type and
 * where the symbol came from. When the button already shows a symbol, it asks the user through
 * DialogBox and returns a ButtonPlacementOpResult saying whether the symbol was added, replaced,
 * already inserted or canceled. Before the symbol is used, EmbedMySymbolsItem may swap its
 * SymbolReference for one backed by the project's media cache. A constructor sets the three
 * properties once, and ExecuteOp reads them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PelteMex.Atom;
using PelteMex.Core;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using PelteMex.WinControls;
using PelteMex.LWData;
using ProjectSys;

namespace PelteMex.AtlasCore.AppManager.Ops
{
    public class ButtonSymbolPlacementOp
    {
        private PelteMex.Atom.Button ParentButton { get; set; }
        private PelteMex.Atom.SmartSym ChildSmartSym { get; set; }
        /// <summary>
        /// Where the symbol was dragged from. The two shorter constructors leave it null, so the
        /// first case in ExecuteOp can never match for them.
        /// </summary>
        private PelteMex.Atom.AtomOpen OrigParent { get; set; }
        /// <summary>
        /// Holds the outcome of the latest ExecuteOp call; ExecuteOp resets it to Canceled at the
        /// start of every call.
        /// </summary>
        private ButtonPlacementOpResult OpResult;

        public ButtonSymbolPlacementOp(PelteMex.Atom.Button parentButton, SmartSym childSmartSym, AtomOpen origParent)
        {
            ParentButton = parentButton;
            ChildSmartSym = childSmartSym;
            OrigParent = origParent;
        }

        public ButtonSymbolPlacementOp(PelteMex.Atom.Button parentButton, SmartSym childSmartSym)
        {
            ParentButton = parentButton;
            ChildSmartSym = childSmartSym;
            OrigParent = null;
        }

        /// <summary>
        /// With every property null, ExecuteOp matches none of its cases and returns Canceled.
        /// </summary>
        public ButtonSymbolPlacementOp()
        {
            ParentButton = null;
            ChildSmartSym = null;
            OrigParent = null;
        }

        public ButtonPlacementOpResult ExecuteOp()
        {
            OpResult = ButtonPlacementOpResult.Canceled;

            // Placement on the parent button that it came from is always allowed
            if (ChildSmartSym != null && OrigParent != null && ParentButton == OrigParent)
            {
                // A drop back onto the button the symbol came from needs no prompt; the symbol is
                // only re-embedded, and AddTo is returned.
                ChildSmartSym.SymbolRef = EmbedMySymbolsItem(ChildSmartSym.SymbolRef, ParentButton);

                OpResult = ButtonPlacementOpResult.AddTo;
            }
            else if (ParentButton != null && ParentButton.SymbolRef == null)
            {
                // Always place symbol-only smart syms on the target button if no symbol already
                ChildSmartSym.SymbolRef = EmbedMySymbolsItem(ChildSmartSym.SymbolRef, ParentButton);

                // The button shows no symbol yet, so nothing on it is lost and Replace is returned
                // without asking. Where the symbol came from does not matter here.
                OpResult = ButtonPlacementOpResult.Replace;
            }
            else if (ParentButton != null 
                && ParentButton.SymbolRef != null 
                && ChildSmartSym != null && ChildSmartSym.Parent != ParentButton)
            {
                // Button types other than Standard and Group fall through with OpResult still
                // Canceled.
                if (ParentButton.ButtonType == ButtonType.Standard || ParentButton.ButtonType == ButtonType.Group)
                {
                    // DialogBox maps its "Add To" button to Yes, "Replace" to No and Cancel to
                    // Cancel, so Yes means add and No means replace.
                    DialogResult result = DialogBox("This button already has items on it", "Do you want to replace them with the current symbol or add this symbol to the button?");
                    if (result == DialogResult.Yes && ParentButton.ButtonType == ButtonType.Group) //add to, prompt if no on target button for what to do 
                    {
                        FontDescr f = ParentButton.PropertyFont;
                        TextFormatting txtStyle = ParentButton.GetTextFormattingStyle();
                        string label = ParentButton.GetText(GetTextType.Plain, false, false, false);

                        int y = 0, x = 0;
                        int width = ParentButton.ClientRect.Width - 2 * (int)ParentButton.BorderWidth;
                        int height = ParentButton.ClientRect.Height;
                        if (ParentButton.SymbolLayout == SmartSymLayout.BottomCenter || ParentButton.SymbolLayout == SmartSymLayout.TopCenter)
                        {
                            // The text band sits at the bottom or the top of the button. For
                            // example, a BottomCenter button 100 high with a 12 pt font and border
                            // 2 gives y = (int)(100 - 24 - 2) = 74. Other layouts keep y at 0.
                            y = ParentButton.SymbolLayout == SmartSymLayout.BottomCenter ? (int)(ParentButton.ClientRect.Height - f.PtSize * 2 - (int)ParentButton.BorderWidth) : 0;                 
                        }

                        Rectangle rect = new Rectangle(x, y, width, (int)f.PtSize + 10);
                        AtomInsertPos pos = ParentButton.GetInsertPos(ParentButton.ScreenRect);
                        ChildSmartSym.SymbolRef = EmbedMySymbolsItem(ChildSmartSym.SymbolRef, ParentButton);

                        // A symbol at least as wide or as tall as the button is shrunk to a
                        // square. A 200x80 client area gives 100x100 (half the width), a 80x150
                        // area gives 75x75 (half the height), and anything under 100 on its longer
                        // side gives 50x50.
                        if (ChildSmartSym.Size.Width >= ParentButton.ClientRect.Width || ChildSmartSym.Size.Height >= ParentButton.ClientRect.Height) //make resizable
                        {
                            if (ParentButton.ClientRect.Height < ParentButton.ClientRect.Width && ParentButton.ClientRect.Width >= 100)
                            {
                                ChildSmartSym.Size = new Size(ParentButton.ClientRect.Width/2, ParentButton.ClientRect.Width/2);
                            }
                            else if (ParentButton.ClientRect.Height >= ParentButton.ClientRect.Width && ParentButton.ClientRect.Height >= 100)
                            {
                                ChildSmartSym.Size = new Size(ParentButton.ClientRect.Height / 2, ParentButton.ClientRect.Height/2);
                            }
                            else
                            {
                                ChildSmartSym.Size = new Size(50, 50);
                            }
                        }

                        // On a Group button the symbol is returned without being inserted here,
                        // unlike the Standard path below.
                        ChildSmartSym.SymbolLayout = SmartSymLayout.SymbolOnly;

                        OpResult = ButtonPlacementOpResult.AddTo;
                        return OpResult;
                    }
                    else if (result == DialogResult.Yes) //create new, replace the smartsymbol and add a label
                    {
                        FontDescr f = ParentButton.PropertyFont;
                        TextFormatting txtStyle = ParentButton.GetTextFormattingStyle();
                        string label = ParentButton.GetText(GetTextType.Plain, false, false, false);
                        PelteMex.Atom.SmartSym symbol = ParentButton.SmartSymbol;


                        int y = 0, x = 0;
                        int width = ParentButton.ClientRect.Width - 2 * (int)ParentButton.BorderWidth;
                        int height = ParentButton.ClientRect.Height;
                        if (ParentButton.SymbolLayout == SmartSymLayout.BottomCenter || ParentButton.SymbolLayout == SmartSymLayout.TopCenter)
                        {
                            y = ParentButton.SymbolLayout == SmartSymLayout.BottomCenter ? (int)(ParentButton.ClientRect.Height - f.PtSize * 2 - (int)ParentButton.BorderWidth) : 0;
                        }

                        Rectangle rect = new Rectangle(x, y, width, (int)f.PtSize + 10);

                        // A Standard button becomes a Group button. Its old text moves into a new
                        // centered, auto-growing Label in rect, and the dropped symbol is then
                        // inserted beside it.
                        ChildSmartSym.SymbolRef = EmbedMySymbolsItem(ChildSmartSym.SymbolRef, ParentButton);
                        ChildSmartSym.SymbolLayout = SmartSymLayout.SymbolOnly;
                        ParentButton.SymbolLayout = SmartSymLayout.SymbolOnly;
                        ParentButton.ButtonType = ButtonType.Group;
                        PelteMex.Atom.Label lbl = new PelteMex.Atom.Label(ParentButton.MainWindow, label, txtStyle, HorizontalJust.Left, VerticalJust.Center, rect);
                        ParentButton.AddChild(lbl);
                        lbl.HorizontalAlignment = HorizontalAlign.Center;
                        lbl.AutoGrow = AutogrowLabel.Both;


                        //add to button-symbol only with new label
                        //add existing smart symbol to button with new label and label replace image
                        int height2 = ParentButton.ClientRect.Height - (ParentButton.ClientRect.Height - y);
                        // height2 works out to y itself, so with a TopCenter or other layout it
                        // starts at 0 and is raised to 50. In the 74 example above, the button's
                        // existing symbol becomes 74 high.
                        if (height2 > 50)
                            symbol.Size = new Size(symbol.Size.Width, height2);
                        else
                        {
                            height2 = 50;
                            symbol.Size = new Size(symbol.Size.Width, 50); 
                        }
                        AtomInsertPos pos = ParentButton.GetInsertPos(ParentButton.ScreenRect);
                        if (ChildSmartSym.Size.Width >= ParentButton.ClientRect.Width || ChildSmartSym.Size.Height >= ParentButton.ClientRect.Height) //make resizable
                        {
                            if (ParentButton.ClientRect.Height < ParentButton.ClientRect.Width && ParentButton.ClientRect.Width >= 100)
                            {
                                ChildSmartSym.Size = new Size(ParentButton.ClientRect.Width/2, ParentButton.ClientRect.Width/2);
                            }
                            else if (ParentButton.ClientRect.Height >= ParentButton.ClientRect.Width && ParentButton.ClientRect.Height >= 100)
                            {
                                ChildSmartSym.Size = new Size(ParentButton.ClientRect.Height / 2, ParentButton.ClientRect.Height/2);
                            }
                            else
                            {
                                // Unlike the Group path, the fallback size here is height2 (at
                                // least 50) rather than a fixed 50.
                                ChildSmartSym.Size = new Size(height2, height2);
                            }
                        }

                        // Places the symbol at the top-left corner just inside the border,
                        // overriding the position taken from the button's screen rectangle.
                        pos.X = (int)ParentButton.BorderWidth;
                        pos.Y = (int)ParentButton.BorderWidth;
                        
                        ParentButton.InsertAtPos(ChildSmartSym, pos, OrigParent);

                        ParentButton.Invalidate();

                        // AddToHandled marks that the symbol has already been inserted into the
                        // button by this call.
                        OpResult = ButtonPlacementOpResult.AddToHandled;
                    }
                    else if (result == DialogResult.No)//replace
                    {
                        OpResult = ButtonPlacementOpResult.Replace;

                        if (ParentButton.ButtonType == ButtonType.Group)
                        {
                            // Replacing on a Group button clears all its children and turns it
                            // back into a Standard button with BottomCenter layout. A Standard
                            // button is left as it is.
                            ParentButton.RemoveChildren(true);
                            ParentButton.SymbolLayout = SmartSymLayout.BottomCenter;
                            ParentButton.ButtonType = ButtonType.Standard;
                        }
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        OpResult = ButtonPlacementOpResult.Canceled;
                    }
                }
            }

            return OpResult;
        }

        /// <summary>
        /// Returns symbolRef unchanged unless the current window is in design mode and the symbol's
        /// numeric ID is at least 1000000. In that case the library bitmap is copied into the
        /// project's media cache and a reference to the cached image is returned.
        /// </summary>
        private PelteMex.LWData.SymbolReference EmbedMySymbolsItem(PelteMex.LWData.SymbolReference symbolRef, PelteMex.Atom.Atom parentButton)
        {
            if (symbolRef == null || parentButton == null)
            {
                return symbolRef;
            }

            if (parentButton.AppMngr.AppUI.CurrentWindow.Mode != PelteMex.Atom.ApplicationMode.Design)
            {
                return symbolRef;
            }

            int parentSymbolID = 0;
            string[] identifierParts = symbolRef.Identifier.Split(':');
            // The ID is read from the text after the first colon, or from the whole identifier
            // when there is no colon or that part is not a number. For example, "SYM:1000005"
            // yields 1000005 and "1234" yields 1234. If both reads fail, the ID stays 0 and the
            // reference is returned unchanged.
            if (identifierParts.Length < 2 || !int.TryParse(identifierParts[1], out parentSymbolID))
            {
                int.TryParse(symbolRef.Identifier, out parentSymbolID);
            }

            if (parentSymbolID >= 1000000)
            {
                MpsMediaCacheManager mediaCache = parentButton.AppMngr.AppUI.CurrentWindow.ProjectManager.MediaManager;

                if (mediaCache != null && symbolRef != null)
                {
                    string systemImageKey;

                    string imageKey = symbolRef.Identifier;
                    // Replace removes every occurrence of the prefix, not only the leading one.
                    if (imageKey.StartsWith("IMAGE:"))
                        imageKey = imageKey.Replace("IMAGE:", "");

                    if (imageKey.StartsWith("SYM:"))
                        imageKey = imageKey.Replace("SYM:", "");

                    // The bitmap is rendered at the symbol's native width and height and stored
                    // under the key with its prefix removed.
                    systemImageKey = mediaCache.CreateLinkedImage(symbolRef.GetLibraryBitmap(symbolRef.NativeWidth, symbolRef.NativeHeight), imageKey);


                    if (!string.IsNullOrEmpty(systemImageKey))
                    {
                        // An empty or null key from the cache falls through, and the original
                        // reference is kept.
                        return new SymbolReference(systemImageKey, 0, mediaCache);
                    }
                }
            }

            return symbolRef;
        }

        /// <summary>
        /// Builds a fixed-size modal form with a prompt and three buttons, and blocks until it
        /// closes. It returns Yes for "Add To", No for "Replace" and Cancel for Cancel. The Cancel
        /// result also covers Esc and closing the window.
        /// </summary>
        public static DialogResult DialogBox(string title, string promptText)
        {
            Form form = new Form();
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Button buttonOk = new System.Windows.Forms.Button();
            System.Windows.Forms.Button buttonAddTo = new System.Windows.Forms.Button();
            System.Windows.Forms.Button buttonCancel = new System.Windows.Forms.Button();
            // fudge ends up as 147, so the buttons start at x = 147, 228 and 309. Each is 75 wide,
            // which leaves a 6-pixel gap between them.
            int fudge = 228;
            fudge -= 81;


            form.Text = title;
            label.Text = promptText;

            // Layout the prompt
            label.SetBounds(9, 20, 372, 13);

            //AddTo button
            buttonOk.Text = "Add To";
            //Replace button
            buttonAddTo.Text = "Replace";
            //cancel button
            buttonCancel.Text = "Cancel";

            // The variable named buttonAddTo carries the "Replace" text and returns No; the
            // variable named buttonOk is the "Add To" button.
            buttonOk.DialogResult = DialogResult.Yes;
            buttonAddTo.DialogResult = DialogResult.No;
            buttonCancel.DialogResult = DialogResult.Cancel;

            //position the buttons
            //fudging is necessary, idk why things are messed up
            buttonOk.SetBounds(fudge, 72, 75, 23);
            buttonAddTo.SetBounds(fudge + 81, 72, 75, 23);
            buttonCancel.SetBounds(fudge + 162, 72, 75, 23);

            label.AutoSize = true;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonAddTo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] { label,  buttonOk, buttonAddTo, buttonCancel});
            // The width is read after the auto-sized label has been added to the form. It is set
            // to 10 pixels past the label's right edge, but never less than 300.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // Pressing Enter chooses "Add To" and Esc chooses Cancel.
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;
            return form.ShowDialog();
        }
    }
}
