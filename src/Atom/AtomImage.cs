using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Xml.XPath;
using PelteMex.Core;
using PelteMex.LWData;
using ProjectSys;

namespace PelteMex.Atom
{
    public class AtomImage
    {
        public const string XmlNode_Root = "atomimg";
        const string XmlNode_Wrap = "wrap";

        const string XmlAttr_Version = "version";
        const string Xml_Version = "1.1";

        SymbolReference[] _symRef;
        bool[] _isValid;

        AtomImageWrap _wrap = AtomImageWrap.Stretch;
        int _curScaleX = 1;
        int _curScaleY = 1;

        int GetStateIndex(ControlState state)
        {
            int index = 0;
            switch (state)
            {
                case ControlState.MouseOver:
                case ControlState.KeyboardFocus:
                    index = 2; // Highlight image
                    break;
                case ControlState.Pressed:
                case ControlState.PressedKeyboardFocus:
                    index = 1; // Pressed image
                    break;
            }
            // Falls back to the Normal image when the chosen state has none; returns -1 only when
            // the Normal slot is empty too, so callers must check for a negative index before
            // indexing _symRef.
            if (_symRef[index] == null)
            {
                if (index == (int)AtomImageType.Normal)
                {
                    return -1;
                }
                index = 0;
                if (_symRef[index] == null)
                {
                    return -1;
                }
            }
            return index;
        }

        public AtomImageWrap ImageWrap
        {
            get { return _wrap; }
            set
            {
                // Any wrap change affects the size of every cached bitmap, so all three slots are
                // invalidated.
                _wrap = value;
                // Invalidate images
                for (int i = 0; i < 3; i++)
                {
                    _isValid[i] = false;
                }
            }
        }

        /// <summary>
        /// Determines if this instance has an image for the specified state.
        /// </summary>
        /// <returns>Returns true if an image is available for the state.</returns>
        public bool HasStateImage(ControlState state)
        {
            return GetStateIndex(state) >= 0;
        }

        /// <summary>
        /// Gets a Lifeware symbol reference for specified image type.
        /// </summary>
        public SymbolReference GetSymbolRef(AtomImageType type)
        {
            // Only the upper bound is checked, so a negative type value is not guarded here.
            if ((int)type >= 3)
                return null;
            return _symRef[(int)type];
        }

        /// <summary>
        /// Sets a Lifeware symbol reference for specified image type. 
        /// </summary>
        public bool SetSymbolRef(AtomImageType type, SymbolReference symRef)
        {
            if ((int)type >= 3)
                return false;
            // Only a different reference invalidates the cached bitmap; setting the same object
            // again keeps it.
            if (object.ReferenceEquals(symRef, _symRef[(int)type]) == false)
            {
                _symRef[(int)type] = symRef;
                _isValid[(int)type] = false; // Invalidate image
            }
            return true;
        }

        #region Memory-Only Calls. for XSLT wrappers

        /// <summary>
        /// Default contructor allocates memory for the class.
        /// </summary>
        public AtomImage()
        {
            _symRef = new SymbolReference[3];
            _isValid = new bool[3];
        }
        /// <summary>
        /// Basic ctor with a single image.
        /// </summary>
        /// <param name="symId">MPS symbol ID.</param>
        /// <param name="mediaMngr">MPS Media Cache Manager instance.</param>
        public AtomImage(string symId, MpsMediaCacheManager mediaMngr)
            : this()
        {
            SetSymbol(symId, AtomImageType.Normal, mediaMngr);
        }
        /// <summary>
        /// Basic ctor with a Normal and Pressed image.
        /// </summary>
        public AtomImage(string symId, string pressedSymId, MpsMediaCacheManager mediaMngr)
            : this()
        {
            SetSymbol(symId, AtomImageType.Normal, mediaMngr);
            SetSymbol(pressedSymId, AtomImageType.Pressed, mediaMngr);
        }

        /// <summary>
        /// Loads the AtomImage from passed in node. For example, a single symbol reference can be selected from a larger XML tree that would contain multiple symbol references.
        /// </summary>
        /// <param name="node">An XPath navigator that encloses image data to load.</param>
        /// <param name="mediaMngr">An instance of an MPS media cache.</param>
        public AtomImage(XPathNavigator node, MpsMediaCacheManager mediaMngr)
            : this()
        {
            Load(node, mediaMngr);
        }
        #endregion

        #region Access methods (required by C#

        /// <summary>
        /// Set a single symbol reference upon instance creation.
        /// </summary>
        /// <param name="symId">MPS symbol ID.</param>
        /// <param name="type">State type for the new symref</param>
        /// <param name="mediaMngr">An instance of an MPS Media Cache Manager</param>
        public void SetSymbol(string symId, AtomImageType type, MpsMediaCacheManager mediaMngr)
        {
            SetSymbolRef(type, new SymbolReference(symId, 0, mediaMngr));
        }

        /// <summary>
        /// Gets MPS media cache reference ID for a given image type. Returns null if type is invalid, or this instance does not have
        /// a symbol reference for specified image type.
        /// </summary>
        /// <param name="type">Type of symbol reference.</param>
        public string GetSymbolId(AtomImageType type)
        {
            if ((int)type >= 3)
                return null;
            if (_symRef[(int)type] == null)
                return null;
            return _symRef[(int)type].Identifier;
        }

        /// <summary>
        /// Clone the state image for use in another atom.
        /// </summary>
        /// <returns>A clone of this object.</returns>
        public AtomImage Clone()
        {
            AtomImage image = new AtomImage();
            // Set all references
            image._wrap = _wrap;
            for (int i = 0; i < 3; i++)
            {
                image.SetSymbolRef((AtomImageType)i, _symRef[i] != null ? _symRef[i].Clone() : null);
            }
            return image;
        }
        #endregion


