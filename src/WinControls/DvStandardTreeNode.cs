/*
 * Draws a tree node as a row with up to three images and then text, and maps mouse positions back
 * onto those parts. Each image, font and color first uses the node's own value, then the owning
 * DvTreeView's value; for font and colors, DvTreeView's static defaults come last. Draw and
 * HitTest walk the same left-to-right layout. That layout is the expand icon plus
 * ExpandIconMargin, then the check icon plus CheckIconMargin when the tree shows checkboxes, then
 * the current icon. HitTest's answer decides whether OnMouseDown toggles the check, toggles
 * expansion or selects the node.
 */
namespace PelteMex.WinControls
{
	using System.Drawing;
	using System.Windows.Forms;

	public class DvStandardTreeNode : DvTreeNode
	{
		/// <summary>
		/// The part of the row that a node-local point falls in, as returned by HitTest. Any point
		/// past the icons, including the margin gaps between them, counts as Text.
		/// </summary>
		public enum DvTreeNodeHitItem
		{
			ExpandIcon,
			CheckIcon,
			Icon,
			Text,
		};

		protected string _text;
		protected Image _expandedIcon;
		protected Image _contractedIcon;
		protected Image _expandIcon;
		protected Image _contractIcon;
		protected Image _checkedIcon;
		protected Image _uncheckedIcon;
		protected Image _mixedCheckIcon;
		protected Font _font;
		/// <summary>
		/// A null color means the node has no override: the matching property then reads the tree's
		/// color, or the DvTreeView default when the node has no tree.
		/// </summary>
		protected Color? _textColor;
		protected Color? _textBkgColor;
		protected Color? _highlightColor;
		protected Color? _highlightBkgColor;
		protected int _width;
		protected int _height;
		/// <summary>
		/// Zero or less means unset, and LineHeight and Height then fall back to font-based
		/// heights.
		/// </summary>
		protected int _lineHeight;

		public override string Text
		{
			get { return _text; }
			set 
			{ 
				_text = value; 
				CalculateWidth(); 
			}
		}

		public int LineHeight
		{
			get
			{
				// Falls back to Font.Height, which itself comes from the node font, then the tree
				// font, then the default font.
				if (_lineHeight <= 0)
					return this.Font.Height;
				return _lineHeight;
			}
			set
			{
				_lineHeight = value;
			}
		}


		public Image ExpandedIcon
		{
			get 
			{ 
				if (_expandedIcon != null)
					return _expandedIcon;
				// With no override, a node that cannot take children uses the tree's leaf icon and
				// any other node uses the open-folder icon. A node that is not in a tree gets
				// null.
				if (Tree != null)
				{
					if (!this.CanAddChildren)
						return Tree.DefaultLeafNodeIcon;
					return Tree.DefaultFolderOpenIcon;
				}
				return null;
			}
			set 
			{ 
				_expandedIcon = value; 
				CalculateWidth();
			}
		}

		public Image ContractedIcon
		{
			get 
			{ 
				if (_contractedIcon != null)
					return _contractedIcon;
				if (Tree != null)
				{
					if (!this.CanAddChildren)
						return Tree.DefaultLeafNodeIcon;
					return Tree.DefaultFolderClosedIcon;
				}
				return null;
			}
			set 
			{ 
				_contractedIcon = value; 
				CalculateWidth();
			}
		}

		public Image ExpandIcon
		{
			get 
			{ 
				if (_expandIcon != null)
					return _expandIcon;
				if (Tree != null)
					return Tree.DefaultExpandNodeIcon;
				return null;
			}
			set { _expandIcon = value; CalculateWidth(); }
		}

		public Image ContractIcon
		{
			get 
			{
				if (_contractIcon != null)
					return _contractIcon;
				if (Tree != null)
					return Tree.DefaultContractNodeIcon;
				return null;
			}
			set { _contractIcon = value; CalculateWidth(); }
		}


		public Image CheckedIcon
		{
			get 
			{
				if (_checkedIcon != null)
					return _checkedIcon;
				if (Tree != null)
					return Tree.DefaultCheckedIcon;
				return null;
			}
			set { _checkedIcon = value; CalculateWidth(); }
		}

		public Image UncheckedIcon
		{
			get 
			{
				if (_uncheckedIcon != null)
					return _uncheckedIcon;
				if (Tree != null)
					return Tree.DefaultUncheckedIcon;
				return null;
			}
			set { _uncheckedIcon = value; CalculateWidth(); }
		}

