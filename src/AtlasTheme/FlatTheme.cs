/*
 * Builds a flat-styled theme with one style set named "Default". The constructor first makes that
 * style set from a ten-entry palette and four property setups, then selects it. It next fills the
 * control-specific property groups for tabs, groupboxes and check/radio controls, and finally
 * registers nine control classes. The protected virtual Get/Set methods are hooks a derived theme
 * can override. Because the base constructor calls them, C# runs any override before the derived
 * class's own constructor body.
 */
using System;
using System.Drawing;
using PelteMex.Themes;
using PelteMex.LWData;

namespace PelteMex.AtlasTheme
{
	public class FlatTheme : Theme
	{
        public ThemeProp TabProps;
        public ThemeProp TabSelectProps;
        public ThemeProp TabBackgroundProps;
        public ThemeProp TabNoBackgroundProps;
        public int TabRadius;

        public ThemeProp GroupboxProps;
        public ThemeProp GroupboxBodyProps;
        public int GroupboxRadius;

        public ThemeProp CheckFrameProps;
        public ThemeProp CheckCheckProps;

        public ThemeProp RadioFrameProps;
        public ThemeProp RadioCheckProps;

        public int CheckFrameRadius;

        /// <summary>
        /// Parsed afresh from the same constant string on each call, so every FlatTheme gets an
        /// equal ID. A derived theme overrides this to give itself a different _uniqueID.
        /// </summary>
        protected virtual Guid GetThemeGuid() { return new Guid("FA8ED766-6BE5-4478-9AE7-C16470A569B0"); }

        public override string FriendlyName
        {
            get { return "Flat Theme"; }
        }

        public override string FontFamily
        {
            get { return "Verdana"; }
        }

        public override int FontSize
        {
            get { return 14; }
        }

        public override bool UserAccessible
        {
            // Re-read from LWDataManager on every get, so the theme's visibility follows the
            // current power-user flag rather than the flag at construction.
            get { return LWDataManager.IsPowerUser; }
        }

        public FlatTheme(Theme parentTheme)
            : base(parentTheme)
        {
            _uniqueID = GetThemeGuid();

            // The palette from GetThemeColors is handed to the style set here.
            // GeneratePreviewImage later reads it back through _styleSetList[0].Colors.
            StyleSet styleSet = new StyleSet(this, "Default", GetThemeColors());
            this._styleSetList.Add(styleSet);
            // Positions 4 through 9 of the GetThemeColors array are Accent1 through Accent6.
            // Reordering that array shifts which colors get property sets.
            int[] indices = new int[] { 4, 5, 6, 7, 8, 9 };
            styleSet.GeneratePropertySet(indices, GetThemePropSetup());
            this.FinalizeSubClasses();

            // Index 0 is the single style set added above, so this selects "Default".
            this.CurStyleSet = 0;

            // The ThemeProp objects must exist before SetTabProps runs. It only assigns members on
            // them and would hit a null field if called first.
            TabProps = new ThemeProp(this, null);
            TabSelectProps = new ThemeProp(this, null);
            TabBackgroundProps = new ThemeProp(this, null);
            TabNoBackgroundProps = new ThemeProp(this, null);
            SetTabProps();

            GroupboxProps = new ThemeProp(this, null);
            GroupboxBodyProps = new ThemeProp(this, null);
            SetGroupboxProps();

            CheckFrameProps = new ThemeProp(this, null);
            CheckCheckProps = new ThemeProp(this, null);
            RadioFrameProps = new ThemeProp(this, null);
            RadioCheckProps = new ThemeProp(this, null);
            SetStateCtrlProps();

			// Each slot is indexed by the enum value cast to int. AddThemeClass handles all nine
			// types listed here, so none of these slots receives null.
			_classArray[(int)Class.Window] = AddThemeClass(Theme.Class.Window);
			_classArray[(int)Class.Button] = AddThemeClass(Theme.Class.Button);
			_classArray[(int)Class.Edit] = AddThemeClass(Theme.Class.Edit);
			_classArray[(int)Class.Groupbox] = AddThemeClass(Theme.Class.Groupbox);
			_classArray[(int)Class.Line] = AddThemeClass(Theme.Class.Line);
			_classArray[(int)Class.TabControl] = AddThemeClass(Theme.Class.TabControl);
			_classArray[(int)Class.StateControl] = AddThemeClass(Theme.Class.StateControl);
			_classArray[(int)Class.ComboBox] = AddThemeClass(Theme.Class.ComboBox);
			_classArray[(int)Class.ScrollBar] = AddThemeClass(Theme.Class.ScrollBar);
		}

