using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using PelteMex.Core;
using PelteMex.AtlasCore.Atom;
using Charity;
using ProjectSys;

namespace PelteMex.LWData
{
    /// <summary>
    /// Contains a reference, in the form of a symbol identifier, to a native
    /// pictographic image (or symbol).  Also supports managing a bitmap version
    /// of the symbol image.
    /// </summary>
    public class SymbolReference : IDisposable
    {
        /// <summary>
        /// Per-image size and frame count, kept separately from the images so they can be saved to
        /// and loaded from XML without the images themselves being loaded.
        /// </summary>
        private class ImageInfo
        {
            public int      Width = 0;
            public int      Height = 0;
            public int      NumFrames = 0;

            public ImageInfo(int width, int height, int numFrames)
            {
                this.Width = width;
                this.Height = height;
                this.NumFrames = numFrames;
            }
            /// <summary>
            /// A null image leaves all three values at zero, which IsNativeSizeValid reports as
            /// invalid and which adds no frames to the total.
            /// </summary>
            public ImageInfo(Image image)
            {
                if (image == null)
                    return;
                Width = image.Width;
                Height = image.Height;
                // Frame lookup can throw for some formats; any failure, or an image with no frame
                // dimension, counts as a single still frame.
                try
                {
                    FrameDimension dimension = Utilities.GetFrameDimension(image);
                    NumFrames = (dimension == null) ? 1 : image.GetFrameCount(dimension);
                }
                catch
                {
                    NumFrames = 1;
                }
            }

            /// <summary>
            /// True when either dimension is positive, so a loaded 0 x 50 entry still counts as
            /// valid.
            /// </summary>
            public bool IsNativeSizeValid()
            {
                return (Width > 0 || Height > 0);
            }

            public ImageInfo Clone()
            {
                return new ImageInfo(Width, Height, NumFrames);
            }
        }

        //--------

        public  const string    XmlNode_Root = "symRef";
        public  const string    XmlNode_ImageInfo = "imgInfo";
        public  const string    XmlAttr_Id = "id";
        public  const string    XmlAttr_SenseId = "senseId";
        public  const string    XmlAttr_NumImages = "numImages";
        public  const string    XmlAttr_Width = "w";
        public  const string    XmlAttr_Height = "h";
        public  const string    XmlAttr_NumFrames = "frames";

        private const int       DEFAULT_WIDTH  = 100;
        private const int       DEFAULT_HEIGHT = 100;



        /// <summary>
        /// Library identifiers built from a Symbol record take the form "SYM:" plus the record
        /// identifier.
        /// </summary>
        private string          _imageId;               // identifier for the corresponding symbol
        /// <summary>
        /// Disposed by this instance, including any images passed in by the caller, so callers must
        /// not dispose them afterwards.
        /// </summary>
        private Image[]         _nativeImages = null;   // array of images loaded from disk/library (will probably otherwise not be used, since not scaled correctly)
        private ImageInfo[]     _nativeInfo = null;     // array of ImageInfo structs for each valid image
        /// <summary>
        /// Set from _nativeImages when the images are loaded, or from the saved attribute when read
        /// from XML, where a missing value becomes -1.
        /// </summary>
        private int             _numImages = 0;         // number of valid _nativeImages entries
        private int             _numFrames = 0;         // total number of frames in all of the _nativeImages
        private int             _senseId;               // id of relevant sense, if any
        /// <summary>
        /// Owned by this instance and disposed when it is replaced or when the instance is
        /// disposed.
        /// </summary>
        private Bitmap          _curBitmap = null;      // bitmap image scaled from one of the _nativeImages (probably the only member that should be used for display and snapshots)
        private int             _curWidth;              // current _curBitmap desired width
        private int             _curHeight;             // current _curBitmap desired height
        private int             _curImgIdx;             // index into _nativeImages for scaling into _curBitmap
        private int             _curSubImgIdx;          // index into _nativeImages frames for scaling into _curBitmap
        private ImgSizeFlags    _sizeFlags;                     // flags for when resizing source image to curWidth X curHeight dimensions
        /// <summary>
        /// Kept so NextBitmap can rescale each frame with the same brush; it is disposed when
        /// replaced by a different brush, so callers should not pass shared brushes they expect to
        /// keep using.
        /// </summary>
        private Brush           _bkgBrush = null;               // brush for when resizing with aspect ratio retained
        private MpsMediaCacheManager    _cacheMngr;         // Cache manager, if any, that we should consult before attempting to load an image ourselves


        /// <summary>
        /// Get the manager object that can provide access to the native images
        /// </summary>
        public MpsMediaCacheManager CacheManager
        {
            get { return _cacheMngr; }
        }
        /// <summary>
        /// Gets the number of native images available to this reference (may be
        /// more than 1 if one or more of the images is a "moving image", such as
        /// an animated GIF)
        /// </summary>
        public int NumImages
        {
            get { return _numImages; }
        }

        /// <summary>
        /// Gets the number of frames available (increment when desired image has more than one frame, as in an animated GIF)
        /// </summary>
        public int NumFrames
        {
            get { return _numFrames; }
        }

        /// <summary>
        /// Gets the corresponding native image for scaling (uses the current image index)
        /// </summary>
        public Image NativeImage
        {
            get { return GetNativeImage(_curImgIdx); }
        }

