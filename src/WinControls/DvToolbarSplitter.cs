/*
 * A separator item whose size follows the parent group's orientation: in a vertical group it is 0
 * wide and 6 high, and otherwise, including with no parent, it is 6 wide and 0 high. Draw
 * stretches its rect across the parent's inner extent and paints a themed separator, or a single
 * dark line through the middle when visual styles are off.
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.Drawing.Imaging;

namespace PelteMex.WinControls
{
    public class DvToolbarSplitter : DvToolbarItem
    {
        #region DvToolbarItem Members
        public override int Width
        {
            get {
                if (_parent != null && _parent.Orientation == Orientation.Vertical)
                    return 0;
                return _defaultSize;
            }
        }
        public override int Height
        {
            get {
                if (_parent != null && _parent.Orientation == Orientation.Vertical)
                    return _defaultSize;
                return 0;
            }
        }
        #endregion

        #region Construct
		public DvToolbarSplitter()
		{
		}
        #endregion

		public override void Draw(Graphics g, Rectangle rect)
		{
			// The zero-sized dimension is widened to the parent's size minus its padding before
			// painting.
			bool isVertical = (this._parent != null && this._parent.Orientation == Orientation.Vertical);
			if (this._parent != null) {
				if (isVertical)
					rect.Width = this._parent.Width - this._parent.Padding.Horizontal;
				else
					rect.Height = this._parent.Height - this._parent.Padding.Vertical;
			}
			if (Application.RenderWithVisualStyles) {
				VisualStyleRenderer vs = new VisualStyleRenderer(isVertical ? VisualStyleElement.ToolBar.SeparatorVertical.Normal : VisualStyleElement.ToolBar.SeparatorHorizontal.Normal);
				vs.DrawBackground(g, rect);
			} else {
				if (isVertical)
					g.DrawLine(SystemPens.ControlDark, rect.X, rect.Y + rect.Height / 2, rect.Right, rect.Y + rect.Height / 2);
				else
					g.DrawLine(SystemPens.ControlDark, rect.X + rect.Width / 2, rect.Y, rect.X + rect.Width / 2, rect.Bottom);
			}
		}

        #region Protected members
        /// <summary>
        /// Thickness along the parent's stacking direction.
        /// </summary>
        private const int _defaultSize = 6;
        #endregion
    }
}
