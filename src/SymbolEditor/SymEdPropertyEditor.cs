/*
 * A base property-pane control that paints a list of hit-testable picker items and tracks which
 * item the mouse is over. On each mouse move it hit-tests the items in list order. When the
 * hovered item changes, it redraws the old and new highlights, switches the tooltip to the new
 * item's name and calls OnItemChanged. A mouse-up then passes the hovered item to OnItemSelected.
 * Derived editors fill _items and override the virtual hooks and pane methods.
 */
using System;
using System.Collections.Generic;
using PelteMex.WinControls;
using System.Windows.Forms;
using System.Drawing;

namespace SymbolEditor
{
    public class SymEdPropertyEditor : Control, IPropertyPaneEditor
    {
        static Color _BgColor;
        static bool _gotBgColor;

        /// <summary>
        /// Computed on the first read and then cached. With visual styles it uses the fill colour
        /// of the explorer bar's normal group background; otherwise it uses the window colour.
        /// </summary>
        public static Color BgColor
        {
            get
            {
                if (!_gotBgColor)
                {
                    _gotBgColor = true;

                    if (Application.RenderWithVisualStyles)
                    {
                        System.Windows.Forms.VisualStyles.VisualStyleRenderer r;
                        r = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(System.Windows.Forms.VisualStyles.VisualStyleElement.ExplorerBar.NormalGroupBackground.Normal);
                        _BgColor = r.GetColor(System.Windows.Forms.VisualStyles.ColorProperty.FillColor);
                    }
                    else
                        // The color used in the header of a normal expanded group task.
                        _BgColor = SystemColors.Window;
                }
                return _BgColor;
            }
        }

        protected const int _controlW = 165;
        protected List<PickerItem> _items;
        /// <summary>
        /// Index into _items of the item under the mouse, or -1 when there is none.
        /// </summary>
        protected int _curItem;
        protected ToolTip _toolTip;

        public SymEdPropertyEditor()
        {
            _items = new List<PickerItem>();
            _curItem = -1;
            _toolTip = new ToolTip();
            BackColor = SystemColors.Menu;
            // Zero delays and ShowAlways make the tip appear at once and switch immediately as the
            // mouse moves between items.
            ResetToolTip(true, false, null);
            // All painting goes through OnPaint and OnPaintBackground into an off-screen buffer,
            // which avoids flicker when items are redrawn.
            SetStyle(ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer |
                ControlStyles.OptimizedDoubleBuffer,
                true);
        }

        /// <summary>
        /// props resets the delays, and remove clears and hides any tip already shown. A non-empty
        /// text sets a new tip for the whole control, while a null or empty text leaves none.
        /// </summary>
        private void ResetToolTip(bool props, bool remove, string text)
        {
            if (_toolTip == null)
                return;

            if (props)
            {   // reset the properties
                _toolTip.InitialDelay = 0;   // time before tip appears
                _toolTip.ReshowDelay = 0;    // time before tip bumps to next
                _toolTip.ShowAlways = true;
            }

            if (remove)
            {   // remove all tooltips
                _toolTip.RemoveAll();
                _toolTip.Hide(this);
            }

            if (!string.IsNullOrEmpty(text))
                // set the tooltip
                _toolTip.SetToolTip(this, text);
        }

        #region Interface IPropertyPaneEditor Implementation

        /// <summary>
        /// Indicates a change to the property value by the user.  
        /// </summary>
        /// <param name="subEditorId">Indicates the internal sub editor which made the change.</param>
        protected void OnPropertyValueChanged(IPropertyPaneEditor editor, int subEditorId, object value, PropertyEditorChangeFlag changeFlags)
        {
            if (PropertyValueChanged != null)
                PropertyValueChanged(editor, subEditorId, value, changeFlags);
        }

        /// <summary>
        /// The base never marks an item as selected, so items draw unselected until a derived
        /// editor overrides this.
        /// </summary>
        virtual protected bool IsSelectedItem(PickerItem item)
        {
            return false;
        }

        virtual protected void OnItemSelected(PickerItem item)
        {
            // derived
        }

        virtual protected void OnItemChanged(PickerItem item)
        {
            // derived
        }

        public event PropertyEditorValueChangedEvent PropertyValueChanged;

