/*
 * Defines a theme that takes all ten colour slots from the operating system's SystemColors, with a
 * matching set of control classes. Each control category class registers exactly one subclass with
 * the ID (System, 0, 0) under a display name. Most subclasses just pass that name to their base.
 * The window subclass supplies its own frame part, and the group box subclass reports itself as
 * headless. WindowsTheme builds one style set named "Windows", finalizes subclasses and then fills
 * the class slots. It does this in the same order and with the same slot numbers as VividTheme.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
  #region SubClasses

  // window ================================================
  public class WindowsWindowClass : ThemeWindowClass
  {
    /// <summary>
    /// Differs from the other subclasses by overriding CreatePart, so the window is drawn with the
    /// plain frame defined in mainPart.
    /// </summary>
    private class WinWindow : ThemedWindow
    {
      #region Constructor

      private class mainPart : FramePart
      {
        /// <summary>
        /// Sets up a flat frame: no gradient, a rectangular shape and a border width of 0, so the
        /// border colour reference does not show.
        /// </summary>
        public mainPart(ThemeSubClass subClass)
          : base(subClass)
        {
          _prop.BgColor = new ThemeColorRef(Color.White, null, 0);
          _prop.BgGradient = ThemeGradient.None;
          _prop.BorderColor = new ThemeColorRef(null, null, 0);
          _prop.BorderWidth = 0;
          _prop.Shape = ShapeType.Rectangle;
        }
      }
      
      /// <summary>
      /// Ignores the requested part and returns a new mainPart on every call, so every part of this
      /// window uses the same frame settings.
      /// </summary>
      protected override ThemePart CreatePart(Part part)
      {
        return new mainPart(this);
      }

      public WinWindow(ThemeClass themeClass, ThemeSubClassId id)
        : base(themeClass, "Windows Page", id)
      {
      }

      #endregion
    }

    public WindowsWindowClass(Theme theme)
      : base(theme, null)
    {
      // Every class in this file uses the same ID of group System and values 0, 0. Each class
      // holds one subclass, so the IDs do not collide within a class.
      AddSubClass(new WinWindow(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
    }
  }
  //========================================================

  // Button ================================================
  public class WindowsButtonClass : ThemeButtonClass
  {
    private class WinButton : ThemedButton
    {
      public WinButton(ThemeClass themeClass, ThemeSubClassId id)
        : base(themeClass, "Windows Button", id)
      {
      }
    }
    
    /// <summary>
    /// Registers the only button subclass, which adds nothing but its display name to ThemedButton.
    /// </summary>
    public WindowsButtonClass(Theme theme)
      : base(theme, null)
    {
      AddSubClass(new WinButton(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
    }
  }
  //========================================================

  // Edit ==================================================
  public class WindowsEditClass : ThemeEditClass
  {
    private class WinEdit : ThemedEdit
    {
      public WinEdit(ThemeClass themeClass, ThemeSubClassId id)
        : base(themeClass, "Windows Edit", id)
      {
      }
    }
    
    public WindowsEditClass(Theme theme)
      : base(theme, null)
    {
      AddSubClass(new WinEdit(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
    }
  }
  //========================================================

  // ScrollBar ==================================================
  public class WindowsScrollBarClass : ThemeScrollBarClass
  {
    private class WinScrollBar : ThemedScrollBar
    {
      public WinScrollBar(ThemeClass themeClass, ThemeSubClassId id)
        : base(themeClass, "Windows ScrollBar", id)
      {
      }
    }

    public WindowsScrollBarClass(Theme theme)
      : base(theme, null)
    {
      AddSubClass(new WinScrollBar(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
    }
  }
  //========================================================

  // ComboBox ==================================================
  public class WindowsComboBoxClass : ThemeComboBoxClass
  {
    private class WinComboBox : ThemedComboBox
    {
      public WinComboBox(ThemeClass themeClass, ThemeSubClassId id)
        : base(themeClass, "Windows Combo Box", id)
      {
      }
    }

    public WindowsComboBoxClass(Theme theme)
      : base(theme, null)
    {
      // The combo box subclass likewise adds only its display name. This constructor mirrors the
      // other single-subclass registrations.
      AddSubClass(new WinComboBox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
    }
  }
  //========================================================

  // StateControl ==========================================
  public class WindowsStateControlClass : ThemeStateControlClass
  {
    private class WinThemedStateContol : ThemedStateControl
    {
      public WinThemedStateContol(ThemeClass themeClass, ThemeSubClassId id)
        : base(themeClass, "Windows Check Box", id)
      {
      }
    }

    public WindowsStateControlClass(Theme theme)
      : base(theme, null)
    {
      // The state control subclass is named "Windows Check Box", and this one subclass is the only
      // variant registered for state controls.
      AddSubClass(new WinThemedStateContol(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
    }
  }
  //========================================================
  // TabControl ============================================
  public class WindowsTabControlClass : ThemeTabControlClass
  {
    private class WinTabControl : ThemedTabControl
    {
      public WinTabControl(ThemeClass themeClass, ThemeSubClassId id)
        : base(themeClass, "Windows Tab Control", id)
      {
      }
    }

    public WindowsTabControlClass(Theme theme)
      : base(theme, null)
    {
      AddSubClass(new WinTabControl(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
    }
  }
  //========================================================
  // Groupbox ==============================================
  public class WindowsGroupboxClass : ThemeGroupboxClass
  {
    private class WinGroupbox : ThemedGroupbox
    {
      /// <summary>
      /// Reports true unconditionally for this subclass, and the other subclasses in this file do
      /// not override it.
      /// </summary>
      protected override bool IsHeadless
      {
        get { return true; }
      }

      public WinGroupbox(ThemeClass themeClass, ThemeSubClassId id)
        : base(themeClass, "Windows Group Box", id)
      {
      }
    }

    public WindowsGroupboxClass(Theme theme)
      : base(theme, null)
    {
      AddSubClass(new WinGroupbox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
    }
  }
  //========================================================
  // Line ==================================================
  public class WindowsLineClass : ThemeLineClass
  {
    private class NornalLine : ThemedLine
    {
      public NornalLine(ThemeClass themeClass, ThemeSubClassId id)
        : base(themeClass, "Line", id)
      {
      }
    }
    
    public WindowsLineClass(Theme theme)
      : base(theme, null)
    {
      // The line class follows the same single-subclass pattern, with the display name "Line" and
      // no Windows prefix.
      AddSubClass(new NornalLine(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
    }
  }
  //========================================================

  #endregion
  
  public class WindowsTheme : Theme
  {
    public override string FriendlyName
    {
      get { return "Windows Theme"; }
    }

    /// <summary>
    /// Returns false, unlike VividTheme, which leaves the base value in place.
    /// </summary>
    public override bool UserAccessible
    {
      get { return false; }
    }

    /// <summary>
    /// Uses a fixed Guid because this class has no overridable GetThemeGuid. A subclass that needs
    /// its own ID would have to assign _uniqueID after this constructor runs.
    /// </summary>
    public WindowsTheme(Theme parentTheme)
      : base(parentTheme)
    {
      _uniqueID = new Guid("4117ceaa-81c0-4638-9640-1a5f2ea24770");

      // Map system colors to self colors
      ThemeColor[] colors = {
                              new ThemeColor(AtlasThemeColor.Background1.ToString(), SystemColors.Control),
                              new ThemeColor(AtlasThemeColor.Text1.ToString(),       SystemColors.ControlText),
                              new ThemeColor(AtlasThemeColor.Background2.ToString(), SystemColors.Window),
                              new ThemeColor(AtlasThemeColor.Text2.ToString(),       SystemColors.WindowText),
                              new ThemeColor(AtlasThemeColor.Accent1.ToString(),     SystemColors.GradientActiveCaption),
                              new ThemeColor(AtlasThemeColor.Accent2.ToString(),     SystemColors.GradientInactiveCaption),
                              new ThemeColor(AtlasThemeColor.Accent3.ToString(),     SystemColors.ControlDark),
                              new ThemeColor(AtlasThemeColor.Accent4.ToString(),     SystemColors.ControlDarkDark),
                              new ThemeColor(AtlasThemeColor.Accent5.ToString(),     SystemColors.ControlLight),
                              new ThemeColor(AtlasThemeColor.Accent6.ToString(),     SystemColors.ControlLightLight)
                            };

      // The colours array follows the slot order of VividTheme.GetThemeColors, mapping Background1
      // to Control and Accent6 to ControlLightLight. Slot indices therefore mean the same names in
      // both themes.
      StyleSet set = new StyleSet(this, "Windows", colors);

      _styleSetList.Add(set);
      // As in VividTheme, FinalizeSubClasses runs before any class is placed in _classArray.
      // Unlike VividTheme, no property set is generated and CurStyleSet is not assigned here.
      FinalizeSubClasses();

      // Uses the same slot numbers as VividTheme, so slot 4 is not assigned here either. These
      // classes are built directly rather than through a virtual factory.
      _classArray[0] = new WindowsWindowClass(this);
      _classArray[1] = new WindowsButtonClass(this);
      _classArray[6] = new WindowsEditClass(this);
      _classArray[7] = new WindowsGroupboxClass(this);
      _classArray[8] = new WindowsLineClass(this);
      _classArray[5] = new WindowsTabControlClass(this);
      _classArray[2] = new WindowsStateControlClass(this);
      _classArray[9] = new WindowsComboBoxClass(this);
      _classArray[3] = new WindowsScrollBarClass(this);
    }

    /// <summary>
    /// Draws the preview from slots 4 through 9. With this theme those are GradientActiveCaption,
    /// GradientInactiveCaption, ControlDark, ControlDarkDark, ControlLight and ControlLightLight,
    /// in that order.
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
    
    public override string FontFamily 
    {
      get { return "Arial"; }
    }

    public override int FontSize
    {
      get { return 12; }
    }

  }
}
