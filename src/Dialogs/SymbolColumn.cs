/*
 * Shows symbol references in a DataGridView column as pictures and lets the user pick a new one.
 * SymbolColumn installs SymbolCell as its template. Each cell draws its symbol from an image
 * cached on first paint, falls back to a blank-symbol resource when no symbol is set, and drops
 * that cache when its value changes. Editing goes through SymbolCellEditingControl, a button
 * dropdown that opens a symbol picker and marks the current cell dirty. Both share the static
 * image helpers, and a click that only makes a cell current does not start an edit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
    public class SymbolColumn : DataGridViewColumn
    {
        public SymbolColumn() : base()
        {
            this.CellTemplate = new SymbolCell();
            this.SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Only a template whose runtime type is SymbolCell or one of its base types is
                // accepted; null or any other cell is ignored without an error, and the previous
                // template stays.
                if (value != null
                    && value.GetType().IsAssignableFrom(typeof(SymbolCell)))
                {
                    base.CellTemplate = value;
                }
            }
        }

        public override object Clone()
        {
            return base.Clone() as SymbolColumn;
        }
    }

    public class SymbolCell : DataGridViewCell
    {
        /// <summary>
        /// Bit in flagsState that is set when the cell became current through a mouse click, so
        /// that the same click does not open the editor.
        /// </summary>
        private const byte MouseEnteredWhileNotGridCursor = 1;

        /// <summary>
        /// Cached picture of the cell's symbol; null means Paint rebuilds it from Value at the
        /// current cell size.
        /// </summary>
        private System.Drawing.Image _liveImage;
        private byte flagsState;

        public SymbolCell()
            : base()
        {
            _liveImage = null;
        }

        public override void InitializeEditingControl
            ( int rowIndex
            , object initialFormattedValue
            , DataGridViewCellStyle dataGridViewCellStyle
            )
        {
            base.InitializeEditingControl
                ( rowIndex, initialFormattedValue, dataGridViewCellStyle )
                ;
            // Hands the cell's Value to the grid's editing control, whose setter also clears its
            // cached image; nothing is copied if the editing control is of another type.
            SymbolCellEditingControl c = 
                DataGridView.EditingControl as SymbolCellEditingControl;
            if (c != null)
            {
                c.EditingControlFormattedValue = Value;
            }
        }

		/// <summary>
		/// Clearing only the reference is enough to make the next Paint rebuild the image for the
		/// current value and size.
		/// </summary>
		public void ResetLiveImage()
		{
			if (_liveImage != null)
			{
				_liveImage = null;
			}
		}

        protected override bool SetValue(int rowIndex, object value)
        {
            bool retVal = base.SetValue (rowIndex, value);
            // ask drawing code to refresh this symbol
            ResetLiveImage();
            return retVal;
        }

        ///////////////////////////////////////////////////////
        // Mouse event handling. These are necessary
        // to use a shortcut to the editor for this cell type...
        ///////////////////////////////////////////////////////

        protected override void OnEnter(int rowIndex, bool throughMouseClick)
        {
            if (DataGridView != null)
            {
                // Only a click-driven entry arms the flag; entering by keyboard leaves it clear,
                // so the next click on the cell starts editing at once.
                if (throughMouseClick)
                {
                    // arm mouse commit to simple click flag
                    flagsState |= MouseEnteredWhileNotGridCursor;
                }
            }
        }

        protected override void OnLeave(int rowIndex, bool throughMouseClick)
        {
            if (DataGridView != null)
            {
                // disable simple click flag
                flagsState &= unchecked( (byte)(~MouseEnteredWhileNotGridCursor) );
            }
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if (DataGridView != null)
            {
                Point curCellAddy = DataGridView.CurrentCellAddress;
                // Only a left click on the grid's current cell counts. Example: clicking a
                // non-current cell fires OnEnter, which arms the flag, and this click then only
                // clears it; a second click on the same cell finds the flag clear and calls
                // BeginEdit, unless the grid is in EditProgrammatically mode.
                if (curCellAddy.X == e.ColumnIndex && curCellAddy.Y == e.RowIndex &&
                    e.Button == MouseButtons.Left)
                {
                    if ((flagsState & MouseEnteredWhileNotGridCursor) != 0)
                    {
                        // clear simple click flag, and do not commit
                        flagsState &= unchecked( (byte)(~MouseEnteredWhileNotGridCursor) );
                    }
                    else
                    {
                        if (DataGridView.EditMode != DataGridViewEditMode.EditProgrammatically)
                        {
                            DataGridView.BeginEdit(true);
                        }
                    }
                }
            }
        }

        #region Static functions to allow sharing only one image

        public static void ConstructLiveImage(LWData.SymbolReference symbolRef, Size size, out System.Drawing.Image liveImage)
        {
            // A null reference yields a null image, which callers answer by drawing the blank
            // symbol instead.
            if (symbolRef != null)
            {
                liveImage = symbolRef.InitBitmap(size.Width, size.Height, ImgSizeFlags.Contain, null);
            }
            else
            {
                liveImage = null;
            }
        }

        public static void DrawBlankSymbol(Graphics g, Rectangle rect)
        {
            Bitmap image = DesignerCore.Properties.Resources.Symbol72;
            // When the resource image is narrower or shorter than the target, the target is
            // recomputed by Common.AspectRect from the image's dimensions, centered both ways;
            // otherwise the image is drawn into the given rectangle, scaled to fit it.
            if (image.Width < rect.Width || image.Height < rect.Height)
            {
                rect = Common.AspectRect( image.Width
                                    , image.Height
                                    , rect
                                    , HorizontalJust.Center
                                    , VerticalJust.Center
                                    , false );
            }
            
            g.DrawImage(image, rect);
        }

        #endregion

        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Paint background manually
            using (SolidBrush backgroundBrush = new SolidBrush(
                (cellState & DataGridViewElementStates.Selected) != 0 ?
                cellStyle.SelectionBackColor : cellStyle.BackColor ))
            {
                g.FillRectangle(backgroundBrush, cellBounds);
            }
            
            // Assigning Value runs SetValue, which clears the cache, so the image below is rebuilt
            // for the symbol the grid passed in.
            if (value is LWData.SymbolReference && !value.Equals(Value))
            {
                // the cell's Value was changed; update to it
                Value = value;
            }

            // The image is built at the size the cell has on this paint; later size changes keep
            // reusing it, stretched into cellBounds, until the cache is reset.
            if (_liveImage == null)
            {
                ConstructLiveImage(Value as LWData.SymbolReference, cellBounds.Size, out _liveImage);
            }
            
            if (_liveImage != null)
            {
                g.DrawImage(_liveImage, cellBounds);
            }
            else
            {
                DrawBlankSymbol(g, cellBounds);
            }
            
            PaintBorder( g, 
                         clipBounds, 
                         cellBounds, 
                         cellStyle, 
                         advancedBorderStyle );
        }

        public override Type EditType
        {
            get { return typeof(SymbolCellEditingControl); }
        }

        public override Type ValueType
        {
            get { return typeof(LWData.SymbolReference); }
        }

        /// <summary>
        /// The formatted value is the same SymbolReference as the stored value, so no text
        /// conversion happens.
        /// </summary>
        public override Type FormattedValueType
        {
            get { return typeof(LWData.SymbolReference); }
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // Formatting reuses the parse path, so asking for the display value can also update
            // Value; the type converters are passed along but not read.
            return ParseFormattedValue(value, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.ComponentModel.TypeConverter valueTypeConverter)
        {
            LWData.SymbolReference newSym = formattedValue as LWData.SymbolReference;
            if (newSym != null)
            {
                // An equal symbol leaves Value alone, which avoids SetValue and keeps the cached
                // image; a different one replaces it.
                if (Value == null || !newSym.Equals(Value as LWData.SymbolReference))
                {
                    // the cell's value has been updated; force the grid to reparse our value, and
                    // then update our formatted value (our new content) when the grid queries
                    Value = newSym;
                }
            }
            else
            {
                // have the grid update our symbol value; set it to null
                Value = newSym;
            }

            // Anything that isn't a SymbolReference, including null, clears Value; the result is
            // always the cell's Value after the update.
            return Value;
        }

        public override object DefaultNewRowValue
        {
            get
            {
                // New rows start with no symbol and therefore paint the blank symbol.
                return null;
            }
        }

        public override object Clone()
        {
            SymbolCell symClone = base.Clone() as SymbolCell;
            // The clone starts without a cached image and builds its own on first paint.
            symClone._liveImage = null;
            return symClone;
        }
    }

    public class SymbolCellEditingControl : PropertyDropDown, IDataGridViewEditingControl
    {
        /// <summary>
        /// The value being edited, which is what the grid reads back; _liveImage caches its picture
        /// the same way the cell does.
        /// </summary>
        private LWData.SymbolReference _symbolRef;
        private System.Drawing.Image _liveImage;

        public SymbolCellEditingControl()
            : base()
        {
            _symbolRef = null;
            _liveImage = null;
            DropDownStyle = Style.Button;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The symbol is drawn inside _contentRect after the base control has painted itself.
            PaintImage(e.Graphics, _contentRect);
        }

        protected override void OnShowDropdown(bool show, Point p)
        {
            // The picker opens on the current symbol; cancelling leaves the value, the cache and
            // the grid untouched.
            OpenSymbol symbolWindow = new OpenSymbol(null, _symbolRef);
            if (symbolWindow.ShowDialog() == DialogResult.OK)
            {
                _symbolRef = symbolWindow.CurrentSymbolRef;
                
                if (_liveImage != null)
                {
                    _liveImage = null;
                }
                
                // Make sure our parent knows about the change
                EditingControlValueChanged = true;
                // Flagging the change and marking the current cell dirty lets the grid pull the
                // new value through GetEditingControlFormattedValue when it commits.
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }

        private void PaintImage(Graphics g, Rectangle rect)
        {
            // Built lazily at the size of the rectangle being painted, and rebuilt only after a
            // new symbol clears the cache.
            if (_liveImage == null)
            {
                SymbolCell.ConstructLiveImage( _symbolRef
                                             , rect.Size
                                             , out _liveImage  );
            }

            if (_liveImage != null)
            {
                g.DrawImage(_liveImage, rect);
            }
            else
            {
                SymbolCell.DrawBlankSymbol(g, rect);
            }
        }

        #region IDataGridViewEditingControl Members

        public object EditingControlFormattedValue
        {
            get
            {
                return _symbolRef;
            }
            set
            {
                // Any value that isn't a SymbolReference becomes null, which paints as the blank
                // symbol.
                _symbolRef = value as LWData.SymbolReference;
                if (_liveImage != null)
                {
                    _liveImage = null;
                }
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            return !(dataGridViewWantsInputKey);
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public DataGridView EditingControlDataGridView { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public Cursor EditingPanelCursor
        {
            get
            {
                return this.Cursor;
            }
        }

        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                return false;
            }
        }

        #endregion
    }
}