        /// <summary>
        /// Gets the width (in pixels) of the corresponding native image (uses the current image index)
        /// </summary>
        public int NativeWidth
        {
            get { return GetNativeWidth(_curImgIdx); }
        }

        /// <summary>
        /// Gets the height (in pixels) of the corresponding native image (uses the current image index)
        /// </summary>
        public int NativeHeight
        {
            get { return GetNativeHeight(_curImgIdx); }
        }


        /// <summary>
        /// Gets the display bitmap version of the symbol.
        /// </summary>
        public Bitmap CurBitmap
        {
            get
            {
                // A fallback resource bitmap is returned until a bitmap has been built, so callers
                // never get null, but they must not dispose what they receive.
                if (_curBitmap == null)
                    return Res.Symbol72;
                return _curBitmap;
            }
        }

        /// <summary>
        /// Gets the display bitmap width.
        /// </summary>
        public int CurWidth
        {
            get { return _curWidth; }
        }

        /// <summary>
        /// Gets the display bitmap height.
        /// </summary>
        public int CurHeight
        {
            get { return _curHeight; }
        }

        /// <summary>
        /// Gets the current native image index
        /// </summary>
        public int CurImgIdx
        {
            get { return _curImgIdx; }
        }

        /// <summary>
        /// Get the current Identifier for the symbol
        /// </summary>
        public string Identifier
        {
            get { return _imageId; }
        }

        /// <summary>
        /// Get the current SenseId for the symbol
        /// </summary>
        public int SenseId
        {
            get { return _senseId; }
        }

        /// <summary>
        /// Return the symbol reference associated with this instance as a markup symbol identifier
        /// </summary>
        public string MarkupIdentifier
        {
            get { return Identifier; }
        }

        /// <summary>
        /// Return TRUE if this instance has a symbol identifier
        /// </summary>
        public bool HasValidId
        {
            get { return !String.IsNullOrEmpty(_imageId); }
        }

        /// <summary>
        /// Return TRUE if this instance is associated with a valid symbol or is blank
        /// </summary>
        public bool HasValidOrBlankSymbol
        {
            // An instance with no identifier counts as blank rather than invalid, so it passes
            // here even though HasValidSymbol reports false for it.
            get { return (string.IsNullOrEmpty(_imageId) || HasImageAvailable()); }
        }

        /// <summary>
        /// Return TRUE if this instance is associated with a valid symbol
        /// </summary>
        public bool HasValidSymbol
        {
            get { return HasImageAvailable(); }
        }

        /// <summary>
        /// Return TRUE if this instance not associated with a valid symbol
        /// </summary>
        public bool HasBlankSymbol
        {
            get { return string.IsNullOrEmpty(_imageId); }
        }

        public SymbolReference() { }

        /// <summary>
        /// Create an instance associated with a symbol record using the identifier and sense identifier values
        /// </summary>
        /// <param name="imageId"></param>
        /// <param name="senseId"></param>
        public SymbolReference(string imageId, int senseId)
            : this(imageId, senseId, mngr: null) { }

        /// <summary>
        /// Create an instance associated with a symbol record using the identifier and sense identifier values
        /// </summary>
        /// <param name="imageId"></param>
        /// <param name="senseId"></param>
        /// <param name="mngr"></param>
        public SymbolReference(string imageId, int senseId, MpsMediaCacheManager mngr)
        {
            Init(imageId, senseId, null, mngr);
        }

        /// <summary>
        /// Create an instance as a copy of the specified instance
        /// </summary>
        /// <param name="symbolRef"></param>
        /// <param name="mngr"></param>
        public SymbolReference(SymbolReference symbolRef, MpsMediaCacheManager mngr)
            : this((symbolRef != null) ? symbolRef._imageId : null, (symbolRef != null) ? symbolRef._senseId : 0, mngr) { }

        /// <summary>
        /// Create an instance associated with the specified image
        /// </summary>
        /// <param name="image"></param>
        public SymbolReference(Image image) : this(null, 0, image)
        {
        }

        /// <summary>
        /// Create an instance associated with the specified image
        /// </summary>
        /// <param name="imageId"></param>
        /// <param name="senseId"></param>
        /// <param name="image"></param>
        public SymbolReference(string imageId, int senseId, Image image)
        {
            Init(imageId, senseId, new Image[] { image }, null);
        }

        /// <summary>
        /// Create an instance associated with the Id and SenseId values of a specified symbol record
        /// </summary>
        /// <param name="symbol"></param>
        public SymbolReference(Symbol symbol) : this(symbol, null)
        {
        }

        /// <summary>
        /// Create an instance associated with the Id and SenseId values specified by a symbol record and a sense
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="sense"></param>
        public SymbolReference(Symbol symbol, Sense sense)
            : this((symbol == null) ? null : string.Format("SYM:{0}", symbol.Identifier), (sense == null) ? 0 : sense.ID)
        {
        }

        /// <summary>
        /// Create an instance associated with the Id and SenseId values for a symbol record and sense, but possibly adjusting the identifier of the symbol
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="sense"></param>
        /// <param name="adjustIdentifier"></param>
        public SymbolReference(Symbol symbol, Sense sense, bool adjustIdentifier)
            : this((symbol == null) ? null : string.Format("SYM:{0}", (adjustIdentifier) ? LWDataManager.LanguageManager.GetAdjustedIdentifier(symbol) : symbol.Identifier),
                (sense == null) ? 0 : sense.ID)
        {
        }