        #region Document functions

        /// <summary>
        /// Load all child nodes of the source XMLNode.
        /// </summary>
        /// <param name="node">An XPath navigator positioned on the XML tree that holds the state data.</param>
        /// <returns>Always returns true.</returns>
        public bool Load(XPathNavigator node, MpsMediaCacheManager mediaMngr)
        {
            // Clears every slot first so a state missing from the XML does not keep an earlier
            // reference; the wrap mode is not reset and keeps its current value unless a wrap node
            // is present.
            for (int i = 0; i < 3; i++)
            {
                // Slots are cleared and their cached bitmaps invalidated, so a reload draws fresh
                // images.
                _symRef[i] = null;
                _isValid[i] = false;
            }

            XPathNodeIterator iter = node.SelectChildren(XPathNodeType.Element);
            while (iter.MoveNext())
            {
                XPathNavigator curNode = iter.Current;
                string nodeName = curNode.Name;
                string value = curNode.GetAttribute("value", string.Empty);

                if (string.Equals(nodeName, XmlNode_Wrap, StringComparison.OrdinalIgnoreCase))
                {
                    // An unreadable wrap value falls back to Actual, not to the Stretch default of
                    // a new instance.
                    _wrap = (AtomImageWrap)TextConverter.Enum(typeof(AtomImageWrap), value, AtomImageWrap.Actual);
                    continue;
                }
                for (int i = 0; i < 3; i++)
                {
                    // Element names are matched case-insensitively against "symRef" plus the enum
                    // name, the same form Save writes, so renaming an AtomImageType member breaks
                    // loading of saved files.
                    if (string.Equals(nodeName, "symRef" + (AtomImageType)i, StringComparison.OrdinalIgnoreCase))
                    {
                        _symRef[i] = new SymbolReference(iter.Current, mediaMngr);
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Save all child nodes to XML node.
        /// </summary>
        /// <param name="writer">Target XML writer</param>
        /// <param name="nodeName">Custom name of the parent node. Pass null to use the default name.</param>
        public void Save(XmlWriter writer, string nodeName)
        {
            // A null or empty name falls back to the default root element name.
            writer.WriteStartElement(!string.IsNullOrEmpty(nodeName) ? nodeName : XmlNode_Root);
            writer.WriteAttributeString(XmlAttr_Version, Xml_Version);

            Atom.WriteXmlValue(writer, XmlNode_Wrap, _wrap.ToString());
            // Save all refs
            for (int i = 0; i < 3; i++)
            {
                // Empty slots are skipped, so Load sees no element for them and leaves them null.
                if (_symRef[i] != null)
                    _symRef[i].Save(writer, "symRef" + (AtomImageType)i);
            }

            writer.WriteEndElement();
        }
        #endregion

        #region Rendering functions

        public void Draw(Graphics g, Rectangle rect, float scaleX, float scaleY, ControlState state)
        {
            int index = GetStateIndex(state);
            if (index < 0)
                return;

            // Non-stretched images always use scale 1, since only Stretch asks for an optimal
            // scale.
            var optimalScaleX = 1;
            var optimalScaleY = 1;
            if (_wrap == AtomImageWrap.Stretch)
            {
                Atom.GetOptimalImageScale(scaleX, scaleY, out optimalScaleX, out optimalScaleY, true);
            }

            // A cached bitmap is rebuilt when its slot was invalidated or the optimal scale
            // changed; the scale is kept once for all three slots, so switching scale rebuilds
            // each slot again as it is drawn.
            if ((_isValid[index] == false)
                || optimalScaleX != _curScaleX
                || optimalScaleY != _curScaleY)
            {
                int width = rect.Width;
                int height = rect.Height;
                // Only Stretch sizes the bitmap to the target rectangle; Tile and Actual keep the
                // symbol's native size so tiles repeat and centring stays exact.
                if (_wrap != AtomImageWrap.Stretch)
                {
                    width = _symRef[index].NativeWidth;
                    height = _symRef[index].NativeHeight;
                }

                // The bitmap is built at the integer scale multiple, so a 40x30 rectangle at scale
                // 2x2 gives an 80x60 bitmap.
                _symRef[index].InitBitmap(width * optimalScaleX, height * optimalScaleY, ImgSizeFlags.SuppressHighRes, null);

                _isValid[index] = true;
                _curScaleX = optimalScaleX;
                _curScaleY = optimalScaleY;
            }
            // Draw loaded image. Figure out targetted image size.
            if (_wrap == AtomImageWrap.Tile)
            {
                _symRef[index].Draw(g, rect, WrapMode.Tile);
            }
            else if (_wrap == AtomImageWrap.Actual)
            {
                // Centres the image at native size; when the image is larger than the rectangle
                // the offset goes negative, e.g. a 100 wide image in a 60 wide rectangle starts 20
                // pixels left of it.
                _symRef[index].Draw(g,
                    rect.X + (rect.Width - _symRef[index].NativeWidth) / 2,
                    rect.Y + (rect.Height - _symRef[index].NativeHeight) / 2);
            }
            else
            {
                _symRef[index].Draw(g, rect);
            }
        }

        #endregion

        #region Atom Finder ref counting

        /// <summary>
        /// Adds media references for all symbol references held by this image.
        /// </summary>
        /// <param name="context">Main application context.</param>
        public virtual void IncrementReferences(MpsContext context, string refPath)
        {
            // Register every existing symbol reference with the media manager.
            for (int i = 0; i < 3; i++)
            {
                // Only filled slots are registered, one reference per state image.
                if (_symRef[i] != null)
                    context.MediaManager.AddReference(GetSymbolId((AtomImageType)i), refPath);
            }
        }
        #endregion
    }
}
