/*
 * Builds a default theme with a single "Default" style set made from a ten-entry color palette.
 * Property sets come from four button-style setups, and dedicated property objects are filled for
 * tabs, group boxes and check and radio controls. The constructor runs everything in a fixed
 * order: palette and style set, FinalizeSubClasses and CurStyleSet, the Set*Props methods, and
 * lastly the per-control classes from AddThemeClass. Nearly every step is a protected virtual
 * method, so a subclass can replace the GUID, palette, setups, control properties or control
 * classes and keep this sequence.
 */
using System;
using System.Drawing;
using PelteMex.Themes;
using System.Drawing.Imaging;

namespace PelteMex.AtlasTheme
{
	public class BmsDfltTheme : Theme
	{
        /// <summary>
        /// These property objects stay null until the constructor creates them, and each Set*Props
        /// method then fills its own; the int radii below stay zero until those methods assign
        /// them.
        /// </summary>
        public ThemeProp    TabProps;
        public ThemeProp    TabSelectProps;
        public ThemeProp    TabBackgroundProps;
        public int          TabRadius;
        public ThemeProp    GroupboxProps;
        public ThemeProp    GroupboxBodyProps;
        public int          GroupboxRadius;
        public ThemeProp    CheckFrameProps;
        public ThemeProp    CheckCheckProps;
        public ThemeProp    RadioFrameProps;
        public ThemeProp    RadioCheckProps;
        public int          CheckFrameRadius;


        /// <summary>
        /// Called from the constructor, so an override runs before a subclass's own constructor
        /// body and cannot rely on that subclass's fields.
        /// </summary>
        protected virtual Guid GetThemeGuid()       {   return new System.Guid("1C8AD31B-CC6A-43b8-9F02-285B2CDDBFB5");  }
        public override string FriendlyName         {   get{ return "Evnelia Standard Theme"; }              }
        /// <summary>
        /// Fixed theme font; the tab and group box properties set their own FontSize values (12 and
        /// 14) independently of this.
        /// </summary>
        public override string FontFamily 
        {
            get
            {
                return "Tahoma";
            }
        }
        public override int FontSize
        {
            get
            {
                return 14;
            }
        }

		/// <summary>
		/// Order matters here: GetThemePropSetup and the Set*Props methods read Colors only after
		/// the Default style set has been added, and the property objects are created before the
		/// Set*Props methods write into them, which would otherwise hit null fields.
		/// </summary>
		public BmsDfltTheme(Theme parentTheme) : base(parentTheme)
		{
            _uniqueID = GetThemeGuid();

            // The palette's array order fixes the color indices used throughout: 0 to 3 are
            // backgrounds and text, 4 to 9 the six accents.
            StyleSet    DefaultStyleSet = new StyleSet(this, "Default", GetThemeColors());
            _styleSetList.Add(DefaultStyleSet);
            // The index array 4 to 9 names the six accent entries of the palette;
            // GetThemePropSetup is evaluated after the Add above, so its Colors lookups happen
            // once this style set is in the list.
            DefaultStyleSet.GeneratePropertySet(new int[]{ 4, 5, 6, 7, 8, 9 },
                GetThemePropSetup());

            FinalizeSubClasses();

            // Selects the first and only style set added by this constructor.
            CurStyleSet = 0;

            TabProps = new ThemeProp(this, null);
            TabSelectProps = new ThemeProp(this, null);
            TabBackgroundProps = new ThemeProp(this, null);
            SetTabProps();

            GroupboxProps = new ThemeProp(this, null);
            GroupboxBodyProps = new ThemeProp(this, null);
            SetGroupboxProps();

            CheckFrameProps = new ThemeProp(this, null);
            CheckCheckProps = new ThemeProp(this, null);
            RadioFrameProps = new ThemeProp(this, null);
            RadioCheckProps = new ThemeProp(this, null);
            SetStateCtrlProps();

            // Each slot is indexed by the Class value cast to int; AddThemeClass returns null for
            // values it does not handle, so an override that drops a case leaves that slot null.
            _classArray[(int)Class.Window] = AddThemeClass(Class.Window);
            _classArray[(int)Class.Button] = AddThemeClass(Class.Button);
            _classArray[(int)Class.Edit] = AddThemeClass(Class.Edit);
            _classArray[(int)Class.Groupbox] = AddThemeClass(Class.Groupbox);
            _classArray[(int)Class.Line] = AddThemeClass(Class.Line);
            _classArray[(int)Class.TabControl] = AddThemeClass(Class.TabControl);
            _classArray[(int)Class.StateControl] = AddThemeClass(Class.StateControl);
            _classArray[(int)Class.ComboBox] = AddThemeClass(Class.ComboBox);
            _classArray[(int)Class.ScrollBar] = AddThemeClass(Class.ScrollBar);
		}