        /// <summary>
        /// Create an instance associated with the specified symbol record identifier of generic sense
        /// </summary>
        /// <param name="imageId"></param>
        public SymbolReference(string imageId) : this(imageId, 0)
        {
        }

        /// <summary>
        /// Create an instance associated with the specified images
        /// </summary>
        /// <param name="imageId"></param>
        /// <param name="senseId"></param>
        /// <param name="images"></param>
        public SymbolReference(string imageId, int senseId, Image[] images)
        {
            Init(imageId, senseId, images, null);
        }

        /// <summary>
        /// Create an instance, loading the symbol information from the specified content file XML stream
        /// </summary>
        /// <param name="node"></param>
        /// <param name="mngr"></param>
        public SymbolReference(XPathNavigator node, MpsMediaCacheManager mngr)
        {
            // Init runs first so the cache manager is stored and the indices are reset before Load
            // overwrites the id, sense and image info from XML.
            Init(null, 0, null, mngr);
            Load(node);
        }

        /// <summary>
        /// Finalizer method
        /// </summary>
        ~SymbolReference()
        {
            Dispose(false);
        }

        /// <summary>
        /// The IDisposable.Dispose function override, frees managed references.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose managed and unmanaged resources.
        /// </summary>
        /// <param name="disposing"></param>
        public void Dispose(bool disposing)
        {
            if (_curBitmap != null)
            {
                _curBitmap.Dispose();
                _curBitmap = null;
            }
            if (_nativeImages != null)
            {
                for (int a = 0; a < _nativeImages.Length; a++)
                {
                    if (_nativeImages[a] != null)
                        _nativeImages[a].Dispose();
                    _nativeImages[a] = null;
                }
                _nativeImages = null;
            }
            if (_nativeInfo != null)
            {
                _nativeInfo = null;
            }
            if (_bkgBrush != null)
            {
                _bkgBrush.Dispose();
            }
            _bkgBrush = null;
        }

        /// <summary>
        /// Clone the instance
        /// </summary>
        /// <returns></returns>
        public SymbolReference Clone()
        {
            // Only the id, sense, manager and a copy of the image info are carried over; native
            // images and the current bitmap are reloaded on demand by the clone.
            SymbolReference symRef = new SymbolReference();
            symRef.Init(_imageId, _senseId, null, _cacheMngr);
            if (_nativeInfo != null)
            {
                symRef._nativeInfo = new ImageInfo[_nativeInfo.Length];
                for (int i = 0; i < _nativeInfo.Length; i++)
                    symRef._nativeInfo[i] = _nativeInfo[i].Clone();
            }
            return symRef;
        }

        /// <summary>
        /// If the embed media property says don't embed symbols or the root project specifies not to (which causes a
        /// subsequent save, but only if dirty, to strip embedded symbols), it won't be saved as an embedded resource
        /// until a save... forcing its refetching each time we refresh
        /// </summary>
        /// <param name="context"></param>
        /// <param name="refPath"></param>
        public void AddReference(MpsContext context, string refPath)
        {
            if (context == null || string.IsNullOrEmpty(refPath))
                return;
            bool embedSymbols = true;
            string sval = context.RootProject.Properties[ContentPropertyList.Type.EmbedSymbols];
            if (!string.IsNullOrEmpty(sval))
                bool.TryParse(sval, out embedSymbols);
            MpsMediaCacheManager mediaMngr = context.MediaManager;
            if (mediaMngr == null)
                return;
            // Library symbol references are recorded only when symbols are to be embedded, while
            // every other kind of media is always recorded; an EmbedSymbols value that fails to
            // parse becomes false.
            if (!mediaMngr.IsSymbolReference(Identifier) || embedSymbols)
                mediaMngr.AddReference(Identifier, refPath);
        }


