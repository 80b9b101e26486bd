/*
 * Supplies a concrete theme built on BmsDfltTheme that replaces its identity, default font,
 * palette, preview image and per-control appearance. GetThemeColors returns a flat list of ten
 * named colors. The property setters pick colors through two-index references, either as new
 * ThemeColorRef values or as entries of the inherited Colors table. Edit controls go to a nested
 * class holding one default text-box subclass, and every other control class falls through to the
 * base theme.
 */
using System;
using System.Drawing;

namespace PelteMex.AtlasTheme
{
    public class BmsPrimaryTheme : BmsDfltTheme
    {
        /// <summary>
        /// The GUID is a fixed literal, so the theme has the same identifier on every run; editing
        /// the literal gives it a different identity.
        /// </summary>
        protected override Guid GetThemeGuid()
        {
            return new Guid("1C649FB5-82D4-42c4-B128-166C855F7065");
        }

        public override string FriendlyName
        {
            get
            {
                return "Evnelia Primary Color Theme";
            }
        }
        /// <summary>
        /// Family and size are constants. Size 14 matches the FontSize set for the groupbox header
        /// and the four shape presets, while tabs use 12 and the edit text box uses 16.
        /// </summary>
        public override string FontFamily
        {
            get
            {
                return "Comic Sans MS";
            }
        }
        public override int FontSize
        {
            get
            {
                return 14;
            }
        }

        public BmsPrimaryTheme( PelteMex.Themes.Theme parentTheme ) : base( parentTheme )
        {
        }
        /// <summary>
        /// The header fades downward from reference (4,0) to (4,6) behind a border of width 2. Its
        /// font color is a fixed Color.White rather than a palette reference. The body fades from
        /// Colors[0][0] to Colors[4][1]. The corner radius of 12 matches TabRadius.
        /// </summary>
        protected override void SetGroupboxProps()
        {
            GroupboxProps.BgColor = new Themes.ThemeColorRef(null, 4, 0);
            GroupboxProps.BgGradient = Themes.ThemeGradient.Down;
            GroupboxProps.BgGradientColor = new Themes.ThemeColorRef(null, 4, 6);
            GroupboxProps.BorderColor = new Themes.ThemeColorRef(null, 1, 0);
            GroupboxProps.BorderWidth = 2;
            GroupboxProps.Shape = Themes.ShapeType.Rectangle;
            GroupboxProps.FontSize = 14;
            GroupboxProps.FontColor = Color.White;
            GroupboxProps.FontBgColor = Color.Transparent;
            GroupboxProps.FontStyle = new Themes.ThemeEnumRef<FontStyle>(null, FontStyle.Regular);

            GroupboxBodyProps.BgColor = Colors[0][0];
            GroupboxBodyProps.BgGradient = Themes.ThemeGradient.Down;
            GroupboxBodyProps.BgGradientColor = Colors[4][1];
            GroupboxBodyProps.BorderColor = Colors[1][6];
            GroupboxBodyProps.BorderWidth = 2;
            GroupboxRadius = 12;
        }
        /// <summary>
        /// The unselected tab and the selected tab differ only in their gradient pair (first index
        /// 4 versus 5) and border (Colors[0][7] versus Colors[1][0]). The tab background repeats
        /// the groupbox body values exactly, so both containers share fill, gradient and border.
        /// </summary>
        protected override void SetTabProps()
        {
            TabProps.BgColor = Colors[4][4];
            TabProps.BgGradient = Themes.ThemeGradient.Down;
            TabProps.BgGradientColor = Colors[4][0];
            TabProps.BorderColor = Colors[0][7];
            TabProps.BorderWidth = 2;
            TabProps.FontSize = 12;
            TabProps.FontColor = Colors[0][0];
            TabProps.FontBgColor = Color.Transparent;
            TabProps.FontStyle = new Themes.ThemeEnumRef<FontStyle>(null, FontStyle.Regular);

            TabSelectProps.BgColor = Colors[5][4];
            TabSelectProps.BgGradient = Themes.ThemeGradient.Down;
            TabSelectProps.BgGradientColor = Colors[5][0];
            TabSelectProps.BorderColor = Colors[1][0];
            TabSelectProps.BorderWidth = 2;
            TabSelectProps.FontSize = 12;
            TabSelectProps.FontColor = Colors[0][0];
            TabSelectProps.FontBgColor = Color.Transparent;
            TabSelectProps.FontStyle = new Themes.ThemeEnumRef<FontStyle>(null, FontStyle.Regular);


            TabBackgroundProps.BgColor = Colors[0][0];
            TabBackgroundProps.BgGradient = Themes.ThemeGradient.Down;
            TabBackgroundProps.BgGradientColor = Colors[4][1];
            TabBackgroundProps.BorderColor = Colors[1][6];
            TabBackgroundProps.BorderWidth = 2;
            TabRadius = 12;
        }
        /// <summary>
        /// Check and radio frames use the same fill, gradient end and border colors and differ in
        /// gradient direction: Down for the check box, CircleIn for the radio. Only the check frame
        /// gets a radius (3); none is assigned to the radio frame here.
        /// </summary>
        protected override void SetStateCtrlProps()
        {
            CheckFrameProps.BgColor = new Themes.ThemeColorRef(null, 4, 3);
            CheckFrameProps.BgGradient = Themes.ThemeGradient.Down;
            CheckFrameProps.BgGradientColor = new Themes.ThemeColorRef(null, 4, 0);
            CheckFrameProps.BorderColor = new Themes.ThemeColorRef(null, 1, 6);
            CheckFrameProps.BorderWidth = 2;
            CheckCheckProps.BgColor = new Themes.ThemeColorRef(null, 5, 0);
            CheckCheckProps.BorderColor = new Themes.ThemeColorRef(null, 1, 0);
            CheckCheckProps.BorderWidth = 2;
            CheckFrameRadius = 3;

            RadioFrameProps.BgColor = new Themes.ThemeColorRef(null, 4, 3);
            RadioFrameProps.BgGradient = Themes.ThemeGradient.CircleIn;
            RadioFrameProps.BgGradientColor = new Themes.ThemeColorRef(null, 4, 0);
            RadioFrameProps.BorderColor = new Themes.ThemeColorRef(null, 1, 6);
            RadioFrameProps.BorderWidth = 2;
            RadioCheckProps.BgColor = new Themes.ThemeColorRef(null, 5, 0);
            RadioCheckProps.BorderColor = new Themes.ThemeColorRef(null, 1, 0);
            RadioCheckProps.BorderWidth = 2;
        }
        /// <summary>
        /// Edit returns BmsPrimaryEditClass bound to this theme. Any other Class value goes to the
        /// base, so a custom class for another control type needs its own branch before that call.
        /// </summary>
        protected override Themes.ThemeClass AddThemeClass(PelteMex.Themes.Theme.Class type)
        {
            if (type == PelteMex.Themes.Theme.Class.Edit)
            {
                return new BmsPrimaryEditClass(this);
            }
            return base.AddThemeClass(type);
        }