        /// <summary>
        /// Maps each of the nine control kinds registered in the constructor to its default class
        /// and returns null for any other Class value; override it to substitute one control's
        /// class.
        /// </summary>
        protected virtual ThemeClass AddThemeClass(Class type)
        {
            if (type == Class.Window)
                return new BmsDfltWindowClass(this);
            if (type == Class.Button)
                return new BmsDfltButtonClass(this);
            if (type == Class.Edit)
                return new BmsDfltEditClass(this);
            if (type == Class.Groupbox)
                return new BmsDfltGroupboxClass(this);
            if (type == Class.Line)
                return new BmsDfltLineClass(this);
            if (type == Class.TabControl)
                return new BmsDfltTabControlClass(this);
            if (type == Class.StateControl)
                return new BmsDfltStateControlClass(this);
            if (type == Class.ComboBox)
                return new BmsDfltComboBoxClass(this);
            if (type == Class.ScrollBar)
                return new BmsDfltScrollBarClass(this);
            return null;
        }

        /// <summary>
        /// Tab colors are read from Colors[row][entry] at this point, whereas the group box and
        /// state-control methods below store ThemeColorRef objects built from the same kind of
        /// index pairs.
        /// </summary>
        protected virtual void SetTabProps()
        {
            // Unselected tabs fade downward from Colors[4][0] to Colors[4][4]; the selected tab
            // uses row 5 the same way, so the two states differ by accent row and by border color.
            TabProps.BgColor = Colors[4][0];
            TabProps.BgGradient = ThemeGradient.Down;
            TabProps.BgGradientColor = Colors[4][4];
            TabProps.BorderColor = Colors[0][6];
            TabProps.BorderWidth = 2;
            TabProps.FontSize = 12;
            TabProps.FontColor = Colors[0][0];
            TabProps.FontBgColor = Color.Transparent;
            TabProps.FontStyle = new ThemeEnumRef<FontStyle>(null, FontStyle.Regular);

            TabSelectProps.BgColor = Colors[5][0];
            TabSelectProps.BgGradient = ThemeGradient.Down;
            TabSelectProps.BgGradientColor = Colors[5][4];
            TabSelectProps.BorderColor = Colors[1][0];
            TabSelectProps.BorderWidth = 2;
            TabSelectProps.FontSize = 12;
            TabSelectProps.FontColor = Colors[0][0];
            TabSelectProps.FontBgColor = Color.Transparent;
            TabSelectProps.FontStyle = new ThemeEnumRef<FontStyle>(null, FontStyle.Regular);

            TabBackgroundProps.BgColor = Colors[0][0];
            TabBackgroundProps.BorderColor = Colors[0][6];
            TabBackgroundProps.BorderWidth = 2;

            // Assigned here rather than at declaration, so it stays zero if an override of
            // SetTabProps leaves it out.
            TabRadius = 12;
        }

        protected virtual void SetGroupboxProps()
        {
            // The header fades down from row 9, entry 0 to entry 5, with white text on a
            // transparent font background; the body below uses row 0 with no gradient and a border
            // from row 0, entry 4.
            GroupboxProps.BgColor = new ThemeColorRef(null, 9, 0);
            GroupboxProps.BgGradient = ThemeGradient.Down;
            GroupboxProps.BgGradientColor = new ThemeColorRef(null, 9, 5);
            GroupboxProps.BorderColor = new ThemeColorRef(null, 1, 0);
            GroupboxProps.BorderWidth = 2;
            GroupboxProps.Shape = ShapeType.Rectangle;
            GroupboxProps.FontSize = 14;
            GroupboxProps.FontColor = Color.White;
            GroupboxProps.FontBgColor = Color.Transparent;
            GroupboxProps.FontStyle = new ThemeEnumRef<FontStyle>(null, FontStyle.Regular);

            GroupboxBodyProps.BgColor = new ThemeColorRef(null, 0, 0);
            GroupboxBodyProps.BgGradient = ThemeGradient.None;
            GroupboxBodyProps.BorderColor = new ThemeColorRef(null, 0, 4);
            GroupboxBodyProps.BorderWidth = 2;
            GroupboxBodyProps.Shape = ShapeType.Rectangle;

            GroupboxRadius = 12;
        }

        /// <summary>
        /// Check and radio frames share colors and border width and differ only in gradient, UpLeft
        /// versus CircleIn; their check marks are set identically.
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

