/*
 * Builds the whole theme in its constructor. It registers one style set of ten named colors and
 * derives property sets from four base styles and the six accent colors. It then fills the class
 * array with the control classes for windows, buttons, edits, group boxes, lines, tabs,
 * checkboxes, combo boxes and scroll bars. The style set must be added before property sets are
 * generated and before CurStyleSet selects it. GeneratePreviewImage reads that same first style
 * set to build a thumbnail from its accents.
 */
using System;
using System.Drawing;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
    // The color scheme type: standard colors for light-on-dark and dark-on-light schemes
	public enum AtlasThemeColor
	{
		// Color indices
		Background1, Text1, Background2, Text2, Accent1, Accent2, Accent3, Accent4, Accent5, Accent6,       //Base colors
        /// <summary>
        /// Mapped names reuse the value of the color they alias, so Hyperlink equals Accent2 (5)
        /// and FillText equals Text1 (1); they index the same slot and are not extra colors.
        /// </summary>
        Hyperlink = Accent2, LabelText = Accent3, FillText = Text1, BorderText = Text2,						//Color mappings
        ThemeShading1, ThemeShading2, ThemeShading3, ThemeShading4, ThemeShading5							//Theme Color Shadings
    }


	public class AtlasTheme : Theme
	{
		public override string FriendlyName
		{
			get { return "Evnelia Standard Theme"; }
		}


		public AtlasTheme( Theme parentTheme ) : base( parentTheme )
		{
			// A fixed identifier, so every instance of this theme reports the same id.
			_uniqueID = new Guid("E2E4C59A-BA29-4789-8BE9-CDADD7EF7414");

			// colors for the first style set
			ThemeColor[] colorsSet1 = new ThemeColor[] { 
				new ThemeColor(AtlasThemeColor.Background1.ToString(),Color.FromArgb(255,255,255,255)),			// Background1
				new ThemeColor(AtlasThemeColor.Text1.ToString(),Color.FromArgb(255,0,0,0)),						// Text1
                new ThemeColor(AtlasThemeColor.Background2.ToString(),Color.FromArgb(255,238,236,225)),        // Background2
				new ThemeColor(AtlasThemeColor.Text2.ToString(),Color.FromArgb(255,31,73,125)),                 // Text2

				new ThemeColor(AtlasThemeColor.Accent1.ToString(),Color.FromArgb(255,79,129,189)),              // Accent1
				new ThemeColor(AtlasThemeColor.Accent2.ToString(),Color.FromArgb(255,192,80,77)),                // Accent2
				new ThemeColor(AtlasThemeColor.Accent3.ToString(),Color.FromArgb(255,155,187,89)),                // Accent3
				new ThemeColor(AtlasThemeColor.Accent4.ToString(),Color.FromArgb(255,128,100,162)),            // Accent4
				new ThemeColor(AtlasThemeColor.Accent5.ToString(),Color.FromArgb(255,75,172,198)),              // Accent5
				new ThemeColor(AtlasThemeColor.Accent6.ToString(),Color.FromArgb(255,247,150,70))				// Accent6
				};

			// a layout theme for the first and only style set in this layout theme.
			StyleSet style11 = new StyleSet( this, "Xpress Default", colorsSet1 );

			// Added first, so it sits at index 0, the slot that CurStyleSet = 0 and
			// GeneratePreviewImage both use.
			_styleSetList.Add( style11 );

			// Four base styles. The loop gives each a rectangle shape and a solid border; Colored
			// Fill keeps the rectangle and the other three override it with a rounded shape below.
			ThemePropSetup[] styleItems = new ThemePropSetup[4];
			for(int i=0; i<styleItems.Length; ++i) 
			{
				styleItems[i] = new ThemePropSetup(this,null);
				styleItems[i].Shape = ShapeType.Rectangle;
				styleItems[i].BorderStyle = ThemeLineStyle.Solid;
			}

			styleItems[0].Name = "Standard Button";
			styleItems[0].BgColor = new ThemeColorRef( Color.White );
			styleItems[0].BgGradient = ThemeGradient.None;
			styleItems[0].BgGradientColor = new ThemeColorRef( Color.White );
			styleItems[0].BorderColor = new ThemeColorRef( null, 4, 0 );
			styleItems[0].BorderWidth = 2;
			styleItems[0].Shape = ShapeType.RoundedRect1;

			styleItems[1].Name = "Colored Fill";
			styleItems[1].BgColor = new ThemeColorRef( null, 0, 0 );
			styleItems[1].BgGradient = ThemeGradient.None;
			styleItems[1].BgGradientColor = new ThemeColorRef( Color.White );
			styleItems[1].BorderColor = new ThemeColorRef( null, 0, 5 );
			styleItems[1].BorderWidth = 1;

			styleItems[2].Name = "Gradient Fill 1";
			styleItems[2].BgColor = new ThemeColorRef( null, 0, 0 );
			styleItems[2].BgGradient = ThemeGradient.VerticalOut;
			styleItems[2].BgGradientColor = new ThemeColorRef( null, 0, 5 );
			styleItems[2].BorderColor = new ThemeColorRef( Color.White );
			styleItems[2].BorderWidth = 3;
			styleItems[2].Shape = ShapeType.RoundedRect1;

			styleItems[3].Name = "Gradient Fill 2";
			styleItems[3].BgColor = new ThemeColorRef( null, 0, 0 );
			styleItems[3].BgGradient = ThemeGradient.CircleOut;
			styleItems[3].BgGradientColor = new ThemeColorRef( Color.White );
			styleItems[3].BorderColor = new ThemeColorRef( null, 0, 2 );
			styleItems[3].BorderWidth = 2;
			styleItems[3].Shape = ShapeType.RoundedRect3;

			// Positions 4 through 9 are where colorsSet1 places Accent1 to Accent6, so the six
			// accents are passed along with the four base styles.
			int[] propSetsColoredNames = new int[6] { 4, 5, 6, 7, 8, 9 };
			style11.GeneratePropertySet( propSetsColoredNames, styleItems );

			FinalizeSubClasses();

			// Selects the style set at index 0, the only one added above.
			CurStyleSet = 0;

			// Here is the window class
			_classArray[(int)Class.Window] = new AtlasWindowClass(this);

			// Here are the button classes
			_classArray[(int)Class.Button] = new AtlasButtonClass(this);

			_classArray[(int)Class.Edit] = new AtlasEditClass(this);

			_classArray[(int)Class.Groupbox] = new AtlasGroupboxClass(this);		

			_classArray[(int)Class.Line] = new AtlasLineClass(this);		// The Line Class

			_classArray[(int)Class.TabControl] = new AtlasTabControlClass(this);

			_classArray[(int)Class.StateControl] = new AtlasStateControlClass(this);	// checkbox

			_classArray[(int)Class.ComboBox] = new AtlasComboBoxClass(this);

			_classArray[(int)Class.ScrollBar] = new AtlasScrollBarClass(this);		// The ScrollBarClass
		}

		
		/// <summary>
		/// Collects the six colors at positions 4 to 9 of the first style set, the positions that
		/// hold the accents in colorsSet1, and hands them to the base overload that takes a color
		/// array.
		/// </summary>
		protected override Image GeneratePreviewImage()
		{
			Color[] c = new Color[6];

			c[0] = _styleSetList[0].Colors[4].Color;
			c[1] = _styleSetList[0].Colors[5].Color;
			c[2] = _styleSetList[0].Colors[6].Color;
            c[3] = _styleSetList[0].Colors[7].Color;
            c[4] = _styleSetList[0].Colors[8].Color;
            c[5] = _styleSetList[0].Colors[9].Color;

			return GeneratePreviewImage( c );
		}
	}
}