        /// <summary>
        /// Compare to SymbolReference objects or strings on the basis of their Ids
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Equality and hashing ignore case and look only at the identifier, so references that
            // differ only in sense id compare equal, and so does a plain string holding that id.
            if (obj is string)
                return string.Equals(this._imageId, (string)obj, StringComparison.OrdinalIgnoreCase);
            if (obj is SymbolReference)
                return string.Equals(this._imageId, ((SymbolReference)obj)._imageId, StringComparison.OrdinalIgnoreCase);
            return base.Equals(obj);
        }
        /// <summary>
        /// Get hc on the basis of Id
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return (_imageId == null) ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(_imageId);
        }
        /// <summary>
        /// Gets the native image at the specified index.
        /// </summary>
        /// <param name="imageIdx"></param>
        /// <returns></returns>
        public Image GetNativeImage(int imageIdx)
        {
            LoadNativeImages(false);
            if (_nativeImages != null && imageIdx >= 0 && imageIdx < _nativeImages.Length)
                return _nativeImages[imageIdx];
            return null;
        }
        /// <summary>
        /// Gets the native image width (in pixels) at the specified index.
        /// </summary>
        /// <param name="imageIdx"></param>
        /// <returns></returns>
        public int GetNativeWidth(int imageIdx)
        {
            // Image info read from XML may have zero sizes; in that case the images are loaded so
            // the real sizes can be measured.
            if (_nativeInfo == null || _nativeInfo.Length < 1 || !_nativeInfo[0].IsNativeSizeValid())
                LoadNativeImages(false);
            if (_nativeInfo != null && imageIdx >= 0 && imageIdx < _nativeInfo.Length)
                return _nativeInfo[imageIdx].Width;
            return 0;
        }
        /// <summary>
        /// Gets the native image height (in pixels) at the specified index.
        /// </summary>
        /// <param name="imageIdx"></param>
        /// <returns></returns>
        public int GetNativeHeight(int imageIdx)
        {
            if (_nativeInfo == null || _nativeInfo.Length < 1 || !_nativeInfo[0].IsNativeSizeValid())
                LoadNativeImages(false);
            if (_nativeInfo != null && imageIdx >= 0 && imageIdx < _nativeInfo.Length)
                return _nativeInfo[imageIdx].Height;
            return 0;
        }
        /// <summary>
        /// Gets the native image number of frames at the specified index (if more than one, it's an animated GIF or similarly animated presumably).
        /// </summary>
        /// <param name="imageIdx"></param>
        /// <returns></returns>
        public int GetNumFrames(int imageIdx)
        {
            if (_nativeInfo == null)
                LoadNativeImages(false);
            if (_nativeInfo != null && imageIdx >= 0 && imageIdx < _nativeInfo.Length)
                return _nativeInfo[imageIdx].NumFrames;
            return 0;
        }

        /// <summary>
        /// Set the next bitmap for animation
        /// </summary>
        /// <returns></returns>
        public Bitmap NextBitmap()
        {
            // Animation steps only after InitBitmap has built a current bitmap.
            if (_nativeImages == null || _curBitmap == null)
                return null;
            Image image = _nativeImages[_curImgIdx];
            int numImageFrames = _nativeInfo[_curImgIdx].NumFrames;

            int imgIdx = _curImgIdx;
            int imgSubIdx = _curSubImgIdx;
            // Frames are stepped through within the current image first, then the next image
            // starts at frame 0, wrapping from the last image back to the first. For example, with
            // images of 3 and 1 frames the sequence is (0,0) (0,1) (0,2) (1,0) (0,0).
            if (imgSubIdx < numImageFrames - 1)
            {
                imgSubIdx++;
            }
            else // next image
            {
                imgIdx++;
                if (imgIdx >= _nativeImages.Length)
                    imgIdx = 0;
                imgSubIdx = 0;
            }
            // The existing bitmap size, flags and brush are reused so every frame is scaled the
            // same way.
            return SetBitmap(imgIdx, imgSubIdx, _curBitmap.Width, _curBitmap.Height, this._sizeFlags, this._bkgBrush);
        }

        /// <summary>
        /// Force a specific output resizing
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public Bitmap InitBitmap(int width, int height)
        {
            return SetBitmap(_curImgIdx, _curSubImgIdx, width, height, ImgSizeFlags.Scale | ImgSizeFlags.ReduceSizesToFit, null);
        }

        /// <summary>
        /// Force a specific output resizing with flags that may retain the aspect ratio of the source
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="flags"></param>
        /// <param name="bkgBrush"></param>
        /// <returns></returns>
        public Bitmap InitBitmap(int width, int height, ImgSizeFlags flags, Brush bkgBrush)
        {
            return SetBitmap(_curImgIdx, _curSubImgIdx, width, height, flags, bkgBrush);
        }

        /// <summary>
        /// Draws the associated symbol into the supplied graphics context
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public bool Draw(Graphics g, Rectangle rect)
        {
            return Draw(g, rect, WrapMode.Clamp);
        }
        /// <summary>
        /// Draws the associated symbol into the supplied graphics context
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        /// <param name="wrapMode"></param>
        /// <returns></returns>
        public bool Draw(Graphics g, Rectangle rect, WrapMode wrapMode)
        {
            Bitmap bmp = CurBitmap;
            // When the size already matches there is no scaling, and nearest-neighbour drawing
            // avoids blurring the edges; the caller's interpolation mode is restored afterwards.
            if (bmp.Size == rect.Size)
            {
                InterpolationMode modeOrig = g.InterpolationMode;
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                g.DrawImage(bmp, rect);
                g.InterpolationMode = modeOrig;
            }
            else if (wrapMode != WrapMode.Clamp)
            {
                // With tiling wrap modes, the source rectangle is taken at the destination size so
                // the bitmap repeats instead of stretching.
                ImageAttributes imageAttrs = new ImageAttributes();
                imageAttrs.SetWrapMode(wrapMode);
                g.DrawImage(bmp, rect, 0, 0, rect.Width, rect.Height, GraphicsUnit.Pixel, imageAttrs);
            }
            else
            {
                g.DrawImage(bmp, rect);
            }
            return true;
        }

        /// <summary>
        /// Draws the associated symbol into the supplied graphics context
        /// </summary>
        /// <param name="g"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool Draw(Graphics g, int x, int y)
        {
            Bitmap bmp = CurBitmap;
            if (g == null || bmp == null)
                return false;
            // Draws at the requested _curWidth by _curHeight, which can differ from the bitmap
            // when the cache or ValidateWidthHeight produced another size.
            if (bmp.Width == _curWidth && bmp.Height == _curHeight)
                g.DrawImage(bmp, x, y);
            else
                g.DrawImage(bmp, new Rectangle(x, y, _curWidth, _curHeight), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
            return true;
        }

        /// <summary>
        /// Draws the associated symbol into the supplied graphics context
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        /// <param name="hjust"></param>
        /// <param name="vjust"></param>
        /// <returns></returns>
        public bool Draw(Graphics g, Rectangle rect, HorizontalJust hjust, VerticalJust vjust)
        {
            if (g == null)
                return false;
            int x = rect.X;
            int y = rect.Y;
            if (_curBitmap != null)
            {
                // The offsets are worked out from the real bitmap size, and the rectangle origin
                // is used when no bitmap exists yet. For example, a 100-wide rectangle and an
                // 80-wide bitmap centre at X + 10.
                if (hjust == HorizontalJust.Center)
                    x += (rect.Width - _curBitmap.Width) / 2;
                else if (hjust == HorizontalJust.Right)
                    x = rect.Right - _curBitmap.Width;
                if (vjust == VerticalJust.Center)
                    y += (rect.Height - _curBitmap.Height) / 2;
                else if (vjust == VerticalJust.Bottom)
                    y = rect.Bottom - _curBitmap.Height;
            }
            return Draw(g, x, y);
        }

        /// <summary>
        /// Initialize the SymRef instance
        /// </summary>
        /// <param name="imageId"></param>
        /// <param name="senseId"></param>
        /// <param name="images"></param>
        /// <param name="mngr"></param>
        private void Init(string imageId, int senseId, Image[] images, MpsMediaCacheManager mngr)
        {
            _cacheMngr = mngr;
            _imageId = imageId;
            _senseId = senseId;
            _nativeImages = images;
            _curImgIdx = 0;
            _curSubImgIdx = 0;
            _curBitmap = null;
            // Passing true rebuilds the info from the given images every time; when images is null
            // the previous info is kept and the counts are left unchanged.
            SetNativeInfo(true);
        }

        // ---------------------------------------------------------------------
        #region Save and Load of instance to Xml

        /// <summary>
        /// Save the instance to the specified Xml stream
        /// </summary>
        /// <param name="writer"></param>
        public void Save(XmlWriter writer)
        {
            Save(writer, XmlNode_Root);
        }

        /// <summary>
        /// Save the instance to the specified Xml stream using alternate header identifier
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="rootNodeName"></param>
        public void Save(XmlWriter writer, string rootNodeName)
        {
            writer.WriteStartElement(rootNodeName);
            // Only the id, sense and sizes are written; the image pixels are never saved, so
            // loading depends on the id to fetch them again.
            writer.WriteAttributeString(XmlAttr_Id, _imageId);
            writer.WriteAttributeString(XmlAttr_SenseId, _senseId.ToString());
            writer.WriteAttributeString(XmlAttr_NumImages, _numImages.ToString());
            if (_nativeInfo != null)
            {
                foreach(ImageInfo info in _nativeInfo)
                {
                    writer.WriteStartElement(XmlNode_ImageInfo);
                    writer.WriteAttributeString(XmlAttr_Width, info.Width.ToString());
                    writer.WriteAttributeString(XmlAttr_Height, info.Height.ToString());
                    writer.WriteAttributeString(XmlAttr_NumFrames, info.NumFrames.ToString());
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Load the instance from the specified Xml stream
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool Load(XPathNavigator node)
        {
            _imageId = node.GetAttribute(XmlAttr_Id, string.Empty);
            // A missing or unreadable sense or image count becomes -1, not the 0 the constructors
            // use.
            _senseId = TextConverter.Int(node.GetAttribute(XmlAttr_SenseId, string.Empty), -1);
            _numImages = TextConverter.Int(node.GetAttribute(XmlAttr_NumImages, string.Empty), -1);

            List<ImageInfo>     imgInfos = new List<ImageInfo>(10);
            XPathNodeIterator   it = node.SelectChildren(XPathNodeType.Element);
            _numFrames = 0;
            while(it.MoveNext())
            {
                XPathNavigator  curNode = it.Current;
                // Element names are matched without regard to case, and child elements with any
                // other name are ignored.
                if (string.Equals(curNode.Name, XmlNode_ImageInfo, StringComparison.OrdinalIgnoreCase))
                {
                    int numFrames = TextConverter.Int(curNode.GetAttribute(XmlAttr_NumFrames, string.Empty), 0);
                    _numFrames += numFrames;
                    imgInfos.Add(new ImageInfo(TextConverter.Int(curNode.GetAttribute(XmlAttr_Width, string.Empty), 0),
                                                TextConverter.Int(curNode.GetAttribute(XmlAttr_Height, string.Empty), 0),
                                                numFrames));
                }
            }
            // Info is restored without images, so size queries work before the images are loaded
            // and frame-count queries do not force a load.
            _nativeInfo = imgInfos.ToArray();

            return true;
        }

        #endregion

        /// <summary>
        /// Get the bitmap for the indicated image resized, and save it as the 'cur' Bitmap
        /// </summary>
        /// <param name="imgIdx"></param>
        /// <param name="imgSubIdx"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="flags"></param>
        /// <param name="bkgBrush"></param>
        /// <returns></returns>
        private Bitmap SetBitmap(int imgIdx, int imgSubIdx, int width, int height, ImgSizeFlags flags, Brush bkgBrush)
        {
            Bitmap bmp = GetBitmap(imgIdx, imgSubIdx, width, height, flags, bkgBrush);
            if (bmp == null)
                return null;
            // The previous bitmap is disposed only when a different one replaces it, because
            // GetBitmap may return the current bitmap itself.
            if (_curBitmap != null && _curBitmap != bmp)
            {
                _curBitmap.Dispose();
                _curBitmap = null;
            }
            if (_bkgBrush != null && _bkgBrush != bkgBrush)
            {
                _bkgBrush.Dispose();
                _bkgBrush = null;
            }
            _curBitmap = bmp;
            _curWidth = width;
            _curHeight = height;
            _curImgIdx = imgIdx;
            _curSubImgIdx = imgSubIdx;
            _sizeFlags = flags;
            _bkgBrush = bkgBrush;
            return _curBitmap;
        }

        /// <summary>
        /// Get the bitmap for the indicated image resized
        /// </summary>
        /// <param name="imgIdx"></param>
        /// <param name="imgSubIdx"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="flags"></param>
        /// <param name="bkgBrush"></param>
        /// <returns></returns>
        private Bitmap GetBitmap(int imgIdx, int imgSubIdx, int width, int height, ImgSizeFlags flags, Brush bkgBrush)
        {
            // Reuse the current bitmap when the same frame is asked for at the same size, which
            // avoids a cache lookup and a rescale.
            if (_curBitmap != null && imgIdx == _curImgIdx && imgSubIdx == _curSubImgIdx &&
                width == _curBitmap.Width && height == _curBitmap.Height)
                return _curBitmap;
            if (LWDataManager.ImageCache != null)
            {
                // A cache hit skips loading the native images entirely, so _nativeInfo may still
                // come from the saved XML at this point.
                Bitmap cacheBmp = LWDataManager.ImageCache.GetBitmap(_imageId, imgIdx, imgSubIdx, width, height);
                if (cacheBmp != null)
                    return cacheBmp;
            }

            LoadNativeImages(false);
            if (_nativeImages == null || _nativeImages.Length == 0)
                return null;
            // Out-of-range indices are clamped rather than rejected, so a request past the end
            // shows the last image or frame.
            ValidateWidthHeight(ref width, ref height);
            if (imgIdx < 0)
                imgIdx = 0;
            if (imgIdx >= _nativeImages.Length)
                imgIdx = _nativeImages.Length - 1;
            Image image = _nativeImages[imgIdx];
            if (image == null)
                return null;

            int numImageFrames = _nativeInfo[imgIdx].NumFrames;
            if (imgSubIdx < 0)
                imgSubIdx = 0;
            // If the frame count is zero, the clamp gives -1, and SelectActiveFrame is skipped
            // because the frame count is not above 1.
            if (imgSubIdx >= numImageFrames)
                imgSubIdx = numImageFrames - 1;
            if (numImageFrames > 1)
            {
                // Selecting the frame changes the shared native image in place, which is why
                // resizing has to follow straight after.
                try
                {
                    FrameDimension dimension = Utilities.GetFrameDimension(image);
                    if (dimension != null)
                        image.SelectActiveFrame(dimension, imgSubIdx);
                }
                catch
                {
                }
            }
            Bitmap bmp = null;
            // With no flags and no brush, a plain copy of the native bitmap is returned only when it
            // already has the requested size and is the current image; in every other case it is resized.
            if (flags == ImgSizeFlags.None && bkgBrush == null)
            {
                bmp = _nativeImages[imgIdx] as Bitmap;
                if (bmp == null || imgIdx != _curImgIdx || width != bmp.Width || height != bmp.Height)
                    bmp = null;
                else
                    bmp = new Bitmap(bmp);
            }
            if (bmp == null)
                bmp = Common.ResizeImage(image, width, height, flags, bkgBrush);
            // The result is stored under the requested frame index, which may differ from the
            // clamped imgSubIdx.
            if (LWDataManager.ImageCache != null)
                LWDataManager.ImageCache.SetImage(_imageId, imgIdx, imgSubIdx, bmp);
            return bmp;
        }

        /// <summary>
        /// If the symbol id is empty, or this manager is able to hold on to something (embedded symbols), or
        /// the digital library manger indicates that either the media cache has a record or the symbol record is pre-cached, return true
        /// </summary>
        /// <returns></returns>
        private bool HasImageAvailable()
        {
            if (string.IsNullOrEmpty(_imageId))
                return false;
            // Images already supplied or loaded count as available without asking the library or
            // the cache.
            if (_nativeImages != null)
                return true;
            if (_cacheMngr == null)
                return LWDataManager.LanguageManager.HasSymbolRecord(_imageId);
            return _cacheMngr.HasImageAvailable(_imageId);
        }

        /// <summary>
        /// Retrieve the native bitmap image from disk, or from the data library
        /// </summary>
        /// <param name="alwaysLoad"></param>
        /// <returns></returns>
        private bool LoadNativeImages(bool alwaysLoad)
        {
            // Once the images are loaded they are not fetched again unless alwaysLoad is set; only
            // the missing info is filled in.
            if (!alwaysLoad && _nativeImages != null)
                return SetNativeInfo(false);

            if (_cacheMngr == null)
            {
                // With no cache manager, a blank id skips the library lookup, which leaves
                // _nativeImages null so the method returns false.
                if (!string.IsNullOrEmpty(_imageId))
                    _nativeImages = LWDataManager.LanguageManager.GetImages(_imageId);
            }
            else
            {
                _nativeImages = _cacheMngr.LoadImages(_imageId);
            }
            if (_nativeImages == null)
                return false;
            return SetNativeInfo(true);
        }

        /// <summary>
        /// Build the image information for each of the native images
        /// </summary>
        /// <param name="alwaysSet"></param>
        /// <returns></returns>
        private bool SetNativeInfo(bool alwaysSet)
        {
            // When alwaysSet is false, existing info is kept even if it came from XML and its
            // sizes are zero.
            if (!alwaysSet && _nativeInfo != null)
                return true;
            if (_nativeImages == null)
                return false;
            _numImages = _nativeImages.Length;
            _numFrames = 0;
            _nativeInfo = new ImageInfo[_numImages];
            for (int i=0; i<_numImages; i++)
            {
                _nativeInfo[i] = new ImageInfo(_nativeImages[i]);
                _numFrames += _nativeInfo[i].NumFrames;
            }
            return true;
        }

        /// <summary>
        /// Return true if the SymbolReference object is not null and has a symbol image
        /// </summary>
        /// <param name="symbolRef"></param>
        /// <returns></returns>
        public static bool IsValid(SymbolReference symbolRef)
        {
            return symbolRef != null && symbolRef.HasValidSymbol;
        }

        /// <summary>
        /// Return true if the SymbolReference object is not null and has a symbol image or is blank
        /// </summary>
        /// <param name="symbolRef"></param>
        /// <returns></returns>
        public static bool IsValidOrBlank(SymbolReference symbolRef)
        {
            return symbolRef != null && symbolRef.HasValidOrBlankSymbol;
        }

        /// <summary>
        /// Create an instance from a legacy symbol object
        /// </summary>
        /// <param name="legacySymbol"></param>
        /// <returns></returns>
        public static SymbolReference GetSymbolRefFromLegacySymbol(LegacySymbol legacySymbol)
        {
            return (legacySymbol == null) ? null : new SymbolReference(legacySymbol.Identifier);
        }

        /// <summary>
        /// Return the instance as a legacy symbol object
        /// </summary>
        /// <param name="symbolRef"></param>
        /// <returns></returns>
        public static LegacySymbol GetLegacySymbolFromSymbolRef(SymbolReference symbolRef)
        {
            if (symbolRef == null)
                return null;
            if (string.IsNullOrEmpty(symbolRef.Identifier))
                return new LegacySymbol();
            return new LegacySymbol(symbolRef.Identifier);
        }

        /// <summary>
        /// Return the native library image at the specified index
        /// </summary>
        /// <param name="imgIdx"></param>
        /// <returns></returns>
        public Image GetLibraryImage(int imgIdx)
        {
            return LWDataManager.LanguageManager.GetImage(Identifier, imgIdx);
        }

        /// <summary>
        /// Return the first library image resized to the specified width and height
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public Bitmap GetLibraryBitmap(int width, int height)
        {
            return GetLibraryBitmap(0, width, height, ImgSizeFlags.Scale | ImgSizeFlags.ReduceSizesToFit, null);
        }

        /// <summary>
        /// Return the first library image resized to the specified width and height
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="bkgBrush"></param>
        /// <returns></returns>
        public Bitmap GetLibraryBitmap(int width, int height, Brush bkgBrush)
        {
            return GetLibraryBitmap(0, width, height, ImgSizeFlags.Scale | ImgSizeFlags.ReduceSizesToFit, bkgBrush);
        }

        /// <summary>
        /// Return the library image at the specified index resized to the specified width and height
        /// </summary>
        /// <param name="imgIdx"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public Bitmap GetLibraryBitmap(int imgIdx, int width, int height)
        {
            return GetLibraryBitmap(imgIdx, width, height, ImgSizeFlags.Scale | ImgSizeFlags.ReduceSizesToFit, null);
        }

        /// <summary>
        /// Return the library image at the specified index resized to the specified width and height
        /// </summary>
        /// <param name="imgIdx"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="flags"></param>
        /// <param name="bkgBrush"></param>
        /// <returns></returns>
        public Bitmap GetLibraryBitmap(int imgIdx, int width, int height, ImgSizeFlags flags, Brush bkgBrush)
        {
            ValidateWidthHeight(ref width, ref height);
            return Common.ResizeImage(LWDataManager.LanguageManager.GetImage(Identifier, imgIdx),
                                width, height, flags, bkgBrush);
        }

        /// <summary>
        /// Enforce a minimum size for positive dimensions
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void ValidateWidthHeight(ref int width, ref int height)
        {
            // Only sizes from 1 to 9 are raised to 10; a size of zero or less is passed through
            // unchanged to the resize call.
            if (width > 0 && width < 10)
                width = 10;
            if (height > 0 && height < 10)
                height = 10;
        }

        /// <summary>
        /// Return the corresponding symbol record from the library (will only be
        /// valid in AVL mode - i.e., if the symbol record is associated with the library).
        /// </summary>
        /// <returns></returns>
        public Symbol GetSymbol()
        {
            return LWDataManager.LanguageManager.GetSymbol(Identifier);
        }

        /// <summary>
        /// Return the corresponding sense record (will only be
        /// valid in AVL mode - i.e., if the symbol record is associated with the library).
        /// </summary>
        /// <returns></returns>
        public Sense GetSense()
        {
            // Sense ids of zero or below, including the -1 written on a failed XML load, mean that
            // no specific sense applies.
            if (_senseId <= 0)
                return null;
            return LWDataManager.LanguageManager.GetSense(_senseId.ToString());
        }

        /// <summary>
        /// Return true if the two specified symbol references identify the same symbol record
        /// </summary>
        /// <param name="symbolRef1"></param>
        /// <param name="symbolRef2"></param>
        /// <returns></returns>
        public static bool AreEquivalent(SymbolReference symbolRef1, SymbolReference symbolRef2)
        {
            if (symbolRef1 == null || symbolRef2 == null)
                return (symbolRef1 == symbolRef2);
            // Unlike Equals, this comparison is case-sensitive.
            return (String.CompareOrdinal(symbolRef1.Identifier, symbolRef2.Identifier) == 0);
        }

        /// <summary>
        /// Return the object as a string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return String.Format("{0:00000}  {1}", Identifier, SenseId);
        }

        /// <summary>
        /// Return a new instance from the specified markup symbol identifier, which is a composite of the Id and the SenseId
        /// </summary>
        /// <param name="markupIdentifier"></param>
        /// <returns></returns>
        public static SymbolReference CreateFromMarkupIdentifier(string markupIdentifier)
        {
            if (string.IsNullOrEmpty(markupIdentifier))
                return null;
            // The format is "id|senseId", with only the first '|' splitting the two parts. For
            // example, "SYM:12|7" gives id "SYM:12" and sense 7. A non-numeric sense throws from
            // Convert.ToInt32.
            int n = markupIdentifier.IndexOf('|');
            if (n < 0)
                return new SymbolReference(markupIdentifier);
            else
                return new SymbolReference(markupIdentifier.Substring(0, n), Convert.ToInt32(markupIdentifier.Substring(n + 1)));
        }

        #region Methods related to editing symbols using an external application (solely for debug purposes).

        /// <summary>
        /// Use MSPaint or other external editor to open an external symbol.
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static void EditSymbolInEditor(FileInfo fi, int width, int height)
        {
            EditSymbolInEditor(fi, 0, width, height);
        }

        /// <summary>
        /// Use MSPaint or other external editor to open an external symbol.
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="imageIndex"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static void EditSymbolInEditor(Symbol symbol, int imageIndex, int width, int height)
        {
            EditSymbolInEditor((object)symbol, imageIndex, width, height);
        }

        /// <summary>
        /// Alternate implementation for the above implementations.
        /// </summary>
        /// <param name="thingToEdit"></param>
        /// <param name="imageIndex"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private static void EditSymbolInEditor(object thingToEdit, int imageIndex, int width, int height)
        {
            if (thingToEdit == null)
                return;

            // A width or height of zero or below defaults to 256 pixels.
            if (width <= 0)
                width = 256;
            if (height <= 0)
                height = 256;

            Image bmp = null;

            if (thingToEdit is Symbol)
            {
                Symbol          legacySymbol = (Symbol)thingToEdit;
                SymbolReference symRef = new SymbolReference(legacySymbol, null, true);
                SymbolDataRecord rec = LWDataManager.LanguageManager.GetSymbolRecord(legacySymbol);
                if (rec == null)
                    return;
                // Vector and untyped records are rasterised from the library onto a white
                // background; other records are copied at their native size.
                if (rec.SymbolType == SymbolImageType.EMF || rec.SymbolType == SymbolImageType.Unknown)
                {
                    bmp = symRef.GetLibraryBitmap(imageIndex, width, height, ImgSizeFlags.Scale | ImgSizeFlags.ReduceSizesToFit | ImgSizeFlags.PreserveAspectRatio, Brushes.White);
                }
                else
                {
                    bmp = (Bitmap)rec.LoadImage(imageIndex);
                    bmp = Common.ResizeImage(bmp, bmp.Width, bmp.Height, ImgSizeFlags.None);
                }
            }

            else if (thingToEdit is FileInfo)
            {
                bmp = new Bitmap(((FileInfo)thingToEdit).FullName);
            }

            if (bmp == null)
                return;


            // File needs to be BMP for MS Paint.
            string file = Path.Combine(Directory.GetCurrentDirectory(), "SymbolEdit.bmp");

            // Any earlier edit file in the working directory is deleted first and then
            // overwritten.
            Utilities.DeleteFile(file);

            bmp.Save(file, ImageFormat.Bmp);

            Process proc = new Process();

            proc.StartInfo = new ProcessStartInfo(file);
            // The "Edit" verb opens whatever editor the shell associates with .bmp files, and the
            // call returns without waiting for the editor to close.
            proc.StartInfo.Verb = "Edit";         
            proc.Start();

            return;
        }

        #endregion

    }
}