            // Only the check frame gets a radius field; the radio properties have none.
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
        /// Ten colors whose array positions become the palette indices; names come from the
        /// AtlasThemeColor enum's ToString, so renaming an enum member renames the color.
        /// </summary>
        protected virtual ThemeColor[] GetThemeColors()
        {
            ThemeColor[] result = new ThemeColor[]
            {
                new ThemeColor(AtlasThemeColor.Background1.ToString(), Color.FromArgb(255, 255, 255, 255)),
                new ThemeColor(AtlasThemeColor.Text1.ToString(), Color.FromArgb(255, 0, 0, 0)),
                new ThemeColor(AtlasThemeColor.Background2.ToString(), Color.FromArgb(255, 230, 221, 201)),
                new ThemeColor(AtlasThemeColor.Text2.ToString(), Color.FromArgb(255, 77, 37, 29)),
                new ThemeColor(AtlasThemeColor.Accent1.ToString(), Color.FromArgb(255, 58, 144, 166)),
                new ThemeColor(AtlasThemeColor.Accent2.ToString(), Color.FromArgb(255, 240, 174, 26)),
                new ThemeColor(AtlasThemeColor.Accent3.ToString(), Color.FromArgb(255, 193, 44, 49)),
                new ThemeColor(AtlasThemeColor.Accent4.ToString(), Color.FromArgb(255, 131, 170, 56)),
                new ThemeColor(AtlasThemeColor.Accent5.ToString(), Color.FromArgb(255, 148, 66, 15)),
                new ThemeColor(AtlasThemeColor.Accent6.ToString(), Color.FromArgb(255, 72, 88, 139))
            };
            return result;
        }

        /// <summary>
        /// Copies the Color of entries 4 through 9 of the first style set, the six accents, into a
        /// six-element array and hands it to the GeneratePreviewImage overload that takes a Color
        /// array.
        /// </summary>
        protected override Image GeneratePreviewImage()
        {
            Color[] threeOptionBgArray = new Color[6];
            threeOptionBgArray[0] = this._styleSetList[0].Colors[4].Color;
            threeOptionBgArray[1] = this._styleSetList[0].Colors[5].Color;
            threeOptionBgArray[2] = this._styleSetList[0].Colors[6].Color;
            threeOptionBgArray[3] = this._styleSetList[0].Colors[7].Color;
            threeOptionBgArray[4] = this._styleSetList[0].Colors[8].Color;
            threeOptionBgArray[5] = this._styleSetList[0].Colors[9].Color;
            return GeneratePreviewImage(threeOptionBgArray);
        }

        /// <summary>
        /// The loop first gives every setup a rectangle shape, solid border and a 14-size regular
        /// font colored Colors[1][0]; each named block then overrides what differs, such as Shape
        /// in all four and FontColor in "Colored Fill".
        /// </summary>
        protected virtual ThemePropSetup[] GetThemePropSetup()
        {
            ThemePropSetup[] result = new ThemePropSetup[4];

            for(int i = 0; i < result.Length; i++)
            {
                result[i] = new ThemePropSetup(this, null);
                result[i].Shape = ShapeType.Rectangle;
                result[i].BorderStyle = ThemeLineStyle.Solid;
                result[i].FontSize = 14;
                result[i].FontColor = Colors[1][0];
                result[i].FontBgColor = Color.Transparent;
                result[i].FontStyle = new ThemeEnumRef<FontStyle>(null, FontStyle.Regular);
            }

            // Set "Default" parameters
            result[0].Name = "Default";
            // Pairs a ThemeColorRef start color with an end color read at once from Colors[0][0],
            // fading toward the lower left under a width-1 border.
            result[0].BgColor = new ThemeColorRef(null, 0, 1);
            result[0].BgGradient = ThemeGradient.DownLeft;
            result[0].BgGradientColor = Colors[0][0];
            result[0].BorderColor = Colors[0][6];
            result[0].BorderWidth = 1;
            result[0].Shape = ShapeType.RoundedRect2;

            // Set "Colored Fill" parameters
            result[1].Name = "Colored Fill";
            result[1].BgColor = new ThemeColorRef(null, 0, 0);
            result[1].BgGradient = ThemeGradient.Down;
            result[1].BgGradientColor = new ThemeColorRef(null, 0, 4);
            result[1].BorderColor = new ThemeColorRef(null, 0, 7);
            result[1].BorderWidth = 1;
            result[1].Shape = ShapeType.RoundedRect1;
            // Only this setup replaces the loop's font color, using the same entry as the "White
            // Face" and "Round" backgrounds.
            result[1].FontColor = Colors[0][0];

            // Set "White Face" parameters
            result[2].Name = "White Face";
            result[2].BgColor = Colors[0][0];
            result[2].BgGradient = ThemeGradient.None;
            result[2].BgGradientColor = Colors[0][0];
            // "White Face" and "Round" match in every value except Shape: RoundedRect2 here,
            // Capsule below.
            result[2].BorderColor = new ThemeColorRef(null, 0, 0);
            result[2].BorderWidth = 2;
            result[2].Shape = ShapeType.RoundedRect2;

            // Set "Round" parameters
            result[3].Name = "Round";
            result[3].BgColor = Colors[0][0];
            result[3].BgGradient = ThemeGradient.None;
            result[3].BgGradientColor = Colors[0][0];
            result[3].BorderColor = new ThemeColorRef(null, 0, 0);
            result[3].BorderWidth = 2;
            result[3].Shape = ShapeType.Capsule;

            // Entries come back in the order Default, Colored Fill, White Face, Round.
            return result;
        }

	}
}
