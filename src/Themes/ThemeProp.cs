/*
 * Holds the twelve visual values of a theme element: shape, background, gradient, border and font.
 * Each value is kept in a wrapper that stores an explicitly set value and a current value computed
 * with the matching entry of an optional parent set. Assigning through a property recomputes that
 * current value and raises an overridable change hook; UpdateCurVal does this for all twelve
 * values with one notification. The Get methods let an override set win over these values.
 * ThemePropHelper adds binding to a theme subclass, XML load and save, and drawing that delegates
 * to the resolved subclass or class.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;

using PelteMex.Atom;
using PelteMex.Core;

namespace PelteMex.Themes
{
  public class ThemeProp : ICloneable
  {
    #region Member Variables
    protected Theme _theme;
    /// <summary>
    /// The set whose matching entries are passed to each wrapper's UpdateCurVal. It is given by the
    /// constructor or by Attach on the parent.
    /// </summary>
    protected ThemeProp _parent;

    /// <summary>
    /// Enum, int and string wrappers expose SetVal and CurVal, and color wrappers expose Color,
    /// ColorIdx and CurVal; the Get methods below read these.
    /// </summary>
    protected ThemeEnumRef<ShapeType>   _Shape;
    protected ThemeColorRef             _BgColor;
    protected ThemeEnumRef<ThemeGradient> _BgGradient;
    protected ThemeColorRef             _BgGradientColor;
    protected ThemeColorRef             _BorderColor;
    protected ThemeIntRef               _BorderWidth;
    protected ThemeEnumRef<ThemeLineStyle> _BorderStyle;
    protected ThemeColorRef             _fontColor;
    protected ThemeColorRef             _fontBgColor;
    protected ThemeIntRef               _fontSize;
    protected ThemeStringRef            _fontFamily;
    protected ThemeEnumRef<FontStyle>   _fontStyle;
    #endregion Member Variables

    #region Properties
    /// <summary>
    /// Only replaces the stored theme; color values are not recomputed until a setter or
    /// UpdateCurVal runs.
    /// </summary>
    public Theme Theme
    {
      set { _theme = value; }
      get { return _theme; }
    }
    public ThemeColorRef FontColor
    {
      get { return _fontColor; }
      // Color entries also receive the theme when recomputed. The order of assign, recompute, then
      // notify lets the hook see the new current value.
      set
      {
        _fontColor = value;
        _fontColor.UpdateCurVal(_theme,
              (_parent != null) ? 
              _parent._fontColor : null);
        PropValChanged();
      }
    }
    /// <summary>
    /// Non-color entries are recomputed from the parent's matching entry alone.
    /// </summary>
    public ThemeEnumRef<FontStyle> FontStyle
    {
      get { return _fontStyle; }
      set
      {
        _fontStyle = value;
        _fontStyle.UpdateCurVal(
              (_parent != null) ?
              _parent._fontStyle : null);
        PropValChanged();
      }
    }
    public ThemeColorRef FontBgColor
    {
      get { return _fontBgColor; }
      set
      {
        _fontBgColor = value;
        _fontBgColor.UpdateCurVal(_theme,
              (_parent != null) ?
              _parent._fontBgColor : null);
        PropValChanged();
      }
    }
    public ThemeIntRef FontSize
    {
      get { return _fontSize; }
      set
      {
        _fontSize = value;
        _fontSize.UpdateCurVal(
              (_parent != null) ?
              _parent._fontSize : null);
        PropValChanged();
      }
    }
    public ThemeStringRef FontFamily
    {
      get { return _fontFamily; }
      set
      {
        _fontFamily = value;
        // The nullable cast gives both branches of the conditional one type; ThemeStringRef is a
        // value type, since it is used with Nullable.
        _fontFamily.UpdateCurVal(
              (_parent != null) ?
              (ThemeStringRef?)_parent._fontFamily : null);
        PropValChanged();
      }
    }
    public ThemeEnumRef<ShapeType> Shape
    {
      get { return _Shape; }
      set
      {
        _Shape = value;
        _Shape.UpdateCurVal(
              (_parent != null) ? _parent._Shape : null);
        PropValChanged();
      }
    }
    public ThemeColorRef BgColor
    {
      get { return _BgColor; }
      set
      {
        _BgColor = value;
        _BgColor.UpdateCurVal(_theme,
                  (_parent != null) ? _parent._BgColor : null);
        PropValChanged();
      }
    }
    public ThemeEnumRef<ThemeGradient> BgGradient
    {
      get { return _BgGradient; }
      set
      {
        _BgGradient = value;
        _BgGradient.UpdateCurVal(
              (_parent != null) ? _parent._BgGradient : null);
        PropValChanged();
      }
    }
    public ThemeColorRef BgGradientColor
    {
      get { return _BgGradientColor; }
      set
      {
        _BgGradientColor = value;
        _BgGradientColor.UpdateCurVal(_theme,
                           (_parent != null) ? _parent._BgGradientColor : null);
        PropValChanged();
      }
    }
    public ThemeColorRef BorderColor
    {
      get { return _BorderColor; }
      set
      {
        _BorderColor = value;
        _BorderColor.UpdateCurVal(_theme,
                    (_parent != null) ? _parent._BorderColor : null);
        PropValChanged();
      }
    }
    public ThemeIntRef BorderWidth
    {
      get { return _BorderWidth; }
      set
      {
        _BorderWidth = value;
        _BorderWidth.UpdateCurVal(
                  (_parent != null) ? _parent._BorderWidth : null);
        PropValChanged();
      }
    }
    public ThemeEnumRef<ThemeLineStyle> BorderStyle
    {
      get { return _BorderStyle; }
      set
      {
        _BorderStyle = value;
        _BorderStyle.UpdateCurVal((_parent != null) ? _parent._BorderStyle : null);
        PropValChanged();
      }
    }
    #endregion Properties

    #region Support Member
    /// <summary>
    /// When this is false, PropValChanged skips the hook. UpdateCurVal clears it while it re-runs
    /// the setters.
    /// </summary>
    protected bool _updatePropVal = true;

    /// <summary>
    /// This is a hook for derived classes; ThemePropHelper overrides it to notify its owner.
    /// </summary>
    protected virtual void OnPropValChanged() {}
    private void PropValChanged()
    {
      if (_updatePropVal)
        OnPropValChanged();
    }
    #endregion

    #region Constructors
    private ThemeProp() { }

		/// <summary>
		/// The shape, background and border defaults are fixed here, while the five font defaults
		/// are read from theme. Because theme is dereferenced, it must be non-null.
		/// </summary>
		public ThemeProp(Theme theme, ThemeProp parent = null)
    {
			_theme = theme;
      _parent = parent;

      _Shape = new ThemeEnumRef<ShapeType>(null, ShapeType.Rectangle);
      _BgColor = new ThemeColorRef(null, null, 0, Color.White);
      _BgGradient = new ThemeEnumRef<ThemeGradient>(null, ThemeGradient.None);
      _BgGradientColor = new ThemeColorRef(null, null, 0, Color.White);
      _BorderColor = new ThemeColorRef(null, null, 0, Color.Black);
      _BorderWidth = new ThemeIntRef(null, 1);
      _BorderStyle = new ThemeEnumRef<ThemeLineStyle>(null, ThemeLineStyle.Solid);
			_fontColor = new ThemeColorRef(null, null, 0, _theme.FontColor);
			_fontBgColor = new ThemeColorRef(null, null, 0, _theme.FontBgColor);
			_fontSize = new ThemeIntRef(null, _theme.FontSize);
			_fontStyle = new ThemeEnumRef<FontStyle>(null, _theme.FontStyle);
			_fontFamily = new ThemeStringRef(null, _theme.FontFamily);
		}

    #endregion Constructors

    #region Public Methods
    /// <summary>
    /// A null child is ignored. Otherwise the child takes this set as its parent and at once
    /// recomputes all its current values, ending with a single change notification.
    /// </summary>
    public void Attach(ThemeProp child)
    {
      if (child != null)
      {
        child._parent = this;
        child.UpdateCurVal();
      }
    }
    /// <summary>
    /// Assigns every field to itself so that each setter recomputes against the current parent. The
    /// flag mutes the hook during the twelve assignments, and one PropValChanged follows afterward;
    /// without it, listeners would be called twelve times while values are only partly updated.
    /// </summary>
    internal void UpdateCurVal()
    {
      _updatePropVal = false;

      Shape = _Shape;
      BgColor = _BgColor;
      BgGradient = _BgGradient;
      BgGradientColor = _BgGradientColor;
      BorderColor = _BorderColor;
      BorderWidth = _BorderWidth;
      BorderStyle = _BorderStyle;
      FontColor = _fontColor;
      FontBgColor = _fontBgColor;
      FontFamily = _fontFamily;
      FontSize = _fontSize;
      FontStyle = _fontStyle;

      _updatePropVal = true;
      PropValChanged();
    }
    /// <summary>
    /// Shape, background, border and all font values are reset.
    /// </summary>
    public void Reset()
    {
      _Shape.Reset();
      _BgColor.Reset();
      _BgGradient.Reset();
      _BgGradientColor.Reset();
      _BorderColor.Reset();
      _BorderWidth.Reset();
      _BorderStyle.Reset();
      _fontColor.Reset();
      _fontBgColor.Reset();
      _fontSize.Reset();
      _fontFamily.Reset();
      _fontStyle.Reset();
    }

    /// <summary>
    /// The clone is built with the private constructor, so it has no theme and no parent; only the
    /// twelve values are copied into it.
    /// </summary>
    public object Clone()
    {
      ThemeProp prop = new ThemeProp();

      prop.Copy(this);
      return prop;
    }
    /// <summary>
    /// Copies the values one by one and raises no change hook itself. ThemePart.UpdateProp follows
    /// this call with UpdateCurVal.
    /// </summary>
    public void Copy(ThemeProp sourceProp)
    {
      _Shape.Copy(sourceProp._Shape);
      _BgColor.Copy(sourceProp._BgColor);
      _BgGradient.Copy(sourceProp._BgGradient);
      _BgGradientColor.Copy(sourceProp._BgGradientColor);
      _BorderColor.Copy(sourceProp._BorderColor);
      _BorderWidth.Copy(sourceProp._BorderWidth);
      _BorderStyle.Copy(sourceProp._BorderStyle);
			_fontColor.Copy(sourceProp._fontColor);
			_fontBgColor.Copy(sourceProp._fontBgColor);
			_fontFamily.Copy(sourceProp._fontFamily);
      _fontSize.Copy(sourceProp._fontSize);
      _fontStyle.Copy(sourceProp._fontStyle);
    }

		/// <summary>
		/// Colors are resolved by DerefColor. The override wins when it names a color or a color
		/// index; otherwise this set's own entry is used if it names one; otherwise the fixed
		/// fallback given here (black) is returned.
		/// </summary>
		public Color GetFontColor(ThemeProp overrideProp)
		{
			return DerefColor(((overrideProp != null) ? overrideProp.FontColor : null), FontColor, Color.Black);
		}

		public Color GetFontBgColor(ThemeProp overrideProp)
		{
			return DerefColor(((overrideProp != null) ? overrideProp.FontBgColor : null), FontBgColor, Color.Transparent);
		}

		/// <summary>
		/// Non-color values take the override's CurVal only when its SetVal has a value. For
		/// example, an override whose font style SetVal holds Bold yields its CurVal, while an
		/// override with no SetVal yields this set's own current style.
		/// </summary>
		public FontStyle GetFontStyle(ThemeProp overrideProp)
		{
			return ((overrideProp != null) && overrideProp._fontStyle.SetVal.HasValue) ? 
        overrideProp._fontStyle.CurVal : _fontStyle.CurVal;
		}

		public int GetFontSize(ThemeProp overrideProp)
		{
			return ((overrideProp != null) && overrideProp._fontSize.SetVal.HasValue) ? 
        overrideProp._fontSize.CurVal : _fontSize.CurVal;
		}

		/// <summary>
		/// A string SetVal is tested against null, because it is a reference and not a nullable
		/// struct.
		/// </summary>
		public string GetFontFamily(ThemeProp overrideProp)
		{
			return ((overrideProp != null) && (null != overrideProp._fontFamily.SetVal)) ? 
        overrideProp._fontFamily.CurVal : _fontFamily.CurVal;
		}

		public ShapeType GetShape(ThemeProp overrideProp)
		{
			return ((overrideProp != null) && overrideProp._Shape.SetVal.HasValue) ?
        overrideProp._Shape.CurVal : _Shape.CurVal;
		}
		public Color GetBgColor(ThemeProp overrideProp)
		{
			return DerefColor(((overrideProp != null) ? overrideProp.BgColor : null), BgColor, Color.White);
		}

    public ThemeGradient GetBgGradient(ThemeProp overrideProp)
    {
      return ((overrideProp != null) && overrideProp._BgGradient.SetVal.HasValue) ?
        overrideProp._BgGradient.CurVal : _BgGradient.CurVal;
    }
    public Color GetBgGradientColor(ThemeProp overrideProp)
    {
      return DerefColor(((overrideProp != null) ? overrideProp.BgGradientColor : null), BgGradientColor, Color.White);
    }

    public Color GetBorderColor(ThemeProp overrideProp)
    {
      return DerefColor(((overrideProp != null) ? overrideProp.BorderColor : null),
                        BorderColor, Color.Black);
    }
    public int GetBorderWidth(ThemeProp overrideProp)
    {
      return ((overrideProp != null) && overrideProp._BorderWidth.SetVal.HasValue) ? 
              overrideProp._BorderWidth.CurVal : _BorderWidth.CurVal;
    }

    public ThemeLineStyle GetBorderStyle(ThemeProp overrideProp)
    {
      return ((overrideProp != null) && overrideProp._BorderStyle.SetVal.HasValue) ? 
              overrideProp._BorderStyle.CurVal : _BorderStyle.CurVal;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// clrRef is null when the caller has no override. Each entry counts only when it names a Color
    /// or a ColorIdx, whatever its CurVal holds, and dfltColor is used when neither entry does.
    /// </summary>
    protected Color DerefColor(ThemeColorRef? clrRef, ThemeColorRef myClrRef, Color dfltColor)
    {
      if (clrRef != null)
      {
        if (null != clrRef.Value.Color ||
            null != clrRef.Value.ColorIdx)
          return clrRef.Value.CurVal;
      }

      return ((null != myClrRef.Color) || (null != myClrRef.ColorIdx)) ? myClrRef.CurVal : dfltColor;
    }
    #endregion

  }

	/// <summary>
	/// Binds a property set to one subclass of a given theme class, loads it from and saves it to
	/// XML, and forwards drawing to that subclass, or for parts to the class, passing itself as the
	/// override values. Changes are reported to the IThemeable owner.
	/// </summary>
	public class ThemePropHelper : ThemeProp
	{
		#region Private Constants
		/// <summary>
		/// Element name written by Save; the keys below name its child elements, which Load matches
		/// ignoring case.
		/// </summary>
		public const string	XML_NODE_NAME				= "ThemeProp";
    private const string keySubClassId        = "Id";
		private const string keyShape							= "Shape";
		private const string keyBgColor						= "BgClr";
		private const string keyBgGradient				= "BgGrad";
		private const string keyBgGradientColor		= "BgGradClr";
		private const string keyBorderColor				= "BorderClr";
		private const string keyBorderWidth				= "BorderW";
		private const string keyBorderStyle				= "BorderStyle";
		private const string keyFontColor					= "FontClr";
		private const string keyFontBgColor				= "FontBgClr";
		private const string keyFontSize					= "FontSz";
		private const string keyFontFace					= "FontFace";
		private const string keyFontStyle					= "FontStyle";
		#endregion

		#region Member Variables
    private IThemeable          _themeable;
		private ThemeClass					_class;        
		private Theme.Class		_classType;
		private ThemeSubClassIdRef	_subClassId;
		/// <summary>
		/// True while the subclass attaches this set, so that a recomputation during the attach
		/// does not notify the owner.
		/// </summary>
		private bool								_inAttach = false;
		#endregion

		#region Properties
    /// <summary>
    /// This hides the base property, so assigning through a ThemeProp reference sets only the base
    /// field and skips this refresh. The id's theme is set before re-attaching so the subclass is
    /// resolved in the new theme; the class is looked up last.
    /// </summary>
    public new Theme Theme
    {
      set 
      {
        _subClassId.Theme = value;
        base.Theme = value;
		    OnSubClassIdChange();
        _class = _theme.Classes[_classType];
      }
      get { return _theme; }
    }
		/// <summary>
		/// Only the id is taken from the argument. Reset then discards every value set so far, the
		/// new subclass is attached, and the owner is notified.
		/// </summary>
		public ThemeSubClassIdRef	SubClassId
		{
			get { return _subClassId; }
			set 
			{ 
				_subClassId.SubClassId = value.SubClassId;
				Reset();
        OnSubClassIdChange();
        OnPropValChanged();
			}
		}    


    #region Support Method
    /// <summary>
    /// Does nothing while the id resolves to no subclass. Otherwise the flag is held around the
    /// attach to mute owner notifications.
    /// </summary>
    protected void OnSubClassIdChange()
    {
      if (_subClassId.SubClass != null)
      {
        _inAttach = true;
        _subClassId.SubClass.AttachProp(this);
        _inAttach = false;
      }
    }

    /// <summary>
    /// Notifies the owner of every change except those raised while OnSubClassIdChange is
    /// attaching.
    /// </summary>
    protected override void OnPropValChanged()
    {
      if (!_inAttach)
        _themeable.ThemePropUpdated();
    }

		/// <summary>
		/// Takes over the owner, the id and all values from source. The subclass is re-attached
		/// only when the group, subgroup or subclass id compared here differs.
		/// </summary>
		public void Copy(ThemePropHelper source)
    {
      _themeable = source._themeable;
			ThemeSubClassIdRef oldSubClassIdRef = _subClassId;
			_subClassId.Copy(source._subClassId);
			base.Copy(source);
			if (oldSubClassIdRef.SubClassId.SubClassId != _subClassId.SubClassId.SubClassId ||
			    oldSubClassIdRef.SubClassId.SubGroupId != _subClassId.SubClassId.SubGroupId ||
			    oldSubClassIdRef.SubClassId.Group != _subClassId.SubClassId.Group)
				OnSubClassIdChange();
    }  
    #endregion Support Method
		#endregion Properties

		#region Constructor
		/// <summary>
		/// The base constructor reads font defaults from theme before this body runs. Attaching at
		/// the end happens under _inAttach, so the owner is not notified from that step.
		/// </summary>
		public ThemePropHelper(IThemeable themeable, Theme theme, Theme.Class classType, ThemeSubClassId subClassId) : base(theme, null)
		{
		  _themeable	= themeable;
			_theme			= theme; 
			_classType		= classType;
			_class			= _theme.Classes[_classType];
			_subClassId		= new ThemeSubClassIdRef(theme, _classType, subClassId);
			OnSubClassIdChange();
		}
		#endregion Constructor

		#region Public Methods
		/// <summary>
		/// Reset runs first, so any entry absent from the XML keeps its reset state. Child elements
		/// are matched by name ignoring case, unknown names are skipped, and a repeated name is
		/// loaded again. Attaching afterwards applies an id read from the XML.
		/// </summary>
		public void Load(IXPathNavigable nodeNavigable)
		{
			Reset();
			XPathNodeIterator inputIterator = nodeNavigable.CreateNavigator().SelectChildren(XPathNodeType.Element);
			while (inputIterator.MoveNext()) 
			{
				XPathNavigator propItem = inputIterator.Current;
        if (String.Equals(propItem.Name, keySubClassId, StringComparison.OrdinalIgnoreCase))
          _subClassId.Load(propItem);
        else if (String.Equals(propItem.Name, keyShape, StringComparison.OrdinalIgnoreCase))
          _Shape.Load(propItem);
				else if (String.Equals(propItem.Name, keyBgColor, StringComparison.OrdinalIgnoreCase))
					_BgColor.Load(propItem);
        else if (String.Equals(propItem.Name, keyBgGradient, StringComparison.OrdinalIgnoreCase))
          _BgGradient.Load(propItem);
        else if (String.Equals(propItem.Name, keyBgGradientColor, StringComparison.OrdinalIgnoreCase))
          _BgGradientColor.Load(propItem);
				else if (String.Equals(propItem.Name, keyBorderColor, StringComparison.OrdinalIgnoreCase))
					_BorderColor.Load(propItem);
				else if (String.Equals(propItem.Name, keyBorderWidth, StringComparison.OrdinalIgnoreCase))
					_BorderWidth.Load(propItem);
				else if (String.Equals(propItem.Name, keyBorderStyle, StringComparison.OrdinalIgnoreCase))
					_BorderStyle.Load(propItem);
				else if (String.Equals(propItem.Name, keyFontColor, StringComparison.OrdinalIgnoreCase))
					_fontColor.Load(propItem);
        else if (String.Equals(propItem.Name, keyFontBgColor, StringComparison.OrdinalIgnoreCase))
          _fontBgColor.Load(propItem);
				else if (String.Equals(propItem.Name, keyFontSize, StringComparison.OrdinalIgnoreCase))
					_fontSize.Load(propItem);
				else if (String.Equals(propItem.Name, keyFontFace, StringComparison.OrdinalIgnoreCase))
					_fontFamily.Load(propItem);
				else if (String.Equals(propItem.Name, keyFontStyle, StringComparison.OrdinalIgnoreCase))
					_fontStyle.Load(propItem);
			}
			OnSubClassIdChange();
		}
		
		/// <summary>
		/// Writes one element holding the id and all twelve values in a fixed order; Load does not
		/// depend on that order.
		/// </summary>
		public void Save(XmlWriter outputWriter)
		{
			outputWriter.WriteStartElement(XML_NODE_NAME);
			_subClassId.Save(outputWriter, keySubClassId);
      _Shape.Save(outputWriter, keyShape);
			_BgColor.Save(outputWriter, keyBgColor);
      _BgGradient.Save(outputWriter, keyBgGradient);
      _BgGradientColor.Save(outputWriter, keyBgGradientColor);
			_BorderColor.Save(outputWriter, keyBorderColor);
			_BorderWidth.Save(outputWriter, keyBorderWidth);
			_BorderStyle.Save(outputWriter, keyBorderStyle);
			_fontColor.Save(outputWriter, keyFontColor);
      _fontBgColor.Save(outputWriter, keyFontBgColor);
			_fontSize.Save(outputWriter, keyFontSize);
			_fontFamily.Save(outputWriter, keyFontFace);
			_fontStyle.Save(outputWriter, keyFontStyle);

			outputWriter.WriteEndElement();
		}

		/// <summary>
		/// Drawing, line and text calls do nothing while the id does not resolve to a subclass.
		/// </summary>
		public void Draw(AtomDC dc, Rectangle rect, ControlState state)
		{
			if (_subClassId.SubClass != null)
				_subClassId.SubClass.Draw(dc, rect, this, state);
		}

    public void DrawLine(AtomDC dc, Point p1, Point p2, ControlState state)
    {
      if (_subClassId.SubClass != null)
        _subClassId.SubClass.DrawLine(dc, p1, p2, this, state);
    }
		/// <summary>
		/// Falls back from the subclass's part to the class's part with the same index, and then to
		/// a placeholder shape. For example, partIdx 1 with no subclass draws class part 1 if
		/// present, or else the unknown shape.
		/// </summary>
		public void DrawPart(AtomDC dc, int partIdx, Rectangle rect, ControlState state)
		{
			if ((_subClassId.SubClass != null) && (_subClassId.SubClass.Parts[partIdx] != null))
				_subClassId.SubClass.DrawPart(dc, partIdx, rect, this, state);
			else if ((_class != null) && (_class.Parts[partIdx] != null))
				_class.Parts[partIdx].Draw(dc, rect, this, state);
			else
				ThemeHelper.DrawUnknownShape(dc.Graphics, rect);
		}
		public void DrawText(AtomDC dc, Rectangle rect, ControlState state, string text)
		{
			if (_subClassId.SubClass != null)
				_subClassId.SubClass.DrawText(dc, rect, this, state, text);
		}
    /// <summary>
    /// Without a subclass, formatting comes from ThemeHelper with the theme, no subclass, and this
    /// set.
    /// </summary>
    public TextFormatting GetTextFormatting()
    {
      if (_subClassId.SubClass != null)
        return _subClassId.SubClass.GetTextFormatting(this);
      else
        return ThemeHelper.GetTextFormatting(_theme, null, this);
    }

		/// <summary>
		/// Uses the same fallback order as DrawPart and returns 0 when neither the subclass nor the
		/// class has the part.
		/// </summary>
		public int GetPartSize(int partIdx, ThemePart.ThemePartDimension dim)
		{
			if ((_subClassId.SubClass == null) && (_class == null))
				return 0;
			else if ((_subClassId.SubClass != null) && (_subClassId.SubClass.Parts[partIdx] != null))
				return _subClassId.SubClass.GetPartDimension(partIdx, dim);
			else if ((_class != null) && (_class.Parts[partIdx] != null))
				return _class.Parts[partIdx].GetDimension(dim);
			else
				return 0;
		}

		/// <summary>
		/// SubClassId is assigned first because its setter calls Reset; if it came later, it would
		/// wipe the values set here. The font values keep their reset state, and each assignment
		/// notifies the owner separately.
		/// </summary>
		public void QuickStyle(ShapeType shapeType, Color bgColor, Color borderColor, int borderWidth, ThemeGradient gradient, Color gradientColor)
		{
			SubClassId		= new ThemeSubClassId(ThemeSubClassGroup.Generic, 0, 0);
			Shape					= (ThemeEnumRef<ShapeType>)shapeType;
			BgColor				= new ThemeColorRef(bgColor, null, 0);
			BorderColor		= new ThemeColorRef(borderColor, null, 0);
			BorderWidth		= (ThemeIntRef)borderWidth;
			BgGradient    = (ThemeEnumRef<ThemeGradient>)gradient;
			BgGradientColor   = (ThemeColorRef)gradientColor;
		}

    public Rectangle GetRect(ThemeRect rectType, Rectangle rect)
    {
      return GetRect(rectType, ThemeClipContent.Fit, rect);
    }
		/// <summary>
		/// Only Fit with a resolved subclass asks the subclass for a rectangle; in every other case
		/// rect is returned unchanged.
		/// </summary>
		public Rectangle GetRect(ThemeRect rectType, ThemeClipContent clipContent, Rectangle rect)
    {
      if (_subClassId.SubClass == null)
        return rect;
      else if (clipContent == ThemeClipContent.Fit)
        return _subClassId.SubClass.GetRect(rectType, rect, this);
      else
        return rect;
    }
		/// <summary>
		/// Without a subclass, the client space is clipSize placed clipMargin in from the top-left;
		/// for example, a margin of 4 and a size of 100x60 give Rectangle(4, 4, 100, 60). The
		/// result is whatever the device context or the subclass returns.
		/// </summary>
		public bool SetClientClipping(AtomDC dc, System.Drawing.Drawing2D.Matrix transform, Size clipSize, int clipMargin, ThemeClipContent clipContent)
		{
			if (_subClassId.SubClass == null)
				return dc.SetClientSpace(transform, new Rectangle(clipMargin, clipMargin, clipSize.Width, clipSize.Height));
			else
				return _subClassId.SubClass.SetClientClipping(dc, transform, clipSize, clipMargin, clipContent, this);
		}
		#endregion Public Methods
	}
}
