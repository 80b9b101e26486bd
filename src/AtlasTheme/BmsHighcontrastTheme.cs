/*
 * Defines a second variant of BmsDfltTheme that changes only its identity, display name, palette,
 * preview and style presets. Group box, tab and check/radio styling are left to the base class.
 * The presets read the palette through the inherited Colors table and ThemeColorRef values, so
 * reordering GetThemeColors changes what each preset draws.
 */
using System;
using System.Drawing;

using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
   public class BmsHighcontrastTheme : BmsDfltTheme
   {
      /// <summary>
      /// A constant GUID distinct from the print theme's, so the two variants report different
      /// identities.
      /// </summary>
      protected override Guid GetThemeGuid()
      {
         return new Guid("D8D62D82-63B6-4518-9785-4D3A1C267081");
      }
      public override string FriendlyName
      {
         get { return "Evnelia High Contrast Theme"; }
      }

      public BmsHighcontrastTheme(Theme parentTheme) : base(parentTheme)
      {
      }

      /// <summary>
      /// Holds ten entries in a fixed order: two background/text pairs, then six accents.
      /// Background2 is an off-white (230, 221, 201) paired with a dark Text2 (77, 37, 29), rather
      /// than the pure white and black of the first pair.
      /// </summary>
      protected override ThemeColor[] GetThemeColors()
      {
         return new ThemeColor[]
                   {
                      new ThemeColor(AtlasThemeColor.Background1.ToString(), Color.FromArgb(255, 255, 255, 255)),
                      new ThemeColor(AtlasThemeColor.Text1.ToString(),       Color.FromArgb(255, 0, 0, 0)),

                      new ThemeColor(AtlasThemeColor.Background2.ToString(), Color.FromArgb(255, 230, 221, 201)),
                      new ThemeColor(AtlasThemeColor.Text2.ToString(),       Color.FromArgb(255, 77, 37, 29)),

                      new ThemeColor(AtlasThemeColor.Accent1.ToString(),     Color.FromArgb(255, 58, 144, 166)),
                      new ThemeColor(AtlasThemeColor.Accent2.ToString(),     Color.FromArgb(255, 240, 174, 26)),
                      new ThemeColor(AtlasThemeColor.Accent3.ToString(),     Color.FromArgb(255, 193, 44, 49)),
                      new ThemeColor(AtlasThemeColor.Accent4.ToString(),     Color.FromArgb(255, 131, 170, 56)),
                      new ThemeColor(AtlasThemeColor.Accent5.ToString(),     Color.FromArgb(255, 148, 66, 15)),
                      new ThemeColor(AtlasThemeColor.Accent6.ToString(),     Color.FromArgb(255, 72, 88, 139)),
                   };
      }

      /// <summary>
      /// Unlike the print theme, the preview uses only two colours, at positions 4 and 5 of the
      /// first style set. GetThemeColors puts Accent1 and Accent2 at those positions.
      /// </summary>
      protected override Image GeneratePreviewImage()
      {
         return GeneratePreviewImage(new Color[]{ _styleSetList[0].Colors[4].Color, 
                                                    _styleSetList[0].Colors[5].Color});
      }

      /// <summary>
      /// Builds four presets. The loop sets shared border style and font values on each one. Each
      /// preset then sets its own fill, border and shape, so the loop's Rectangle shape never
      /// remains.
      /// </summary>
      protected override ThemePropSetup[] GetThemePropSetup()
	  {
		 ThemePropSetup[] propSetupCollection = new ThemePropSetup[4];

		 for (int i = 0; i < propSetupCollection.Length; i++)
		 {
			 propSetupCollection[i] = new ThemePropSetup(this);
			 propSetupCollection[i].Shape = ShapeType.Rectangle;
			 propSetupCollection[i].BorderStyle = ThemeLineStyle.Solid;
			 propSetupCollection[i].FontSize = 14;
			 propSetupCollection[i].FontColor = Colors[1][0];
			 propSetupCollection[i].FontBgColor = Color.Transparent;
			 propSetupCollection[i].FontStyle = FontStyle.Regular;
		 }

		 // Default blends ThemeColorRef(null, 0, 1) with Colors[0][0] using a DownLeft gradient.
		 // It has a 1-pixel border from Colors[0][6].
		 propSetupCollection[0].Name = "Default";
         propSetupCollection[0].BgColor = new ThemeColorRef(null, 0, 1);
         propSetupCollection[0].BgGradient = ThemeGradient.DownLeft;
         propSetupCollection[0].BgGradientColor = Colors[0][0];
         propSetupCollection[0].BorderColor = Colors[0][6];
         propSetupCollection[0].BorderWidth = 1;
         propSetupCollection[0].Shape = ShapeType.RoundedRect2;

		 // Colored Fill uses a Down gradient between two ThemeColorRef values and a 1-pixel
		 // border.
		 propSetupCollection[1].Name = "Colored Fill";
         propSetupCollection[1].BgColor = new ThemeColorRef(null, 0, 0);
         propSetupCollection[1].BgGradient = ThemeGradient.Down;
         propSetupCollection[1].BgGradientColor = new ThemeColorRef(null, 0, 4);
         propSetupCollection[1].BorderColor = new ThemeColorRef(null, 0, 7);
         propSetupCollection[1].BorderWidth = 1;
         propSetupCollection[1].Shape = ShapeType.RoundedRect1;
         // This is the only preset that overrides the loop's font colour, replacing Colors[1][0]
         // with Colors[0][0].
         propSetupCollection[1].FontColor = Colors[0][0];

		 // White Face and Round match the print theme's versions exactly: the same fill, a 2-pixel
		 // border and a RoundedRect2 or Capsule shape.
		 propSetupCollection[2].Name = "White Face";
         propSetupCollection[2].BgColor = Colors[0][0];
         propSetupCollection[2].BgGradient = ThemeGradient.None;
         propSetupCollection[2].BgGradientColor = Colors[0][0];
         propSetupCollection[2].BorderColor = new ThemeColorRef(null, 0, 0);
         propSetupCollection[2].BorderWidth = 2;
         propSetupCollection[2].Shape = ShapeType.RoundedRect2;

		 propSetupCollection[3].Name = "Round";
         propSetupCollection[3].BgColor = Colors[0][0];
         propSetupCollection[3].BgGradient = ThemeGradient.None;
         propSetupCollection[3].BgGradientColor = Colors[0][0];
         propSetupCollection[3].BorderColor = new ThemeColorRef(null, 0, 0);
         propSetupCollection[3].BorderWidth = 2;
         propSetupCollection[3].Shape = ShapeType.Capsule;

         return propSetupCollection;
      }
   }
}