        /// <summary>
        /// The list holds two background/text pairs followed by six accents, all fully opaque
        /// (alpha 255). Names come from AtlasThemeColor member names via ToString, so renaming an
        /// enum member changes the stored name. Position matters because GeneratePreviewImage reads
        /// colors by index.
        /// </summary>
        protected override Themes.ThemeColor[] GetThemeColors()
        {
            return new Themes.ThemeColor[]{
			new Themes.ThemeColor(AtlasThemeColor.Background1.ToString(),System.Drawing.Color.FromArgb(255,255,255,255)),
			new Themes.ThemeColor(AtlasThemeColor.Text1.ToString(),System.Drawing.Color.FromArgb(255,0,0,0)),
			new Themes.ThemeColor(AtlasThemeColor.Background2.ToString(),System.Drawing.Color.FromArgb(255,230,221,201)),       
			new Themes.ThemeColor(AtlasThemeColor.Text2.ToString(),System.Drawing.Color.FromArgb(255,77,37,29)),        
			new Themes.ThemeColor(AtlasThemeColor.Accent1.ToString(),System.Drawing.Color.FromArgb(255,58,121,187)),     
			new Themes.ThemeColor(AtlasThemeColor.Accent2.ToString(),System.Drawing.Color.FromArgb(255,255,183,20)),      
			new Themes.ThemeColor(AtlasThemeColor.Accent3.ToString(),System.Drawing.Color.FromArgb(255,200,0,0)),      
			new Themes.ThemeColor(AtlasThemeColor.Accent4.ToString(),System.Drawing.Color.FromArgb(255,138,197,61)),        
			new Themes.ThemeColor(AtlasThemeColor.Accent5.ToString(),System.Drawing.Color.FromArgb(255,255,118,26)),       
			new Themes.ThemeColor(AtlasThemeColor.Accent6.ToString(),System.Drawing.Color.FromArgb(255,123,0,255))};
        }

        protected override Image GeneratePreviewImage()
        {
            // Copies positions 4 through 9 of the first style set's colors, which in
            // GetThemeColors order are Accent1 to Accent6, and passes them to the overload taking
            // a color array. An index exception results if there is no first style set or it holds
            // fewer than ten colors.
            Color[] colors = new Color[6];
            colors[0] = this._styleSetList[0].Colors[4].Color;
            colors[1] = this._styleSetList[0].Colors[5].Color;
            colors[2] = this._styleSetList[0].Colors[6].Color;
            colors[3] = this._styleSetList[0].Colors[7].Color;
            colors[4] = this._styleSetList[0].Colors[8].Color;
            colors[5] = this._styleSetList[0].Colors[9].Color;
            return GeneratePreviewImage(colors);
        }


