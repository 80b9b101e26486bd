/*
 * Defines the base for a drawable theme part. Each part records its subclass, class and theme, and
 * owns a ThemeProp that holds the part's own values. Drawing goes through ThemeHelper, which
 * merges those values with override values and a control state from the caller. Size queries
 * return 0 unless a derived part overrides them.
 */
using System.Drawing;
using System.Xml.XPath;
using System.Windows.Forms;

using PelteMex.Atom;
using PelteMex.Core;

namespace PelteMex.Themes
{
  public abstract class ThemePart
	{
    #region Member Variables	
    protected Theme			_theme;
    protected ThemeClass		_class;		
		protected ThemeSubClass _subClass;
		protected string		_name;		
		protected ThemeProp _prop;
    #endregion Member Variables

    #region Properties
    public string Name
    {
      get { return _name; }
    }
    public ThemeSubClass SubClass
    {
      get { return _subClass; }
    }
    #endregion Properties
    
    #region Constructor
		private ThemePart()
		{}

		/// <summary>
		/// The class and theme are not passed in; they are read through the subclass chain, so the
		/// part uses whatever theme its subclass belongs to.
		/// </summary>
		public ThemePart(ThemeSubClass subClass, string name)
		{
			_subClass = subClass;
			_class    = (_subClass != null) ? _subClass.Class : null;
			_theme    = (_class != null) ? _class.Theme : null;
			_name     = name;
			_prop	    = new ThemeProp(_theme, null);    
		}

		/// <summary>
		/// A part built directly on a class has no subclass, so SubClass returns null for it.
		/// </summary>
		public ThemePart(ThemeClass themeClass, string name)
		{
			_subClass = null;
			_class    = themeClass;
			_theme    = (_class != null) ? _class.Theme : null;			
			_name     = name;
			_prop     = new ThemeProp(_theme, null);
		}
    #endregion Constructor

    #region Public Methods
    /// <summary>
    /// Makes prop a child of this part's values, so prop's current values are recomputed with the
    /// part's ThemeProp as parent.
    /// </summary>
    internal void AttachProp(ThemeProp prop)
    {
	    _prop.Attach(prop);
    }
    internal void UpdateCurVal()
    {
      _prop.UpdateCurVal();
    }

	  /// <summary>
	  /// A null argument is ignored. Otherwise every value is copied over the part's own, and then
	  /// all current values are recomputed against the parent, because Copy itself raises no change
	  /// hook.
	  /// </summary>
	  internal void UpdateProp(ThemeProp prop)
    {
      if (prop != null)
      {
		    _prop.Copy(prop);
        UpdateCurVal();
      }
    }
		/// <summary>
		/// These convenience overloads pass no override values, and the first one also assumes the
		/// Normal state.
		/// </summary>
		public void Draw(AtomDC dc, Rectangle rect)
		{
			Draw(dc, rect, null, ControlState.Normal);
		}
		public void Draw(AtomDC dc, Rectangle rect, ControlState state)
		{
			Draw(dc, rect, null, state);
		}
    public virtual void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
    {
			ThemeHelper.DrawThemeShape(dc, rect, _prop, props, state);
    }

    /// <summary>
    /// Neither overload passes override values; only the second one forwards the given state to the
    /// virtual DrawText.
    /// </summary>
    public void DrawText(AtomDC dc, Rectangle rect, string text, int scale)
    {
      DrawText(dc, rect, null, ControlState.Normal, text);
    }
    public void DrawText(AtomDC dc, Rectangle rect, ControlState state, string text, int scale)
    {
      DrawText(dc, rect, null, state, text);
    }
    /// <summary>
    /// The base version draws plain default text and ignores props and state.
    /// </summary>
    public virtual void DrawText(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, string text)
    {
      ThemeHelper.DrawDefaultText(dc.Graphics, rect, text);
    }
		/// <summary>
		/// A dimension not handled by the switch yields 0, as do the base width, height and
		/// thickness below. A part therefore reports only the sizes it overrides.
		/// </summary>
		public int GetDimension(ThemePartDimension dim)
		{
			switch (dim)
			{
			  case ThemePartDimension.Width:
				  return GetPartWidth();

			  case ThemePartDimension.Height:
				  return GetPartHeight();

			  case ThemePartDimension.Thickness:
				  return GetPartThickness();
			}
			return 0;
		}

		/// <summary>
		/// Returns 0 in the base class, and GetDimension passes that on unless a derived part
		/// overrides it.
		/// </summary>
		public virtual int GetPartWidth() 
		{ 
			return 0; 
		}
		public virtual int GetPartHeight() 
		{ 
			return 0; 
		}
		public virtual int GetPartThickness() 
		{ 
			return 0; 
		}
    #endregion Public Methods

    /// <summary>
    /// Chooses which of the three size methods GetDimension dispatches to.
    /// </summary>
    public enum ThemePartDimension
    {
      Width,
      Height,
      Thickness
    }
	}
}