        /// <summary>
        /// The base attaches no control and returns null; SetControlSize likewise returns an empty
        /// size.
        /// </summary>
        virtual public Control Attach(PropertyCollection propertyCollection, string displayName)
        {
            return null;
        }

        virtual public void RefreshValue(PropertyCollection propertyCollection)
        {
        }

        virtual public Size SetControlSize(int availableWidth)
        {
            return new Size();
        }
        
        #endregion

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(new SolidBrush(BgColor), 0, 0, Width, Height);
        }

        /// <summary>
        /// Each item draws itself at its own Rect, and the control does no layout of its own.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            int i = 0;
            foreach (PickerItem item in _items)
            {
                item.Draw(e.Graphics, IsSelectedItem(item));
                i++;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Selection fires on release over the hovered item. Pressing does nothing, and releasing
        /// outside every item selects nothing.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (_curItem >= 0)
                OnItemSelected(_items[_curItem]);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // See if we have a different item
            int newItem = -1;
            // The first hit in list order wins, so where Rects overlap the earlier item takes the
            // mouse.
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i].HitTest(e.X, e.Y))
                {
                    newItem = i;
                    break;
                }
            }
            // Only a change of item triggers redraws and callbacks, so moving within one item
            // costs only the hit test.
            if (newItem != _curItem)
            {
                // Draws straight to the control outside a paint cycle and is disposed at the end
                // of this block.
                Graphics g = CreateGraphics();
                if (_curItem >= 0)
                {
                    _items[_curItem].Highlight(g, false, IsSelectedItem(_items[_curItem]));
                    ResetToolTip(false, true, null);
                }
                _curItem = newItem;
                // The new item's name becomes the tooltip; moving off all items passes null to
                // OnItemChanged.
                if (_curItem >= 0)
                {
                    PickerItem item = _items[_curItem];
                    item.Highlight(g, true, IsSelectedItem(_items[_curItem]));
                    ResetToolTip(false, true, item.Name);
                    OnItemChanged(_items[_curItem]);
                }
                else
                    OnItemChanged(null);
                g.Dispose();
            }
        }

        /// <summary>
        /// Clears the highlight and resets _curItem, so a later mouse-up selects nothing;
        /// OnItemChanged is not called here.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            _toolTip.Hide(this);
            if (_curItem >= 0)
            {
                Graphics g = CreateGraphics();
                _items[_curItem].Highlight(g, false, IsSelectedItem(_items[_curItem]));
                _curItem = -1;
                g.Dispose();
            }
        }

        /// <summary>
        /// A named hit rectangle; derived items override Draw to paint their content inside Rect.
        /// </summary>
        protected class PickerItem
        {
            public string Name;
            public Rectangle Rect;

            public PickerItem(string name, Rectangle rect)
            {
                Name = name;
                Rect = rect;
            }

            public bool HitTest(int x, int y)
            {
                return Rect.Contains(x, y);
            }

            public virtual void Draw(Graphics g, bool isCurItem)
            {
            }

            /// <summary>
            /// Repaints the background first to erase the previous highlight, then redraws the
            /// content on top.
            /// </summary>
            public virtual void Highlight(Graphics g, bool highlight, bool isCurItem)
            {
                DrawBackground(g, highlight);
                Draw(g, isCurItem);
            }

            protected void DrawBackground(Graphics g, bool isHighlight)
            {
                if (isHighlight)
                    DrawHighlightBackground(g);
                else
                    g.FillRectangle(new SolidBrush(SymEdPropertyEditor.BgColor), Rect);
            }

            /// <summary>
            /// Fills the rectangle and outlines it one pixel inside, since DrawRectangle covers
            /// Width + 1 by Height + 1 pixels.
            /// </summary>
            protected void DrawHighlightBackground(Graphics g)
            {
                SolidBrush hlBg = new SolidBrush(Color.FromArgb(255, 239, 194));
                Pen hlLine = new Pen(Color.FromArgb(0, 0, 128), 1);
                g.FillRectangle(hlBg, Rect);
                g.DrawRectangle(hlLine, Rect.X, Rect.Y,
                    Rect.Width - 1, Rect.Height - 1);
            }
        }
    }

}