        protected override PelteMex.Themes.ThemePropSetup[] GetThemePropSetup()
        {
            PelteMex.Themes.ThemePropSetup[] props = new PelteMex.Themes.ThemePropSetup[4];
            // Shared defaults are applied to all four presets first, and the named blocks below
            // override them. Every preset replaces the Rectangle shape, so it never survives. The
            // FontColor Colors[1][0] does survive for "White Face" and "Round", which set none of
            // their own.
            for (int i = 0; i < props.Length; ++i)
            {
                props[i] = new PelteMex.Themes.ThemePropSetup(this, null);
                props[i].Shape = Themes.ShapeType.Rectangle;
                props[i].BorderStyle = Themes.ThemeLineStyle.Solid;
                props[i].FontSize = 14;
                props[i].FontColor = Colors[1][0];
                props[i].FontBgColor = Color.Transparent;
                props[i].FontStyle = new Themes.ThemeEnumRef<FontStyle>(null, FontStyle.Regular);
            }
            // Fill and gradient end are both reference (0,1), and with gradient None the result is
            // a flat fill.
            props[0].Name = "Default";
            props[0].BgColor = new Themes.ThemeColorRef(null, 0, 1);
            props[0].BgGradient = Themes.ThemeGradient.None;
            props[0].BgGradientColor = new Themes.ThemeColorRef(null, 0, 1);
            props[0].BorderColor = new Themes.ThemeColorRef(null, 0, 6);
            props[0].BorderWidth = 2;
            props[0].Shape = Themes.ShapeType.RoundedRect2;
            props[0].FontColor = Colors[1][0];

            // The gradient end (0,4) is assigned, but gradient None leaves the fill flat at (0,0).
            // Font Colors[0][0] is drawn on that fill.
            props[1].Name = "Colored Fill";
            props[1].BgColor = new Themes.ThemeColorRef(null, 0, 0);
            props[1].BgGradient = Themes.ThemeGradient.None;
            props[1].BgGradientColor = new Themes.ThemeColorRef(null, 0, 4);
            props[1].BorderColor = new Themes.ThemeColorRef(null, 0, 7);
            props[1].BorderWidth = 2;
            props[1].Shape = Themes.ShapeType.RoundedRect2;
            props[1].FontColor = Colors[0][0];


            // "White Face" and "Round" carry identical fill, border and font values; only the
            // shape differs, RoundedRect2 here versus Capsule below.
            props[2].Name = "White Face";
            props[2].BgColor = Colors[0][0];
            props[2].BgGradient = Themes.ThemeGradient.None;
            props[2].BgGradientColor = Colors[0][0];
            props[2].BorderColor = new Themes.ThemeColorRef(null, 0, 0);
            props[2].BorderWidth = 2;
            props[2].Shape = Themes.ShapeType.RoundedRect2;

            props[3].Name = "Round";
            props[3].BgColor = Colors[0][0];
            props[3].BgGradient = Themes.ThemeGradient.None;
            props[3].BgGradientColor = Colors[0][0];
            props[3].BorderColor = new Themes.ThemeColorRef(null, 0, 0);
            props[3].BorderWidth = 2;
            props[3].Shape = Themes.ShapeType.Capsule;
            return props;
        }

        /// <summary>
        /// The base is constructed with null as its second argument, and the constructor registers
        /// exactly one subclass.
        /// </summary>
        public class BmsPrimaryEditClass : PelteMex.Themes.ThemeEditClass
        {
            public BmsPrimaryEditClass(PelteMex.Themes.Theme theme)
                : base(theme, null)
            {
                // The subclass id sits in the System group with both numeric parts 0.
                AddSubClass(new DfltEdit(this, new PelteMex.Themes.ThemeSubClassId(PelteMex.Themes.ThemeSubClassGroup.System, 0, 0)));
            }
            class DfltEdit : PelteMex.Themes.ThemeSubClass
            {
                public DfltEdit(PelteMex.Themes.ThemeClass themeClass, PelteMex.Themes.ThemeSubClassId id)
                    : base(themeClass, "Default Text Box", id)
                {
                    // Only the fill (0,0), border (1,0) of width 2, RoundedRect1 shape and font
                    // size 16 are assigned on the inherited _prop. Every other property is left
                    // unassigned here.
                    _prop.BgColor = new Themes.ThemeColorRef(null, 0, 0);
                    _prop.BorderColor = new Themes.ThemeColorRef(null, 1, 0);
                    _prop.BorderWidth = 2;
                    _prop.Shape = Themes.ShapeType.RoundedRect1;
                    _prop.FontSize = 16;
                }
            }
        }
    }
}