		/// <summary>
		/// Maps each of the nine handled Class values to its Flat* class bound to this theme. Any
		/// other value yields null.
		/// </summary>
		protected virtual ThemeClass AddThemeClass(Class type)
		{
			if (type == Theme.Class.Window)
				return new FlatWindowClass(this);
			else if (type == Theme.Class.Button)
				return new FlatButtonClass(this);
			else if (type == Theme.Class.Edit)
				return new FlatEditClass(this);
			else if (type == Theme.Class.Groupbox)
				return new FlatGroupboxClass(this);
			else if (type == Theme.Class.Line)
				return new FlatLineClass(this);
			else if (type == Theme.Class.TabControl)
				return new FlatTabControlClass(this);
			else if (type == Theme.Class.StateControl)
				return new FlatStateControlClass(this);
			else if (type == Theme.Class.ComboBox)
				return new FlatComboBoxClass(this);
			else if (type == Theme.Class.ScrollBar)
				return new FlatScrollBarClass(this);
			else
				return null;
		}

        /// <summary>
        /// Unselected tabs use the literal fill 255,204,51, which matches the Accent2 palette entry
        /// but is not linked to it. Selected tabs and the tab background use 255,255,204. All three
        /// have transparent, zero-width borders.
        /// </summary>
        protected virtual void SetTabProps()
        {
            TabProps.BgColor = Color.FromArgb(255, 255, 204, 51);
            TabProps.BgGradient = ThemeGradient.None;
            TabProps.BgGradientColor = Color.FromArgb(255, 255, 204, 51);
            TabProps.BorderColor = Color.Transparent;
            TabProps.BorderWidth = 0;
            TabProps.FontSize = 14;
            TabProps.FontColor = Color.Black;
            TabProps.FontBgColor = Color.Transparent;
            TabProps.FontStyle = new ThemeEnumRef<FontStyle>(null, FontStyle.Regular);

            TabSelectProps.BgColor = Color.FromArgb(255, 255, 255, 204);
            TabSelectProps.BgGradient = ThemeGradient.None;
            TabSelectProps.BgGradientColor = Color.FromArgb(255, 255, 255, 204);
            TabSelectProps.BorderColor = Color.Transparent;
            TabSelectProps.BorderWidth = 0;
            TabSelectProps.FontSize = 14;
            TabSelectProps.FontColor = Color.Black;
            TabSelectProps.FontBgColor = Color.Transparent;
            TabSelectProps.FontStyle = new ThemeEnumRef<FontStyle>(null, FontStyle.Regular);

            TabBackgroundProps.BgColor = Color.FromArgb(255, 255, 255, 204);
            TabBackgroundProps.BorderColor = Color.Transparent;
            TabBackgroundProps.BorderWidth = 0;
            TabBackgroundProps.Shape = ShapeType.Rectangle;

            // Fully transparent fill and border, so a tab area using these props draws nothing of
            // its own.
            TabNoBackgroundProps.BgColor = Color.Transparent;
            TabNoBackgroundProps.BorderColor = Color.Transparent;
            TabNoBackgroundProps.BorderWidth = 0;
            TabNoBackgroundProps.Shape = ShapeType.Rectangle;

            TabRadius = 0;
        }

