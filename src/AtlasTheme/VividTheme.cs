/*
 * Builds a selectable theme with fixed colours, rounded button styles and extra drawing settings
 * for tabs, check boxes and radio buttons. The constructor does everything in a fixed order. It
 * takes the ID from GetThemeGuid and builds one style set from GetThemeColors. It then generates
 * that set's properties from GetThemePropSetup and selects style set 0. Next it fills the tab and
 * state-control props and registers one class per control category. The protected virtual methods
 * are the points a subclass overrides. They all run inside this constructor, before any subclass
 * constructor body.
 */
using System;
using System.Drawing;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
  public class VividTheme : Theme
  {
    /// <summary>
    /// Public, mutable drawing settings that only the constructor creates and fills, through
    /// SetTabProps and SetStateCtrlProps. They stay null until that point.
    /// </summary>
    public ThemeProp FancyTabProps;
    public int TabRadius;
    public int FancyBorderWidth;

    public ThemeProp CheckFrameProps;
    public ThemeProp CheckCheckProps;
    public ThemeProp RadioFrameProps;
    public ThemeProp RadioCheckProps;
    public int CheckFrameRadius;

    #region Constructor

    /// <summary>
    /// Runs from the VividTheme constructor. An override therefore executes before the subclass's
    /// own constructor body, so it cannot depend on fields that body sets.
    /// </summary>
    protected virtual Guid GetThemeGuid()
    {
      // if this is a sub class, make sure you provide a unique ID
      return new Guid("F6236E89-AF54-4094-B953-7259CEE043CE");
    }

    public override string FriendlyName
    {
      get { return "Vivid Theme"; }
    }

    public override string FontFamily
    {
      get { return "Tahoma"; }
    }

    public override int FontSize
    {
      get { return 14; }
    }

    /// <summary>
    /// Order matters here. The style set is added to _styleSetList before GeneratePropertySet
    /// evaluates GetThemePropSetup, which reads Colors. CurStyleSet is set before SetTabProps,
    /// which also reads Colors.
    /// </summary>
    public VividTheme(Theme parentTheme)
      :base(parentTheme)
    {
      _uniqueID = GetThemeGuid();

      StyleSet set = new StyleSet(this, "Default", GetThemeColors());

      _styleSetList.Add(set);

      // GetThemePropSetup is evaluated as an argument here, so its four setups exist only for this
      // call. The values 4 through 9 are passed with them unchanged.
      set.GeneratePropertySet(new int[] {4, 5, 6, 7, 8, 9}, GetThemePropSetup());

      FinalizeSubClasses();

      // this can be called whenever you want to page style changes.
      CurStyleSet = 0;

      // Each ThemeProp is created before its setter runs, because SetTabProps and
      // SetStateCtrlProps only assign members and never allocate. An override of those setters
      // relies on this.
      FancyTabProps = new ThemeProp(this, null);
      SetTabProps();

      CheckFrameProps = new ThemeProp(this, null);
      CheckCheckProps = new ThemeProp(this, null);
      RadioFrameProps = new ThemeProp(this, null);
      RadioCheckProps = new ThemeProp(this, null);
      SetStateCtrlProps();

      // Slots 0, 1, 2, 3, 5, 6, 7, 8 and 9 are filled, and slot 4 is not assigned here. Each slot
      // takes whatever AddThemeClass returns, which can be null for an unmatched type.
      _classArray[0] = AddThemeClass(Class.Window);
      _classArray[1] = AddThemeClass(Class.Button);
      _classArray[6] = AddThemeClass(Class.Edit);
      _classArray[7] = AddThemeClass(Class.Groupbox);
      _classArray[8] = AddThemeClass(Class.Line);
      _classArray[5] = AddThemeClass(Class.TabControl);
      _classArray[2] = AddThemeClass(Class.StateControl);
      _classArray[9] = AddThemeClass(Class.ComboBox);
      _classArray[3] = AddThemeClass(Class.ScrollBar);
    }

    /// <summary>
    /// This is a virtual factory, so a subclass can replace the class built for any category. A
    /// Class value without a case returns null.
    /// </summary>
    protected virtual ThemeClass AddThemeClass(Class type)
    {
      switch (type)
      {
        case Class.Window:        return new VividWindowClass(this);
        case Class.Button:        return new VividButtonClass(this);
        case Class.Edit:          return new VividEditClass(this);
        case Class.Groupbox:      return new VividGroupboxClass(this);
        case Class.Line:          return new VividLineClass(this);
        case Class.TabControl:    return new VividTabControlClass(this);
        case Class.StateControl:  return new VividStateControlClass(this);
        case Class.ComboBox:      return new VividComboBoxClass(this);
        case Class.ScrollBar:     return new VividScrollBarClass(this);
      }

      return null;
    }

    /// <summary>
    /// TabRadius and FancyBorderWidth are assigned first because BorderWidth below copies
    /// FancyBorderWidth. Swapping the order would copy the old value, 0 on first call.
    /// </summary>
    protected virtual void SetTabProps()
    {
      TabRadius       = 10;
      FancyBorderWidth = 14;

      FancyTabProps.BgColor = Colors[4][0];
      FancyTabProps.BgGradient = ThemeGradient.Down;
      FancyTabProps.BgGradientColor = Colors[4][4];
      FancyTabProps.BorderColor = Colors[0][6];
      FancyTabProps.BorderWidth = FancyBorderWidth;
      FancyTabProps.FontSize = 12;
      
      FancyTabProps.FontColor = Colors[0][0];
      FancyTabProps.FontBgColor = Color.Transparent;
      FancyTabProps.FontStyle = new ThemeEnumRef<FontStyle>(null, FontStyle.Regular);
    }
    
    /// <summary>
    /// Check box and radio button parts share the same colour references and a border width of 2.
    /// The frames differ only in gradient: UpLeft for the check frame and CircleIn for the radio
    /// frame.
    /// </summary>
    protected virtual void SetStateCtrlProps()
    {
      CheckFrameProps.BgColor = new ThemeColorRef(null, 9, 3);
      CheckFrameProps.BgGradient = ThemeGradient.UpLeft;
      CheckFrameProps.BgGradientColor = new ThemeColorRef(null, 0, 0);
      CheckFrameProps.BorderColor = new ThemeColorRef(null, 9, 6);
      CheckFrameProps.BorderWidth = 2;

      CheckCheckProps.BgColor = new ThemeColorRef(null, 7, 0);
      CheckCheckProps.BorderColor = new ThemeColorRef(null, 1, 0);
      CheckCheckProps.BorderWidth = 2;

      CheckFrameRadius = 3;

      RadioFrameProps.BgColor = new ThemeColorRef(null, 9, 3);
      RadioFrameProps.BgGradient = ThemeGradient.CircleIn;
      RadioFrameProps.BgGradientColor = new ThemeColorRef(null, 0, 0);
      RadioFrameProps.BorderColor = new ThemeColorRef(null, 9, 6);
      RadioFrameProps.BorderWidth = 2;

      RadioCheckProps.BgColor = new ThemeColorRef(null, 7, 0);
      RadioCheckProps.BorderColor = new ThemeColorRef(null, 1, 0);
      RadioCheckProps.BorderWidth = 2;
    }

    /// <summary>
    /// Matches names to these:
    /// 0) Background 1
    /// 1) Text 1
    /// 2) Background 2
    /// 3) Text 2
    /// 4) Accent 1
    /// 5) Accent 2
    /// 6) Accent 3
    /// 7) Accent 4
    /// 8) Accent 5
    /// 9) Accent 6
    /// </summary>
    protected virtual ThemeColor[] GetThemeColors()
    {
      // Position in this array is the slot number that the summary lists and that Colors indexes
      // elsewhere. Reordering entries changes every colour lookup. Every entry is fully opaque
      // with alpha 255.
      return new ThemeColor[]
      {
        new ThemeColor(AtlasThemeColor.Background1.ToString(), Color.FromArgb(255, 255, 255, 255)),
        new ThemeColor(AtlasThemeColor.Text1.ToString(),       Color.FromArgb(255,   0,   0,   0)),
        new ThemeColor(AtlasThemeColor.Background2.ToString(), Color.FromArgb(255, 230, 235, 245)),
        new ThemeColor(AtlasThemeColor.Text2.ToString(),       Color.FromArgb(255, 255, 255, 255)),
        new ThemeColor(AtlasThemeColor.Accent1.ToString(),     Color.FromArgb(255, 110,  45,   5)),
        new ThemeColor(AtlasThemeColor.Accent2.ToString(),     Color.FromArgb(255,   0, 170,  35)),
        new ThemeColor(AtlasThemeColor.Accent3.ToString(),     Color.FromArgb(255,   0,  80, 140)),
        new ThemeColor(AtlasThemeColor.Accent4.ToString(),     Color.FromArgb(255, 225, 125,   0)),
        new ThemeColor(AtlasThemeColor.Accent5.ToString(),     Color.FromArgb(255, 140, 170, 255)),
        new ThemeColor(AtlasThemeColor.Accent6.ToString(),     Color.FromArgb(255,  60,  30,   0))
      };
    }

    /// <summary>
    /// Passes colour slots 4 through 9 of the first style set, the six accents, in order to the
    /// base overload that draws the preview.
    /// </summary>
    protected override Image GeneratePreviewImage()
    {
      Color[] bgColors = new Color[6];
      bgColors[0] = _styleSetList[0].Colors[4].Color;
      bgColors[1] = _styleSetList[0].Colors[5].Color;
      bgColors[2] = _styleSetList[0].Colors[6].Color;
      bgColors[3] = _styleSetList[0].Colors[7].Color;
      bgColors[4] = _styleSetList[0].Colors[8].Color;
      bgColors[5] = _styleSetList[0].Colors[9].Color;
      return GeneratePreviewImage(bgColors);
    }

    /* This is used for the grid of buttons to select different styles*/
    protected virtual ThemePropSetup[] GetThemePropSetup()
    {
      // The loop gives all four entries shared defaults, and the named blocks below then override
      // them per entry. Every entry replaces the loop's Rectangle shape.
      ThemePropSetup[] setup = new ThemePropSetup[4];

      for (int i = 0; i < setup.Length; ++i)
      {
        setup[i] = new ThemePropSetup(this, null);
        setup[i].Shape          = ShapeType.Rectangle;
        setup[i].BorderStyle    = ThemeLineStyle.Solid;
        setup[i].FontSize       = 14;
        setup[i].FontColor      = Colors[1][0];
        setup[i].FontBgColor    = Color.Transparent;
        setup[i].FontStyle      = new ThemeEnumRef<FontStyle>(null, FontStyle.Regular);
      }

      setup[0].Name             = "Gradient Fill";
      setup[0].BgColor          = Colors[0][0];
      setup[0].BgGradient       = ThemeGradient.Down;
      setup[0].BgGradientColor  = new ThemeColorRef(null, 0, 1);
      setup[0].BorderColor      = new ThemeColorRef(null, 0, 0);
      setup[0].BorderWidth      = 3;
      // This shape replaces the loop default. Entries 0 to 2 use RoundedRect1, and entry 3 uses
      // Capsule.
      setup[0].Shape            = ShapeType.RoundedRect1;

      setup[1].Name             = "Colored Fill";
      setup[1].BgColor          = new ThemeColorRef(null, 0, 0);
      setup[1].BgGradient       = ThemeGradient.Down;
      setup[1].BgGradientColor  = new ThemeColorRef(null, 0, 4);
      setup[1].BorderColor      = new ThemeColorRef(null, 0, 7);
      setup[1].BorderWidth      = 1;
      setup[1].Shape            = ShapeType.RoundedRect1;
      // This is the only entry that overrides the loop's font colour, Colors[1][0], replacing it
      // with Colors[0][0].
      setup[1].FontColor        = Colors[0][0];

      setup[2].Name             = "White Face";
      setup[2].BgColor          = Colors[0][0];
      setup[2].BgGradient       = ThemeGradient.None;
      setup[2].BgGradientColor  = Colors[0][0];
      setup[2].BorderColor      = new ThemeColorRef(null, 0, 0);
      setup[2].BorderWidth      = 3;
      setup[2].Shape            = ShapeType.RoundedRect1;

      setup[3].Name             = "Round";
      setup[3].BgColor          = Colors[0][0];
      setup[3].BgGradient       = ThemeGradient.None;
      setup[3].BgGradientColor  = Colors[0][0];
      setup[3].BorderColor      = new ThemeColorRef(null, 0, 0);
      setup[3].BorderWidth      = 3;
      setup[3].Shape            = ShapeType.Capsule;

      return setup;
    }

    #endregion
  }
}
