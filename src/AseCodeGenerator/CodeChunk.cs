/*
 * Lays out, hit-tests and paints code as a tree of chunks, where each chunk holds only a bounding
 * box and its children sit side by side in one row. Resize must run before Draw or HitTest,
 * because both read the box that Resize stores. Resize walks the tree depth-first, advancing an x
 * position through each node's children. Draw uses the same order: the node's own pre-hook, then
 * its children, then its post-hook. Subclasses change only the overridable hooks: text chunks
 * measure their string, parameter chunks size and paint an empty slot or a comment, and line
 * chunks carry a node and a tag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Base;
using PelteMex.AtlasCore.AseCodeEditor;

namespace PelteMex.AseCodeGenerator
{
	public class CodeChunk : TreeListNode<CodeChunk>
	{
        /// <summary>
        /// Set only by Resize; until then it is empty, so HitTest finds nothing and the drawing
        /// helpers paint into a zero-sized rectangle.
        /// </summary>
        protected System.Drawing.Rectangle _boundingBox;
        /// <summary>
        /// When true, the parent's Resize adds one space width after this chunk, so the next
        /// sibling starts further right.
        /// </summary>
        protected bool _appendSpace;

        /// <summary>
        /// These colours are static, so changing one affects every parameter chunk;
        /// Color.Transparent turns off the outline or the fill.
        /// </summary>
        public static Color ParamFgColor = Color.LightGray;
        public static Color ParamBgColor = Color.Transparent;
        public static Color ParamTextColor = Color.DarkOrange;

        public Rectangle BoundingBox { get { return _boundingBox; } }
        public bool AppendSpace { get { return _appendSpace; } }
        /// <summary>
        /// Which edit popup the code window shows for the chunk; 0, the plain one, for all.
        /// </summary>
        public int Choice { get; set; }

		public CodeChunk()
		{
		}

        /// <summary>
        /// Returns the deepest chunk whose box holds the point, searching children first in list
        /// order so the first matching child wins over later ones and over this chunk; returns null
        /// when neither this chunk nor any descendant contains it.
        /// </summary>
        public CodeChunk HitTest(Point p)
        {
            CodeChunk chunk = null;

            if (NumChildren > 0)
            {
                for (CodeChunk child = Children.First; child != null; child = child.Next)
                {
                    chunk = child.HitTest(p);
                    if (chunk != null)
                    {
                        break;
                    }
                }
            }

            if (chunk == null && _boundingBox.Contains(p))
            {
                return this;
            }

            return chunk;
        }

        /// <summary>
        /// Works like the other overload, but only a chunk whose runtime type is exactly the given
        /// type matches, not a subclass; a non-matching chunk can still pass on a matching
        /// descendant.
        /// </summary>
        public CodeChunk HitTest(Point p, Type type)
        {
            CodeChunk chunk = null;

            if (NumChildren > 0)
            {
                for (CodeChunk child = Children.First; child != null; child = child.Next)
                {
                    chunk = child.HitTest(p, type);
                    if (chunk != null)
                    {
                        break;
                    }
                }
            }

            if (chunk == null && type == this.GetType() && _boundingBox.Contains(p))
            {
                return this;
            }

            return chunk;
        }

        /// <summary>
        /// True if this chunk or any descendant reports OnNeedsEditing; the search stops at the
        /// first hit.
        /// </summary>
        public bool NeedsEditing()
        {
            if (OnNeedsEditing())
            {
                return true;
            }

            if (NumChildren > 0)
            {
                for (CodeChunk child = Children.First; child != null; child = child.Next)
                {
                    if (child.NeedsEditing())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Children are placed left to right from p, each advanced by its width plus any appended
        /// space, and the total takes the tallest height; e.g. at X=10 with children 30 and 20
        /// wide, the first with AppendSpace and spaceWidth 5, they start at 10 and 45, and 55 is
        /// added to the width from OnPreSize.
        /// </summary>
        public Rectangle Resize(Graphics g, Point p, Font font, int spaceWidth)
        {
            Rectangle totalRect = OnPreSize(g, ref p, font);

            if (NumChildren > 0)
            {
                for (CodeChunk child = Children.First; child != null; child = child.Next)
                {
                    Rectangle curRect = child.Resize(g, p, font, spaceWidth);
                    // The extra space is counted only in the parent's advance and total; the
                    // child's own stored box keeps its measured width.
                    if (child.AppendSpace)
                    {
                        curRect.Width += spaceWidth;
                    }
                    p.X += curRect.Width;
                    totalRect.Width += curRect.Width;
                    if (curRect.Height > totalRect.Height)
                    {
                        totalRect.Height = curRect.Height;
                    }
                }
            }

            // p now points just past the last child, so OnPostSize can see where the row ended.
            _boundingBox = OnPostSize(g, p, totalRect, font);

            return _boundingBox;
        }

        /// <summary>
        /// With drawSelf false, only this chunk's pre and post hooks are skipped; its children are
        /// always drawn with their own hooks.
        /// </summary>
        public virtual void Draw(Graphics g, Point offset, Font font, bool drawSelf)
        {
            if (drawSelf)
            {
                OnPreDraw(g, offset, font);
            }

            if (NumChildren > 0)
            {
                for (CodeChunk child = Children.First; child != null; child = child.Next)
                {
                    child.Draw(g, offset, font, true);
                }
            }

            if (drawSelf)
            {
                OnPostDraw(g, offset, font);
            }
        }

        #region Overridable

        protected virtual Rectangle OnPreSize(Graphics g, ref Point p, Font font)
        {
            return new Rectangle(p.X, p.Y, 0, 0);
        }

        protected virtual Rectangle OnPostSize(Graphics g, Point p, Rectangle totalRect, Font font)
        {
            return totalRect;
        }


        protected virtual void OnPreDraw(Graphics g, Point offset, Font font)
        {
        }

        protected virtual void OnPostDraw(Graphics g, Point offset, Font font)
        {
        }

        protected virtual bool OnNeedsEditing()
        {
            return false;
        }

        #endregion

        #region Protected utility functions

        /// <summary>
        /// Draws at p and returns the measured rectangle there, so it paints without going through
        /// the stored bounding box; a 1000 by 1000 limit caps the size proposed to the measuring
        /// call.
        /// </summary>
        protected Rectangle DrawAndMeasureText(Graphics g, string text, Point p, Font font, Color color)
        {
            if (text == null)
            {
                return new Rectangle(p.X, p.Y, 0, 0);
            }

            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
            Size size = TextRenderer.MeasureText(g, text, font, new Size(1000, 1000), flags);
            Rectangle rect = new Rectangle(p, size);

            TextRenderer.DrawText(g, text, font, rect, color, flags);
            return rect;
        }

        /// <summary>
        /// Draws into the stored bounding box shifted by offset, so it depends on Resize having
        /// already run.
        /// </summary>
        protected void DrawText(Graphics g, string text, Point offset, Font font, Color color)
        {
            if (text == null)
            {
                return;
            }

            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
            TextRenderer.DrawText(g, text, font,
                new Rectangle(_boundingBox.X+offset.X, _boundingBox.Y+offset.Y,
                    _boundingBox.Width, _boundingBox.Height), color, flags);
        }

        protected Rectangle MeasureText(Graphics g, string text, Font font)
        {
            if (text == null)
            {
                return new Rectangle();
            }

            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
            Size size = TextRenderer.MeasureText(g, text, font, new Size(1000, 1000), flags);
            return new Rectangle(0, 0, size.Width, size.Height);
        }

        /// <summary>
        /// Width and height are reduced by one because Graphics.DrawRectangle paints one pixel past
        /// the right and bottom edges, so the outline stays inside the box.
        /// </summary>
        protected Rectangle OffsetRect(Point offset)
        {
            return new Rectangle(_boundingBox.X+offset.X, _boundingBox.Y+offset.Y,
                _boundingBox.Width-1, _boundingBox.Height-1);
        }

        #endregion
	}

    /// <summary>
    /// A fixed piece of text whose size comes from measuring the string and which draws in its own
    /// colour.
    /// </summary>
    public class CodeTextChunk : CodeChunk
    {
        protected string _text;
        protected Color _color;
        protected FontStyle _style;

        public CodeTextChunk(string text, Color color, FontStyle style) :
            this(text, color, style, false)
        {
        }

        public CodeTextChunk(string text, Color color, FontStyle style, bool appendSpace)
        {
            _text = text;
            _color = color;
            _style = style;
            _appendSpace = appendSpace;
        }

        /// <summary>
        /// The measured size is moved to the current layout point, so the text takes up the start
        /// of the row.
        /// </summary>
        protected override Rectangle OnPreSize(Graphics g, ref Point p, Font font)
        {
            Rectangle rect = MeasureText(g, _text, font);
            rect.X += p.X;
            rect.Y += p.Y;
            return rect;
        }

        protected override void OnPreDraw(Graphics g, Point offset, Font font)
        {
            DrawText(g, _text, offset, font, _color);
        }
    }

    /// <summary>
    /// A parameter slot bound to an AST node; an empty slot shows a missing-parameter icon and the
    /// parameter name, and a comment node shows its text.
    /// </summary>
    public class CodeParamChunk : CodeChunk
    {
        protected AstNode _node;
        protected AseParamInfo _param;
        protected bool _isComment;

        /// <summary>
        /// Stands in for empty comment text when a comment is measured, so a filled-in comment
        /// never measures as zero width.
        /// </summary>
        protected static string _defaultString = "comment";

        public AstNode Node { get { return _node; } }
        public string Name { get { return (_param == null)? null : _param.Name; } }
        public AseParamInfo Param { get { return _param; } }
        public bool IsComment { get { return _isComment; } }

        /// <summary>
        /// Returns null for non-comment chunks; otherwise returns the node text, or the default
        /// string when that text is null or empty.
        /// </summary>
        public string Comment 
        { 
            get 
            {
                if (_isComment && _node != null)
                {
                    string comment = _node.NodeString;
                    return (comment == null || comment.Length <= 0) ? _defaultString : comment;
                }
                return null;
            }
        }

        public string RawComment
        {
            get
            {
                if (_isComment && _node != null)
                {
                    return _node.NodeString;
                }
                return null;
            }
        }

        /// <summary>
        /// Comment status is decided once here from the node type; a null node counts as not a
        /// comment.
        /// </summary>
        public CodeParamChunk(AstNode node)
        {
            _node = node;

            if (_node != null && _node.Type == AstType.Comment)
            {
                _isComment = true;
            }
        }

        public CodeParamChunk(AstNode node, AseParamInfo param) :
            this(node)
        {
            _param = param;
        }

        public CodeParamChunk(AstNode node, AseParamInfo param, bool appendSpace) :
            this(node, param)
        {
            _appendSpace = appendSpace;
        }

        /// <summary>
        /// When drawSelf is false, the node content (icon and name, or comment text) is still drawn
        /// without the frame and fill, and then the children are drawn.
        /// </summary>
        public override void Draw(Graphics g, Point offset, Font font, bool drawSelf)
        {
            if (!drawSelf)
            {
                DrawNode(g, offset, OffsetRect(offset), font);
            }
            base.Draw(g, offset, font, drawSelf);
        }

        /// <summary>
        /// Fills and outlines the slot first, so the node content painted next appears on top.
        /// </summary>
        protected override void OnPreDraw(Graphics g, Point offset, Font font)
        {
            Rectangle rect = OffsetRect(offset);
            if( ParamBgColor != Color.Transparent)
            {
                using (Brush paramBrush = new SolidBrush(ParamBgColor))
                    g.FillRectangle(paramBrush, rect);
            }
            if (ParamFgColor != Color.Transparent)
            {
                using (Pen paramPen = new Pen(ParamFgColor))
                    g.DrawRectangle(paramPen, rect);
            }

            DrawNode(g, offset, OffsetRect(offset), font);
        }

        /// <summary>
        /// A non-comment, or a comment that this chunk or a descendant marks for editing, starts
        /// from a zero-size box; only a complete comment measures its own text.
        /// </summary>
        protected override Rectangle OnPreSize(Graphics g, ref Point p, Font font)
        {
            if (!_isComment || (_isComment && NeedsEditing()))
            {
                return base.OnPreSize(g, ref p, font);
            }
            else
            {
                Rectangle rect = MeasureText(g, Comment, font);
                rect.X += p.X;
                rect.Y += p.Y;
                return rect;
            }
        }

        protected override Rectangle OnPostSize(Graphics g, Point p, Rectangle totalRect, Font font)
        {
            // An empty slot gets the height of a single space, so it never collapses to zero
            // height.
            if (totalRect.Height == 0)
            {
                totalRect.Height = MeasureText(g, " ", font).Height;
            }
            // Adds room for a square icon as wide as the row height, a 2-pixel gap and the name;
            // e.g. at height 14 with a name 40 wide, the width grows by 56.
            if (NeedsEditing() && Name != null)
            {
                totalRect.Width += (MeasureText(g, Name, font).Width + totalRect.Height+2);
            }

            // draw small empty param for easier selection
            if( totalRect.Width < totalRect.Height)
            {
                totalRect.Width = totalRect.Height;
            }

            return totalRect;
        }

        /// <summary>
        /// Checks only this chunk: a missing node, a node of type None, or a comment with no raw
        /// text needs editing.
        /// </summary>
        protected override bool OnNeedsEditing()
        {
            if (_node == null || _node.Type == AstType.None)
            {
                return true;
            }
            if (_isComment)
            {
                string comment = RawComment;
                if (comment == null || comment.Length <= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A non-comment parameter that is filled in draws nothing itself; its children supply the
        /// visible content.
        /// </summary>
        private void DrawNode(Graphics g, Point offset, Rectangle rect, Font font)
        {
            if (DrawEmptyNode(g, offset, rect, font) == true)
            {
                return;
            }
            if (_isComment)
            {
                DrawText(g, _node.NodeString, offset, font, _node.Color);
            }
        }

        /// <summary>
        /// The icon goes at the left of the box, and the name starts one row height plus 2 pixels
        /// to its right, matching the room reserved by OnPostSize.
        /// </summary>
        private bool DrawEmptyNode(Graphics g, Point offset, Rectangle rect, Font font)
        {
            if (OnNeedsEditing())
            {
                DrawIcon(g, rect);

                if (Name != null)
                {
                    DrawText(g, Name,
                        new Point(offset.X + _boundingBox.Height + 2, offset.Y),
                        font, ParamTextColor);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves each edge in by one pixel and then sets the width to the height; e.g. a 60x16 box
        /// becomes a 14x14 square at +1,+1.
        /// </summary>
        private void DrawIcon(Graphics g, Rectangle rect)
        {
            rect.Inflate(-1, -1);
            rect.Width = rect.Height;
            g.DrawImage(Resources.MissingParam, rect);
        }
    }

    /// <summary>
    /// Groups a line's chunks; it keeps the line's node, an indent count and a caller-supplied tag,
    /// and it adds no sizing or drawing of its own.
    /// </summary>
    public class CodeLineChunk : CodeChunk
    {
        protected AstNode _node;

        public int IndentCount
        {
            get;
            set;
        }
        public AstNode Node { get { return _node; } }
        public object Tag
        {
            get;
            set;
        }

        public CodeLineChunk(AstNode node, object tag)
        {
            _node = node;
            Tag = tag;
        }
    }
}