		public Image MixedCheckIcon
		{
			get 
			{
				if (_mixedCheckIcon != null)
					return _mixedCheckIcon;
				if (Tree != null)
					return Tree.DefaultMixedCheckIcon;
				return null;
			}
			set { _mixedCheckIcon = value; CalculateWidth(); }
		}

		/// <summary>
		/// Picks between the two folder-style icons by expansion state, so a collapsed node shows
		/// ContractedIcon.
		/// </summary>
		public Image CurrentIcon
		{
			get 
			{ 
				if (!_expanded)	return ContractedIcon;
				return ExpandedIcon;
			}
		}

		/// <summary>
		/// Any state other than Checked or Indeterminate shows the unchecked image.
		/// </summary>
		public Image CurrentCheckIcon
		{
			get
			{
				if (_checkState == CheckState.Checked)
					return this.CheckedIcon;
				if (_checkState == CheckState.Indeterminate)
					return this.MixedCheckIcon;
				return this.UncheckedIcon;
			}
		}

		/// <summary>
		/// Shows the action a click would perform: an expanded node shows ContractIcon and a
		/// collapsed one shows ExpandIcon.
		/// </summary>
		public Image CurrentExpandIcon
		{
			get
			{
				if (_expanded) return ContractIcon;
				return ExpandIcon;
			}
		}

		public int IconMargin { get; set; }
		public int ExpandIconMargin { get; set; }
		public int CheckIconMargin { get; set; }

		public Font Font
		{
			get 
			{ 
				if (_font != null)
					return _font;
				if (Tree != null)
					return Tree.Font;
				return DvTreeView.DefaultFont; 
			}
			set 
			{ 
				_font = value; 
				CalculateWidth();
			}
		}

		public Color TextColor
		{
			get 
			{ 
				if (_textColor.HasValue)
					return _textColor.Value;
				if (Tree != null)
					return Tree.TextColor;
				return DvTreeView.DefaultTextColor; 
			}
			set { _textColor = value; }
		}

		public Color TextBkgColor
		{
			get 
			{ 
				if (_textBkgColor.HasValue)
					return _textBkgColor.Value;
				if (Tree != null)
					return Tree.TextBkgColor;
				return DvTreeView.DefaultTextBkgColor; 			
			}
			set { _textBkgColor = value; }
		}

		public Color HighlightColor
		{
			get 
			{ 
				if (_highlightColor.HasValue)
					return _highlightColor.Value;
				if (Tree != null)
					return Tree.HighlightColor;
				return DvTreeView.DefaultHighlightColor; 			
			}
			set { _highlightColor = value; }
		}

		public Color HighlightBkgColor
		{
			get 
			{ 
				if (_highlightBkgColor.HasValue)
					return _highlightBkgColor.Value;
				if (Tree != null)
					return Tree.HighlightBkgColor;
				return DvTreeView.DefaultHighlightBkgColor; 			
			}
			set { _highlightBkgColor = value; }
		}

		public override int Width
		{
			get { return _width; }
		}

		/// <summary>
		/// The base height comes, in order, from the node's own line height, its own font, the
		/// tree's LineHeight, and the default font. It then grows to fit the current icon: for
		/// example, a 15-pixel font with a 16-pixel icon gives 16.
		/// </summary>
		public override int Height
		{
			get 
			{ 
				int height = 0;
				if (_lineHeight > 0)
					height = _lineHeight;
				else if (_font != null)
					height = _font.Height;
				else if (Tree != null)
					height = Tree.LineHeight;
				else
					height = DvTreeView.DefaultFont.Height; 			

				Image icon = this.CurrentIcon;
				if ((icon != null) && (height < icon.Height))
					height = icon.Height;
				return height;
			}
		}

		#region Constructors


		/// <summary>
		/// Default gaps are 3 pixels between icon and text, 6 after the expand icon, and 6 after
		/// the check icon.
		/// </summary>
		public DvStandardTreeNode()
		{
			this.IconMargin = 3;
			this.ExpandIconMargin = 6;
			this.CheckIconMargin = 6;

		}

		public DvStandardTreeNode(string text) : this()
		{
			this.Text = text;
		}

		#endregion