        protected virtual void SetGroupboxProps()
        {
            // Unlike the tab props, these colors are ThemeColorRef values rather than fixed Color
            // literals. The one exception is FontBgColor.
            GroupboxProps.BgColor = new ThemeColorRef(null, 2, 1);
            GroupboxProps.BgGradient = ThemeGradient.None;
            GroupboxProps.BgGradientColor = new ThemeColorRef(null, 2, 4);
            GroupboxProps.BorderColor = new ThemeColorRef(null, 1, 0);
            GroupboxProps.BorderWidth = 2;
            GroupboxProps.Shape = ShapeType.Rectangle;            
            GroupboxProps.FontSize = 14;
            GroupboxProps.FontColor = new ThemeColorRef(null, 1, 0);
            GroupboxProps.FontBgColor = Color.Transparent;
            GroupboxProps.FontStyle = new ThemeEnumRef<FontStyle>(null, FontStyle.Regular);

            GroupboxBodyProps.BgColor = new ThemeColorRef(null, 0, 0);
            GroupboxBodyProps.BgGradient = ThemeGradient.None;
            // The body border is a fixed black, while the header border is a ThemeColorRef.
            // Changing one does not change the other.
            GroupboxBodyProps.BorderColor = Color.Black;
            GroupboxBodyProps.BorderWidth = 2;
            GroupboxBodyProps.Shape = ShapeType.Rectangle;

            GroupboxRadius = 0;
        }

        /// <summary>
        /// Check boxes get a rectangular white frame with BorderWidth 0 and a green Checkmark.
        /// Radio buttons get a circular white frame with BorderWidth 1 and a blue filled circle.
        /// </summary>
        protected virtual void SetStateCtrlProps()
        {
            CheckFrameProps.Shape = ShapeType.Rectangle;
            CheckFrameProps.BgGradient = ThemeGradient.None;
            CheckFrameProps.BgColor = Color.White;
            CheckFrameProps.BorderColor = new ThemeColorRef(null, 1, 4);
            CheckFrameProps.BorderWidth = 0;

            CheckCheckProps.Shape = ShapeType.Checkmark;
            CheckCheckProps.BgColor = Color.Green;
            CheckCheckProps.BorderColor = Color.Green;

            CheckFrameRadius = 0;

            RadioFrameProps.Shape = ShapeType.Circle;
            RadioFrameProps.BgGradient = ThemeGradient.None;
            RadioFrameProps.BgColor = Color.White;
            RadioFrameProps.BorderColor = new ThemeColorRef(null, 1, 4);
            RadioFrameProps.BorderWidth = 1;

            RadioCheckProps.Shape = ShapeType.Circle;
            // Radio dot fill 51,153,255 equals the Accent5 palette entry but is a literal, with a
            // darker 21,95,147 border.
            RadioCheckProps.BorderColor = Color.FromArgb(255, 21, 95, 147);
            RadioCheckProps.BgColor = Color.FromArgb(255, 51, 153, 255);
            RadioCheckProps.BgGradient = ThemeGradient.None;
            RadioCheckProps.BgGradientColor = Color.FromArgb(255, 51, 153, 255);
        }        

        /// <summary>
        /// Order is significant. Index 0 Background1, 1 Text1, 2 Background2, 3 Text2, then 4–9
        /// Accent1–Accent6, which the constructor and GeneratePreviewImage address by position.
        /// Leading zeros such as 051 are plain decimal in C#, so 051 is 51. Every entry is fully
        /// opaque (alpha 255).
        /// </summary>
        protected virtual ThemeColor[] GetThemeColors()
        {
            ThemeColor[] colorList = new ThemeColor[]
            {
				new ThemeColor(AtlasThemeColor.Background1.ToString(), Color.FromArgb(255, 051, 051, 051)),
				new ThemeColor(AtlasThemeColor.Text1.ToString(), Color.FromArgb(255, 000, 000, 000)),
				new ThemeColor(AtlasThemeColor.Background2.ToString(), Color.FromArgb(255, 153, 153, 153)),
				new ThemeColor(AtlasThemeColor.Text2.ToString(), Color.FromArgb(255, 255, 255, 255)),
				new ThemeColor(AtlasThemeColor.Accent1.ToString(), Color.FromArgb(255, 221, 26, 31)),
				new ThemeColor(AtlasThemeColor.Accent2.ToString(), Color.FromArgb(255, 255, 204, 051)),
				new ThemeColor(AtlasThemeColor.Accent3.ToString(), Color.FromArgb(255, 247, 255, 035)),
				new ThemeColor(AtlasThemeColor.Accent4.ToString(), Color.FromArgb(255, 029, 180, 021)),
				new ThemeColor(AtlasThemeColor.Accent5.ToString(), Color.FromArgb(255, 051, 153, 255)),
				new ThemeColor(AtlasThemeColor.Accent6.ToString(), Color.FromArgb(255, 255, 035, 147)),
            };
            return colorList;
        }

