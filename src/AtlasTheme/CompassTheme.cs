/*
 * Builds the Compass theme. The constructor creates one "Default" style set from ten colors and
 * generates its property sets from four prop setups and six color positions. It then finalizes
 * subclasses and selects style set 0. Next it fills the control-specific ThemeProp fields for
 * tabs, group boxes and check/radio controls, and finally creates one theme class per Class value
 * through AddThemeClass. That order matters: the Set*Props methods read Colors and run only after
 * the style set exists. The group box classes cast _theme to CompassTheme and read GroupboxProps
 * and GroupboxBodyProps in their constructors, so those fields are set before AddThemeClass runs.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.LWData;
using PelteMex.Themes;
using PelteMex.Core;



namespace PelteMex.AtlasTheme
{
    public class CompassTheme : Theme
    {
        #region Public Members

        // tab control specific 
        public ThemeProp TabProps;
        /// <summary>
        /// Selected tab header; SetTabProps gives it the same fill as TabBackgroundProps
        /// (Colors[2][0]), so the selected tab shares the background color while unselected headers
        /// use gray 153.
        /// </summary>
        public ThemeProp TabSelectProps;
        public ThemeProp TabBackgroundProps;
        /// <summary>
        /// Tab corner radius, set to 6 by SetTabProps.
        /// </summary>
        public int TabRadius;

        // group box specific
        public ThemeProp GroupboxProps;
        /// <summary>
        /// Group box body look; DfltGroupbox uses it as its _prop for the body fill and takes the
        /// body border width from it, while GroupboxProps drives the title bar and the font size.
        /// </summary>
        public ThemeProp GroupboxBodyProps;
        /// <summary>
        /// Group box corner radius, 12 by default. DfltGroupbox rounds both shapes with it and
        /// insets title text by it on each side, so a 200-wide box gets 176 px of text width. It
        /// also insets the client rect by max(12 / 2, border width) = max(6, 2) = 6.
        /// </summary>
        public int GroupboxRadius;

        // checkbox props
        public ThemeProp CheckFrameProps;
        /// <summary>
        /// Check glyph drawn inside CheckFrameProps; SetStateCtrlProps gives it the Checkmark
        /// shape.
        /// </summary>
        public ThemeProp CheckCheckProps;

        // radio button props
        public ThemeProp RadioFrameProps;
        /// <summary>
        /// Inner dot of a radio button, drawn inside RadioFrameProps.
        /// </summary>
        public ThemeProp RadioCheckProps;

        /// <summary>
        /// Corner radius for the check frame, set to 3 by SetStateCtrlProps.
        /// </summary>
        public int CheckFrameRadius;
        #endregion

        #region Public Properties

        /// <summary>
        /// returns the Theme GUID
        /// </summary>
        /// <returns></returns>
        protected virtual Guid GetThemeGuid()
        {
            // A new Guid is parsed from a fixed string on each call; the constructor stores it in
            // _uniqueID. Because the method is virtual, a derived theme can supply its own
            // identity.
            return new Guid("C9A69CE8-1E87-4329-BA33-49C1421CA13A");
        }

        public override string FriendlyName
        {
            // Display name of the theme.
            get { return "Compass Theme"; }
        }

        public override string FontFamily
        {
            get { return "Tahoma"; }
        }

        public override int FontSize
        {
            // Matches the 14 used by GroupboxProps and by every prop setup in GetThemePropSetup.
            get { return 14; }
        }

        public override bool UserAccessible
        {
            // Read on each access, so whether users can pick this theme follows
            // LWDataManager.IsPowerUser at that moment.
            get { return LWDataManager.IsPowerUser; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentTheme">Parent Theme</param>
        public CompassTheme(Theme parentTheme) :
            base(parentTheme)
        {
            // The identifier is assigned before any style set or class is created.
            _uniqueID = GetThemeGuid();

            // Add stylesets
            StyleSet defaultStyle = new StyleSet(this, "Default", GetThemeColors());
            // This is the only style set, so it sits at index 0, which both CurStyleSet = 0 and
            // GeneratePreviewImage rely on.
            _styleSetList.Add(defaultStyle);

            // This determines which prop a set of colors uses (based on position in the _colors array)
            int[] propSetOffsets = new int[] { 4, 5, 6, 7, 8, 9 };

            // Offsets 4 to 9 point at the six Accent entries of GetThemeColors, since positions 0
            // to 3 hold Background1, Text1, Background2 and Text2. GeneratePreviewImage reads the
            // same six positions.
            defaultStyle.GeneratePropertySet(propSetOffsets, GetThemePropSetup());

            FinalizeSubClasses();

            // Selects the single style set added above.
            CurStyleSet = 0;

            // add tabcontrol props;
            TabProps = new ThemeProp(this);
            // The ThemeProp objects are created before SetTabProps because it assigns into
            // existing instances; calling it first would hit null fields.
            TabSelectProps = new ThemeProp(this);
            TabBackgroundProps = new ThemeProp(this);
            SetTabProps();


            // add groupbox props
            GroupboxProps = new ThemeProp(this);
            // Both group box props must exist before SetGroupboxProps writes into them and before
            // the group box class reads them.
            GroupboxBodyProps = new ThemeProp(this);
            SetGroupboxProps();

            // add checkbox props
            CheckFrameProps = new ThemeProp(this);
            // All four state-control props are created here because SetStateCtrlProps writes into
            // each of them.
            CheckCheckProps = new ThemeProp(this);
            RadioFrameProps = new ThemeProp(this);
            RadioCheckProps = new ThemeProp(this);
            SetStateCtrlProps();

            // Add theme classes
            _classArray[(int)Class.Window] = AddThemeClass(Class.Window);
            // Slots are indexed by the Class value cast to int, and each is filled by the
            // AddThemeClass factory; a type the factory does not know would store null.
            _classArray[(int)Class.Button] = AddThemeClass(Class.Button);
            _classArray[(int)Class.Edit] = AddThemeClass(Class.Edit);
            _classArray[(int)Class.Groupbox] = AddThemeClass(Class.Groupbox);
            _classArray[(int)Class.Line] = AddThemeClass(Class.Line);
            _classArray[(int)Class.TabControl] = AddThemeClass(Class.TabControl);
            _classArray[(int)Class.StateControl] = AddThemeClass(Class.StateControl);
            _classArray[(int)Class.ComboBox] = AddThemeClass(Class.ComboBox);
            _classArray[(int)Class.ScrollBar] = AddThemeClass(Class.ScrollBar);
        }



        #endregion

        #region Protected methods

        protected virtual ThemeClass AddThemeClass(Class type)
        {

            // Maps each supported Class to its Compass implementation and returns null for any
            // other value. Being virtual, it lets a derived theme swap individual classes.
            if (type == Class.Window)
                return new CompassWindowClass(this);
            else if (type == Class.Button)
                return new CompassButtonClass(this);
            else if (type == Class.Edit)
                return new CompassEditClass(this);
            else if (type == Class.Groupbox)
                return new CompassGroupboxClass(this);
            else if (type == Class.Line)
                return new CompassLineClass(this);
            else if (type == Class.TabControl)
                return new CompassTabControlClass(this);
            else if (type == Class.StateControl)
                return new CompassStateControlClass(this);
            else if (type == Class.ComboBox)
                return new CompassComboBoxClass(this);
            else if (type == Class.ScrollBar)
                return new CompassScrollBarClass(this);
            else
                return null;

        }

        /// <summary>
        /// Set up the tab control props, so users have everything they need to start
        /// </summary>
        protected virtual void SetTabProps()
        {
            // For the headers
            TabProps.BgColor = Color.FromArgb(255, 153, 153, 153);
            // No gradient, so BgGradientColor simply repeats BgColor.
            TabProps.BgGradient = ThemeGradient.None;
            TabProps.BgGradientColor = Color.FromArgb(255, 153, 153, 153);
            TabProps.BorderColor = Color.Transparent;
            TabProps.BorderWidth = 0;
            TabProps.FontSize = 12;    // default
            TabProps.FontColor = Color.FromArgb(255, 85, 85, 85); // dark gray
            TabProps.FontBgColor = Color.Transparent;
            TabProps.FontStyle = FontStyle.Regular;    // default

            // For the selected header
            TabSelectProps.BgColor = Colors[2][0];
            // Uses the same color entry as TabBackgroundProps below.
            TabSelectProps.BgGradient = ThemeGradient.None;
            TabSelectProps.BgGradientColor = Colors[2][0];
            TabSelectProps.BorderColor = Color.Transparent;
            TabSelectProps.BorderWidth = 0;
            TabSelectProps.FontSize = 12;    // default
            TabSelectProps.FontColor = Color.FromArgb(255, 85, 85, 85);
            TabSelectProps.FontBgColor = Color.Transparent;
            TabSelectProps.FontStyle = FontStyle.Regular;    // default

            // For the background
            TabBackgroundProps.BgColor = Colors[2][0];
            TabBackgroundProps.BorderColor = Color.Transparent;
            TabBackgroundProps.BorderWidth = 0;
            // Square corners for the tab background area.
            TabBackgroundProps.Shape = ShapeType.Rectangle;

            TabRadius = 6;
        }

        /// <summary>
        /// Set up group box props            
        /// </summary>
        protected virtual void SetGroupboxProps()
        {
            // For the headers
            GroupboxProps.BgColor = new ThemeColorRef(null, 2, 1);
            // The title bar is filled with a downward gradient between two theme color references.
            GroupboxProps.BgGradient = ThemeGradient.Down; //Down
            GroupboxProps.BgGradientColor = new ThemeColorRef(null, 2, 4);
            GroupboxProps.BorderColor = new ThemeColorRef(null, 1, 0);
            GroupboxProps.BorderWidth = 2;
            GroupboxProps.Shape = ShapeType.Rectangle;
            // DfltGroupbox derives the title height as fontSize * 5 / 2, so 14 gives 35 px. Title
            // text is moved down 14 / 4 = 3 and shortened by 14 / 2 = 7, and the client area
            // starts 35 + 2 = 37 px from the top.
            GroupboxProps.FontSize = 14;    // default
            GroupboxProps.FontColor = new ThemeColorRef(null, 1, 0);
            GroupboxProps.FontBgColor = Color.Transparent;
            GroupboxProps.FontStyle = FontStyle.Regular;    // default

            // For the background
            GroupboxBodyProps.BgColor = new ThemeColorRef(null, 0, 0);
            GroupboxBodyProps.BgGradient = ThemeGradient.None;
            GroupboxBodyProps.BorderColor = Color.Black;
            // DfltGroupbox starts the body at titleHeight - borderWidth, so with 2 the body begins
            // at 33 and its top border overlaps the title's bottom edge.
            GroupboxBodyProps.BorderWidth = 2;
            GroupboxBodyProps.Shape = ShapeType.Rectangle;

            // Read by DfltGroupbox for rounding, text inset and client inset.
            GroupboxRadius = 12;
        }

        /// <summary>
        /// Set up checkbox props            
        /// </summary>
        protected virtual void SetStateCtrlProps()
        {
            // For the headers
            CheckFrameProps.Shape = ShapeType.RoundedRect1;
            // Check frame: a white rounded rectangle with a thin border.
            CheckFrameProps.BgGradient = ThemeGradient.None;
            CheckFrameProps.BgColor = Color.White;
            CheckFrameProps.BorderColor = new ThemeColorRef(null, 1, 4);
            CheckFrameProps.BorderWidth = 1;

            // The checkmark is filled and outlined in the same green.
            CheckCheckProps.Shape = ShapeType.Checkmark;

            CheckCheckProps.BgColor = Color.Green;
            CheckCheckProps.BorderColor = Color.Green;

            CheckFrameRadius = 3;

            // The radio frame is a white circle with a 1 px border.
            RadioFrameProps.Shape = ShapeType.Circle;
            RadioFrameProps.BgGradient = ThemeGradient.None;
            RadioFrameProps.BgColor = Color.White;
            RadioFrameProps.BorderColor = new ThemeColorRef(null, 1, 4);
            RadioFrameProps.BorderWidth = 1;

            // The inner radio dot is a smaller circle with a blue border and a light blue fill.
            RadioCheckProps.Shape = ShapeType.Circle;
            RadioCheckProps.BorderColor = Color.FromArgb(255, 21, 95, 147);
            RadioCheckProps.BgColor = Color.FromArgb(255, 112, 190, 218);
            RadioFrameProps.BgGradient = ThemeGradient.DownRight;
            RadioFrameProps.BgGradientColor = Color.FromArgb(255, 21, 95, 147);
            RadioCheckProps.BorderWidth = 1;
            return;
        }

        /// <summary>
        /// Colors of the single style set
        /// </summary>
        /// <returns></returns>
        protected virtual ThemeColor[] GetThemeColors()
        {
            // Order is significant because other code refers to entries by position. Indices 4 to
            // 9 are read by propSetOffsets and GeneratePreviewImage, and ThemeColorRef and
            // Colors[i][j] lookups also use indices. Each name comes from the AtlasThemeColor
            // value's ToString.
            return new ThemeColor[]
                {
                    new ThemeColor(AtlasThemeColor.Background1.ToString(), Color.FromArgb(255, 204, 204, 204)),
                    new ThemeColor(AtlasThemeColor.Text1.ToString(), Color.FromArgb(255, 0, 0, 0)),
                    new ThemeColor(AtlasThemeColor.Background2.ToString(), Color.FromArgb(255, 255, 255, 204)),
                    new ThemeColor(AtlasThemeColor.Text2.ToString(), Color.FromArgb(255, 255, 255, 255)),
                    new ThemeColor(AtlasThemeColor.Accent1.ToString(), Color.FromArgb(255, 255, 204, 102)),
                    new ThemeColor(AtlasThemeColor.Accent2.ToString(), Color.FromArgb(255, 0, 150, 219)),
                    new ThemeColor(AtlasThemeColor.Accent3.ToString(), Color.FromArgb(255, 72, 88, 139)),
                    new ThemeColor(AtlasThemeColor.Accent4.ToString(), Color.FromArgb(255, 86, 190, 94)),
                    new ThemeColor(AtlasThemeColor.Accent5.ToString(), Color.FromArgb(255, 178, 45, 45)),
                    new ThemeColor(AtlasThemeColor.Accent6.ToString(), Color.FromArgb(255, 255, 255, 51)),
                };
        }



        /// <summary>
        /// more flexible override of GeneratePreviewImage than the base class provides
        /// </summary>
        /// <returns></returns>

        protected override Image GeneratePreviewImage()
        {
            // Copies the six Accent colors (positions 4 to 9) of style set 0 into the array passed
            // to the base overload, which needs at least ten colors in that set.
            Color[] colors = new Color[6];

            colors[0] = _styleSetList[0].Colors[4].Color;
            colors[1] = _styleSetList[0].Colors[5].Color;
            colors[2] = _styleSetList[0].Colors[6].Color;
            colors[3] = _styleSetList[0].Colors[7].Color;
            colors[4] = _styleSetList[0].Colors[8].Color;
            colors[5] = _styleSetList[0].Colors[9].Color;
            return GeneratePreviewImage(colors);
        }

        /// <summary>
        /// Returns the prop setup, each prop is a set of four colors. colors are not set here, but
        /// instead per prop setup.
        /// </summary>
        /// <returns>Set of prop setups</returns>
        protected virtual ThemePropSetup[] GetThemePropSetup()
        {
            // 4 Sets / control
            ThemePropSetup[] set = new ThemePropSetup[4];

            // Applies shared defaults to every setup first; the per-set assignments below then
            // override them. For example, set[0].Shape ends as RoundedRect2, not Rectangle.
            for (int x = 0; x < set.Length; x++)
            {
                // initial values used for all sets
                set[x] = new ThemePropSetup(this);
                set[x].Shape = ShapeType.Rectangle;
                set[x].BorderStyle = ThemeLineStyle.Solid;
                set[x].FontSize = 14;
                // Text color comes from the color entry at index 1.
                set[x].FontColor = Colors[1][0];
                set[x].FontBgColor = Color.Transparent;
                set[x].FontStyle = FontStyle.Regular; // default
            }

            // Default
            set[0].Name = "Default";
            // "Default" is a rounded rectangle with a flat fill and a thin black border.
            set[0].BgColor = new ThemeColorRef(null, 0, 1);
            set[0].BgGradient = ThemeGradient.None;
            set[0].BgGradientColor = new ThemeColorRef(null, 0, 3);
            set[0].BorderColor = Color.Black;
            set[0].BorderWidth = 1;
            set[0].Shape = ShapeType.RoundedRect2;

            // "Colored Fill" uses a different rounded shape, a border from a theme color and its
            // own font color.
            set[1].Name = "Colored Fill";
            set[1].BgColor = new ThemeColorRef(null, 0, 0);
            set[1].BgGradient = ThemeGradient.None;
            set[1].BgGradientColor = new ThemeColorRef(null, 0, 4);
            set[1].BorderColor = new ThemeColorRef(null, 0, 7);
            set[1].BorderWidth = 1;
            set[1].Shape = ShapeType.RoundedRect1;
            set[1].FontColor = Colors[3][5];


            // White Face
            set[2].Name = "White Face";
            // "White Face" is a white rounded rectangle with a 2 px border drawn in a theme color.
            set[2].BgColor = Color.White;
            set[2].BgGradient = ThemeGradient.None;
            set[2].BgGradientColor = Colors[0][0];
            set[2].BorderColor = new ThemeColorRef(null, 0, 0);
            set[2].BorderWidth = 2;
            set[2].Shape = ShapeType.RoundedRect2;
            set[2].FontColor = Color.Black;

            // round
            set[3].Name = "Round";
            // "Round" has the same white face as set 2 but uses the Capsule shape.
            set[3].BgColor = Color.White;
            set[3].BgGradient = ThemeGradient.None;
            set[3].BgGradientColor = Colors[0][0];
            set[3].BorderColor = new ThemeColorRef(null, 0, 0);
            set[3].BorderWidth = 2;
            set[3].Shape = ShapeType.Capsule;
            set[2].FontColor = Color.Black;

            // Returns the setups in a fixed order (Default, Colored Fill, White Face, Round), and
            // the array position identifies each one.
            return set;
        }

        #endregion
    }
}