		/// <summary>
		/// Coordinates are relative to the node's row, as HitTest expects. A click on the check
		/// icon sets Checked unless the node is already Checked, so an Indeterminate node becomes
		/// Checked. A click on the expand icon of a node without children does nothing. Neither
		/// icon click selects the node.
		/// </summary>
		public override void OnMouseDown(int x, int y, System.Windows.Forms.MouseButtons buttons)
		{
			// Toggle checkbox if necessary
			DvTreeNodeHitItem item = this.HitTest(x, y);
			if (item == DvTreeNodeHitItem.CheckIcon)
			{
				if (_checkState == CheckState.Checked)
					Checked = CheckState.Unchecked;
				else
					Checked = CheckState.Checked;
				return;
			}

			// Toggle expanded if clicked near expand/contract icon
			if (item == DvTreeNodeHitItem.ExpandIcon)
			{
				if (NumChildren > 0)
					Expanded = !_expanded;
				return;
			}

			// Otherwise, select me
			Selected = true;
		}

		public override void OnMouseUp(int x, int y, System.Windows.Forms.MouseButtons buttons)
		{
		}

		/// <summary>
		/// Toggles expansion from anywhere on the row except the expand icon of a node with
		/// children. That spot is left to OnMouseDown, which already toggles expansion on an
		/// expand-icon hit; the excluded rectangle matches HitTest's first test.
		/// </summary>
		public override void OnMouseDoubleClick(int x, int y, System.Windows.Forms.MouseButtons buttons)
		{
			if (NumChildren > 0)
			{
				if (ImageRect(this.CurrentExpandIcon, new Rectangle(0,0,1000,this.Height)).Contains(x,y))
					 return;
			}
			Expanded = !_expanded; // toggle expand
		}

		/// <summary>
		/// Places an image at the left edge of inRect, centred vertically. For a 20-pixel-high
		/// rectangle at Y 0 and a 16-pixel image, the result starts at Y 2. A null image yields an
		/// empty rectangle, so callers advance by zero.
		/// </summary>
		protected Rectangle ImageRect(Image image, Rectangle inRect)
		{
			if (image == null)
				return new Rectangle();
			int width = image.Width;
			int height = image.Height;
			return new Rectangle(inRect.X, inRect.Y + (inRect.Height - height)/2, width, height);
		}

		/// <summary>
		/// Draws dotted connector lines in the indent area. x sits at the middle of the expand icon
		/// column and then moves one IndentSize for each level beyond the first. With a 9-pixel
		/// expand icon, IndentSize 16, IndentLevel 2 and lineRect.X 0, x lands at 4 + 16 = 20.
		/// </summary>
		public override void DrawIndent(Graphics g, Rectangle lineRect, Rectangle indentRect)
		{
			// Nothing is drawn for nodes at indent level 0 or when the tree has lines turned off.
			if ((Tree == null) || !Tree.HasLines || IndentLevel <= 0)
				return;
			Pen pen = new System.Drawing.Pen(SystemColors.ControlDark);
			pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			
			int x = lineRect.X;
			int midY = indentRect.Y + (this.Height)/2;

			// Adjust indent to account for expand icon
			{
				Image expandIcon = this.CurrentExpandIcon;
				if (expandIcon != null)
					x += expandIcon.Width/2;
			}

			// Adjust indent to account for my indent level
			x += (this.IndentLevel-1)*Tree.IndentSize;

			// Draw lines to show parent-child relationships
			if (((IsRootNode && this.Prev != null) || (!IsRootNode && this.Parent != null)))
				g.DrawLine(pen, x, indentRect.Y, x, this.Next != null ? indentRect.Bottom : midY);
			else if (this.Next != null)
				g.DrawLine(pen, x, midY, x, indentRect.Bottom);

			// The vertical line at x runs the full height when a next sibling follows and stops at
			// midY otherwise, forming an L with this horizontal stub. An expanded parent also
			// drops a line from the child column to the row bottom, which joins its first child's
			// connector.
			g.DrawLine(pen, x, midY, x + Tree.IndentSize, midY);
			if ((NumChildren > 0) && _expanded)
				g.DrawLine(pen, x + Tree.IndentSize, midY, x + Tree.IndentSize, indentRect.Bottom);

			// Draw extra lines at previous levels
			if (!IsRootNode)
			{
				// Each non-root ancestor moves x one level left. A full-height line is drawn there
				// only when that ancestor has a later sibling, so its branch continues past this
				// row.
				for (DvTreeNode p = this.Parent; p != null; p = p.Parent)
				{
					if (p.IsRootNode)
						break;
					x -= Tree.IndentSize;
					if (p.Next != null)
					{
						// draw line going straight down
						g.DrawLine(pen, x, indentRect.Y, x, indentRect.Bottom);
					}
				}
			}
		}

