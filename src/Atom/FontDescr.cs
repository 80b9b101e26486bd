using System;
using System.Drawing;
using System.Xml.Serialization;
using PelteMex.Core;

namespace PelteMex.Atom
{
    /// <summary>
    /// Holds a font's face, point size and style, and lazily builds a Font from them. A Font it
    /// builds is owned and disposed here; a Font passed into the constructor is never disposed.
    /// </summary>
    public class FontDescr
    {

        #region Data Members
        private String _name;
        private float _ptSize;
        private FontStyle _style;
        private Font _font;
        /// <summary>
        /// True only while _font came from GetFont; ClearFont disposes _font only when this is set.
        /// </summary>
        private bool _createdFont;
        #endregion // Data Members

        #region Properties

        /// <summary>
        /// Gets/Sets the name of the font.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                //Set font to null so the new font loads
                //on the next Get.
                if(!String.Equals(_name, value, StringComparison.CurrentCultureIgnoreCase))
                {
                    ClearFont();
                    _name = value;
                }
            }
        }

        /// <summary>
        /// Gets/Sets the point size of the font.
        /// </summary>
        public float PtSize
        {
            get
            {
                return _ptSize;
            }
            set
            {
                // Exact float comparison: any different value, however small the difference, drops
                // the cached font.
                if(_ptSize != value)
                {
                    ClearFont();
                    _ptSize = value;
                }
            }
        }

        /// <summary>
        /// Gets/Sets the FontStyle for the font.
        /// </summary>
        public System.Drawing.FontStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                if(_style != value)
                {
                    ClearFont();
                    _style = value;
                }
            }
        }
        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Creates an empty FontDescr.
        /// </summary>
        public FontDescr()
        {
        }

        /// <summary>
        /// Creates a FontDescr with the specified parameters.
        /// </summary>
        public FontDescr(String face, float sz,  System.Drawing.FontStyle fontStyle)
        {
            InitValues(face, sz, fontStyle);
            _font = null;
            _createdFont = false;
        }

        /// <summary>
        /// Creates a FontDescr from the specified font.
        /// </summary>
        public FontDescr(Font font)
        {
            // The caller keeps ownership of this font. A later change to name, size or style drops
            // the reference without disposing it, and the next GetFont builds an owned one.
            _font = font;
            _createdFont = false; //Don't own so don't destroy.
            InitValues(font.Name, font.SizeInPoints, font.Style);
        }
        #endregion Constructors

        #region Methods

        private void InitValues(String face, float sz, FontStyle fontStyle)
        {
            _name = face;
            _ptSize = sz;
            _style = fontStyle;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~FontDescr()
        {
            // Runs on the finalizer thread and may dispose an owned Font that is itself being
            // finalized.
            ClearFont();
        }

        // if font was created by me, then destroy it.
        private void ClearFont()
        {
            if (_createdFont && _font != null)
            {   // this is a font that I created
                _font.Dispose();
                _createdFont = false;
            }
            _font = null;
        }

        /// <summary>
        /// Creates new font object based on name, point size and style. This clears the old font
        /// since a new one is created.
        /// </summary>
        public void ResetFont()
        {
            ClearFont();
            _font = null;
            GetFont();
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        public override string ToString()
        {
            return(_name + ";" + _ptSize.ToString() + ";" + _style.ToString());
        }

        /// <summary>
        /// Converts parameter to a fontdescr.
        /// </summary>
        public static FontDescr SafelyParse(String value)
        {
            String[] parts = value.Split(new Char[]{';'});
            int pLen = parts.Length;
            // Split always returns at least one element, so the face is always parts[0]. An empty
            // input gives an empty face, not this default.
            String face = (pLen >= 1) ? parts[0] : "Verdana";
            float sz;
            // Single.TryParse uses the current culture, so "10.5" may not parse where the decimal
            // separator is a comma. ToString writes the size in the same culture.
            if (pLen < 2 || (!Single.TryParse(parts[1], out sz) || sz < 2))
                sz = 10f;
            FontStyle fStyle;
            if (pLen < 3)
            {
                fStyle = FontStyle.Regular;
            }
            else
            {
                // Regular is 0, so OR-ing from it keeps only the recognised styles. An unknown
                // name contributes Regular, which adds nothing.
                fStyle = FontStyle.Regular;
                String[] styles = parts[2].Split(new Char[]{','});
                foreach (String s in styles)
                {
                    String trim = s.Trim();
                    fStyle |= (FontStyle)TextConverter.Enum(typeof(FontStyle), trim, FontStyle.Regular);
                }
            }

            return new FontDescr(face, sz, fStyle);
        }

        /// <summary>
        /// Gets the style attribute of the passed in FontStyle.
        /// For example if you pass FontStyle.Bold, this will
        /// return true if the font is bold, false if it's not.
        /// </summary>
        /// <param name="qStyle">The style you want to query on.</param>
        /// <returns>Returns true if the FontStyle qStyle is on, false otherwise.</returns>
        public bool GetStyleAttribute(FontStyle qStyle)
        {
            // Regular is 0, and (0 & 0) == 0 would report true for a Regular query, so that case
            // is answered false here first.
            if(_style == FontStyle.Regular) //No attributes.
                return false;

            return((_style & qStyle) == qStyle);
        }

        /// <summary>
        /// Turns one style flag on or off. Going through the Style setter drops the cached font
        /// only when the combined value actually changes.
        /// </summary>
        public void SetStyleAttribute(FontStyle attr, bool isOn)
        {
            FontStyle style = Style;
            if (isOn)
            {
                if (style == FontStyle.Regular)
                    style = attr;
                else
                    style = style | attr;
            }
            else
            {
                if (style == attr)
                    style = FontStyle.Regular;
                else
                    style = style & ~attr;
            }

            Style = style;


        }
        /// <summary>
        /// Gets the referenced font, creating it if needed.
        /// </summary>
        public Font GetFont()
        {
            if(_font == null)
            {
                // Every Font built here is marked as owned and is disposed when name, size or
                // style next changes, or by ResetFont.
                _font = SystemFontManager.GetFont(_name, _ptSize, _style);
                _createdFont = true; //We created this, we own it.
            }

            return _font;
        }
        #endregion // Methods

    }
}