        /// <summary>
        /// Takes the six accent colors (palette indices 4–9) from the first style set and passes
        /// them to the base overload. It therefore only works once the constructor has added that
        /// style set.
        /// </summary>
        protected override System.Drawing.Image GeneratePreviewImage()
        {
            Color[] colors = new Color[6];
            colors[0] = this._styleSetList[0].Colors[4].Color;
            colors[1] = this._styleSetList[0].Colors[5].Color;
            colors[2] = this._styleSetList[0].Colors[6].Color;
            colors[3] = this._styleSetList[0].Colors[7].Color;
            colors[4] = this._styleSetList[0].Colors[8].Color;
            colors[5] = this._styleSetList[0].Colors[9].Color;
            return GeneratePreviewImage(colors);
        }

        /// <summary>
        /// Produces four setups that share the defaults set in the loop and then differ by name and
        /// fill. Their array order is the order passed to GeneratePropertySet.
        /// </summary>
        protected virtual ThemePropSetup[] GetThemePropSetup()
        {
            ThemePropSetup[] propTypes = new ThemePropSetup[4];
            // Shared defaults: rectangle shape, solid border, size-14 regular font, transparent
            // font background and font color Colors[1][0]. Each setup below overrides only some of
            // these.
            for (int i = 0; i < propTypes.Length; i++)
            {
                propTypes[i] = new ThemePropSetup(this, null);
                propTypes[i].Shape = ShapeType.Rectangle;
                propTypes[i].BorderStyle = ThemeLineStyle.Solid;
                propTypes[i].FontSize = 14;
                propTypes[i].FontColor = Colors[1][0];
                propTypes[i].FontBgColor = Color.Transparent;
                propTypes[i].FontStyle = new ThemeEnumRef<FontStyle>(null, FontStyle.Regular);
            }

            //Default
            propTypes[0].Name = "Default";
            propTypes[0].BgColor = new ThemeColorRef(null, 0, 1);
            propTypes[0].BgGradient = ThemeGradient.None;
            propTypes[0].BgGradientColor = new ThemeColorRef(null, 0, 3);
            propTypes[0].BorderColor = Color.Black;
            propTypes[0].BorderWidth = 0;
            propTypes[0].Shape = ShapeType.Rectangle;

            //Colored Fill
            propTypes[1].Name = "Colored Fill";
            propTypes[1].BgColor = new ThemeColorRef(null, 0, 0);
            propTypes[1].BgGradient = ThemeGradient.None;
            propTypes[1].BgGradientColor = new ThemeColorRef(null, 0, 4);
            propTypes[1].BorderColor = new ThemeColorRef(null, 0, 7);
            propTypes[1].BorderWidth = 0;
            propTypes[1].Shape = ShapeType.Rectangle;            
            // Replaces the loop's Colors[1][0] font color for this setup only.
            propTypes[1].FontColor = Colors[3][5];

            //Opaque White Fill
            propTypes[2].Name = "White Face";
            propTypes[2].BgColor = Color.White;
            propTypes[2].BgGradient = ThemeGradient.None;
            // The gradient color is set even though BgGradient is None. It is therefore carried in
            // the setup but not selected as the fill style here.
            propTypes[2].BgGradientColor = Colors[0][0];
            propTypes[2].BorderColor = new ThemeColorRef(null, 0, 0);
            propTypes[2].BorderWidth = 2;
            propTypes[2].Shape = ShapeType.Rectangle;
            propTypes[2].FontColor = Color.Black;

            //Round
            propTypes[3].Name = "Round";
            propTypes[3].BgColor = Color.White;
            propTypes[3].BgGradient = ThemeGradient.None;
            propTypes[3].BgGradientColor = Colors[0][0];
            propTypes[3].BorderColor = new ThemeColorRef(null, 0, 0);
            propTypes[3].BorderWidth = 2;
            // Apart from its name, "Round" matches "White Face" in every value except Shape:
            // Capsule instead of Rectangle.
            propTypes[3].Shape = ShapeType.Capsule;
            propTypes[3].FontColor = Color.Black;

            return propTypes;
        }
	}
}