		/// <summary>
		/// Lays out the row left to right, narrowing rect after each part; HitTest repeats this
		/// layout and must change with it. When asDropTarget is true, the node is drawn with
		/// highlight colors as if it were selected.
		/// </summary>
		public override void Draw(Graphics g, Rectangle rect, bool asDropTarget)
		{
			// selected?
			bool selected = Selected || asDropTarget;
			
			{
				// expand icon
				Image expandIcon = this.CurrentExpandIcon;
				if (expandIcon != null)
				{
					Rectangle expandRect = ImageRect(expandIcon, rect);
					// The expand icon's width is consumed even when the icon is not drawn, so
					// leaves and parents at the same level line up their icons and text.
					bool showExpand = NumChildren > 0;
					if (showExpand)
						g.DrawImage(expandIcon, expandRect, new Rectangle(0,0,expandRect.Width, expandRect.Height), GraphicsUnit.Pixel);
						
					rect.X += expandRect.Width + this.ExpandIconMargin;
					rect.Width -= expandRect.Width + this.ExpandIconMargin;
				}
			}

			// check icon
			if ((Tree != null) && Tree.CheckBoxes)
			{
				Image checkIcon = this.CurrentCheckIcon;
				if (checkIcon != null)
				{
					Rectangle checkRect = ImageRect(checkIcon, rect);
					g.DrawImage(checkIcon, checkRect, new Rectangle(0,0,checkRect.Width, checkRect.Height), GraphicsUnit.Pixel);
					
					rect.X += checkRect.Width + this.CheckIconMargin;
					rect.Width -= checkRect.Width + this.CheckIconMargin;
				}
			}

			// icon
			Image icon = this.CurrentIcon;
			if (icon != null)
			{
				Rectangle iconRect = ImageRect(icon, rect);
				g.DrawImage(icon, iconRect, new Rectangle(0,0,iconRect.Width, iconRect.Height), GraphicsUnit.Pixel);
				rect.X += iconRect.Width;
				rect.Width -= iconRect.Width;
			}

			// background
			Color bkgColor = selected ? this.HighlightBkgColor : this.TextBkgColor;
			// The background covers only the area after the icons, including the IconMargin gap
			// added next. A fully transparent color skips the fill.
			if (bkgColor.A > 0)
				g.FillRectangle(new System.Drawing.SolidBrush(bkgColor), rect);

			// text
			if (icon != null)
			{
				rect.X += this.IconMargin;
				rect.Width -= this.IconMargin;
			}
			DrawText(g, _text, rect, this.Font, selected ? this.HighlightColor : this.TextColor, TextFormatFlags.VerticalCenter);			
		}

		/// <summary>
		/// Rebuilds Draw's layout in node-local coordinates, using a 1000-pixel-wide row starting
		/// at X 0, and returns the first part that contains the point. As in Draw, the check icon
		/// is tested only when the tree shows checkboxes.
		/// </summary>
		public DvTreeNodeHitItem HitTest(int x, int y)
		{
			Rectangle rect = new Rectangle(0,0,1000,this.Height);

			// expand icon
			Image expandIcon = this.CurrentExpandIcon;
			if (expandIcon != null)
			{
				Rectangle expandRect = ImageRect(expandIcon, rect);
				if (expandRect.Contains(x,y))
					return DvTreeNodeHitItem.ExpandIcon;
				
				rect.X += expandRect.Width + this.ExpandIconMargin;
				rect.Width -= expandRect.Width + this.ExpandIconMargin;
			}

			// check icon
			if ((Tree != null) && Tree.CheckBoxes)
			{
				Image checkIcon = this.CurrentCheckIcon;
				if (checkIcon != null)
				{
					Rectangle checkRect = ImageRect(checkIcon, rect);
					if (checkRect.Contains(x,y))
						return DvTreeNodeHitItem.CheckIcon;

					rect.X += checkRect.Width + this.CheckIconMargin;
					rect.Width -= checkRect.Width + this.CheckIconMargin;
				}
			}

			// icon
			Image icon = this.CurrentIcon;
			if (icon != null)
			{
				Rectangle iconRect = ImageRect(icon, rect);
				if (iconRect.Contains(x,y))
					return DvTreeNodeHitItem.Icon;
				rect.X += iconRect.Width;
				rect.Width -= iconRect.Width;
			}
			return DvTreeNodeHitItem.Text;
		}

		protected void CalculateWidth()
		{
		}
	}
}
