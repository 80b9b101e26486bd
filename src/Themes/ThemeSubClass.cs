using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Windows.Forms;
using PelteMex.Atom;
using PelteMex.Core;

namespace PelteMex.Themes
{
    /// <summary>
    /// An inheritable instance (as opposed to static definition),
    /// of a theme shape, which includes the shape's properties.
    /// </summary>
    public abstract class ThemeSubClass
    {
        #region Section: Member variables

        internal ThemeClass.SubGroup _owner;

        protected Theme _theme;
        protected ThemeClass _class;
        protected string _name;
        protected ThemeSubClassId _id;
        protected ThemeProp _prop;

        protected List<ThemePart> _partList;
        protected ThemePartCollection _parts;

        #endregion

        #region Section: Member accessors

        public ThemeSubClassId Id
        {
            get
            {
                return _id;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public Theme Theme
        {
            get
            {
                return _theme;
            }
        }

        public ThemeClass Class
        {
            get
            {
                return _class;
            }
        }

        public ThemePartCollection Parts
        {
            get
            {
                return _parts;
            }
        }

        #endregion
        #region Constructors

        private ThemeSubClass () { }

        public ThemeSubClass (ThemeClass themeClass, string name, ThemeSubClassId id )
        {
            _class = themeClass;
            if ( _class != null )
            {
                // Borrow from class.
                _theme = _class.Theme;
            }
            else
            {
                _theme = null;
            }
            _name = name;
            _id = id;

            // The property block starts with no parent; AttachProp later supplies one, and _theme
            // may be null here when no class is given.
            _prop = new ThemeProp( _theme, null );

            _partList = new List< ThemePart >();
            // The collection wraps the same list object, so parts added to _partList are visible
            // through Parts without copying.
            _parts = new ThemePartCollection( this, _partList );
        }

        #endregion
        #region Major mechanisms

        //--------------------------------------------------------------------
        /// <summary>
        /// AttachProp
        /// </summary>
        /// <remarks>
        /// Called to take a new parent, typically when an instance inhertits
        /// directly from a class.
        /// </remarks>
        internal void AttachProp ( ThemeProp prop )
        {
            // Re-parents this instance's properties so unset values resolve through the given prop
            // chain.
            _prop.Attach( prop );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// UpdateCurVal
        /// </summary>
        /// <remarks>
        /// Called to make sure the instance and its parts have the current
        /// values.
        /// </remarks>
        internal void UpdateCurVal ()
        {
            // Own properties are refreshed before the parts, so parts that read inherited values
            // see the current ones.
            _prop.UpdateCurVal();
            for ( int idx = 0; idx < _partList.Count; ++idx )
            {
                _partList[idx].UpdateCurVal();
            }
        }

        #endregion
        #region Drawing

        //--------------------------------------------------------------------
        /// <summary>
        /// Draw 1
        /// </summary>
        /// <remarks>
        /// Used to draw an instance of a shape.  If the rect is empty, then
        /// it will use background parent rect for the shape, otherwise,
        /// it will use the node parent rect and offset all the sub-parts by
        /// the amount defined by node parent rect.
        /// </remarks>
        public void Draw ( AtomDC dc, Rectangle rect )
        {
            Draw( dc, rect, null, ControlState.Normal );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// Draw 2
        /// </summary>
        /// <remarks>
        /// Used to draw an instance of a shape.  If the rect is empty, then
        /// it will use background parent rect for the shape, otherwise,
        /// it will use the node parent rect and offset all the sub-parts by
        /// the amount defined by node parent rect.
        /// </remarks>
        public void Draw ( AtomDC dc, Rectangle rect, ControlState state )
        {
            Draw( dc, rect, null, state );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// Draw: 3
        /// </summary>
        /// <remarks>
        /// Used to draw an instance of a shape.
        /// </remarks>
        public virtual void Draw ( AtomDC dc, Rectangle rect, ThemeProp props,
                ControlState state )
        {
            // Shape drawing combines this instance's properties with the caller's overrides in
            // props, which may be null.
            ThemeHelper.DrawThemeShape( dc, rect, _prop, props, state );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// DrawPreview
        /// </summary>
        /// <remarks>
        /// Used to draw an instance of a shape from theme designer, so themes
        /// can be debugged more closely.
        /// </remarks>
        public virtual void DrawPreview(AtomDC dc, Rectangle rect,
                ThemeProp props, ControlState state)
        {
            ThemeHelper.DrawThemeShapePreview( dc, rect, _prop, props, state );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// DrawPart 1
        /// </summary>
        public void DrawPart ( AtomDC dc, int partIdx, Rectangle rect )
        {
            DrawPart( dc, partIdx, rect, null, ControlState.Normal );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// DrawPart 2
        /// </summary>
        public void DrawPart ( AtomDC dc, int partIdx, Rectangle rect,
                ControlState state )
        {
            DrawPart( dc, partIdx, rect, null, state );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// DrawPart 3
        /// </summary>
        public virtual void DrawPart ( AtomDC dc, int partIdx, Rectangle rect,
                ThemeProp props, ControlState state )
        {
            // Parts[partIdx] may come from the class rather than this instance; a null result
            // draws a placeholder shape in place of throwing.
            ThemePart part = Parts[partIdx];
            if ( part == null )
            {
                ThemeHelper.DrawUnknownShape( dc.Graphics, rect );
            }
            else
            {
                part.Draw( dc, rect, props, state );
            }
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// DrawText 1
        /// </summary>
        public void DrawText( AtomDC dc, Rectangle rect, string text )
        {
            DrawText( dc, rect, null, ControlState.Normal, text );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// DrawText 2
        /// </summary>
        public void DrawText( AtomDC dc, Rectangle rect, ControlState state,
                string text )
        {
            DrawText( dc, rect, null, state, text );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// DrawText 3
        /// </summary>
        public virtual void DrawText( AtomDC dc, Rectangle rect,
                ThemeProp props, ControlState state, string text )
        {
            ThemeHelper.DrawDefaultText( dc.Graphics, rect, text );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// DrawLine
        /// </summary>
        public virtual void DrawLine( AtomDC dc, Point p1, Point p2,
                ThemeProp props, ControlState state )
        {
            // No theme based lines for this shape.
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// DrawPartText 1
        /// </summary>
        public void DrawPartText( AtomDC dc, int partIdx, Rectangle rect,
                string text )
        {
            DrawPartText( dc, partIdx, rect, null, ControlState.Normal, text );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// DrawPartText 2
       /// </summary>
        public void DrawPartText( AtomDC dc, int partIdx, Rectangle rect,
                ControlState state, string text )
        {
            DrawPartText( dc, partIdx, rect, null, state, text );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// DrawPartText 3
        /// </summary>
        public virtual void DrawPartText( AtomDC dc, int partIdx, Rectangle rect,
                ThemeProp props, ControlState state, string text )
        {
            // A missing part falls back to plain default text, so text still appears even when the
            // part is undefined.
            ThemePart part = Parts[partIdx];
            if ( part == null )
            {
                ThemeHelper.DrawDefaultText( dc.Graphics, rect, text );
                return;
            }
            else
            {
                part.DrawText( dc, rect, props, state, text );
            }
        }


        //--------------------------------------------------------------------
        /// <summary>
        /// GetRect
        /// </summary>
        public virtual Rectangle GetRect(ThemeRect rectType, 
            Rectangle rect, ThemeProp props)
        {
            return ThemeHelper.GetRect (rectType, rect, _prop, props);
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// GetTextFormatting
        /// </summary>
        public virtual TextFormatting GetTextFormatting(ThemeProp props)
        {
            return ThemeHelper.GetTextFormatting( _theme, _prop, props );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// GetPartDimension
        /// </summary>
        public virtual int GetPartDimension (
            int partIdx, 
            ThemePart.ThemePartDimension dim)
        {
            // A missing part reports a dimension of zero, which keeps layout arithmetic going
            // without a null check at the call site.
            ThemePart part = Parts[partIdx];
            if (part == null)
                return 0;
            return part.GetDimension( dim );
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// Set the transformation/clipping of the atom DC based on clipping information
        /// for the shape.
        /// </summary>
        public virtual bool SetClientClipping (
            AtomDC dc,
            Matrix transform,
            Size clipSize,
            int clipMargin,
            ThemeClipContent clipContent,
            ThemeProp props)
        {
            return ThemeHelper.SetClientClipping(dc, transform, clipSize,
                clipMargin, clipContent, _prop, props);
        }

        #endregion

        #region SubObjects: ThemePartCollection object

        public class ThemePartCollection
        {
            private ThemeSubClass _owner;
            protected List< ThemePart > _list;

            private ThemePartCollection ( ThemeSubClass owner )
            {
                _owner = owner;
            }

            internal ThemePartCollection ( ThemeSubClass owner, List< ThemePart > list )
                : this( owner )
            {
                _list = list;
            }

            public int Count
            {
                get
                {
                    return _list.Count;
                }
            }

            public IEnumerator GetEnumerator()
            {
                return _list.GetEnumerator();
            }

            public ThemePart this[int idx]
            {
                get
                {
                    if ( idx < 0 || idx >= _list.Count )
                    {
                        // Out-of-range indexes fall through to the owning class's part collection,
                        // so a subclass with no parts of its own still resolves every index the
                        // class defines. This throws if the subclass was built with a null class.
                        return _owner._class.Parts[idx];
                    }
                    return _list[idx];
                }
            }
        }

        #endregion
    }
}
