/*
 * Supplies a print-oriented theme built on BmsDfltTheme by overriding its hooks: a fixed identity
 * and display name, a ten-entry palette, group box, tab and check/radio styling, a preview image
 * and four named style presets. The styling methods read palette entries through the inherited
 * Colors table or build ThemeColorRef values, so what they draw depends on the palette that
 * GetThemeColors supplies. Both backgrounds are white and both text colours black, while Accent2
 * to Accent6 keep distinct colours.
 */
using System;
using System.Drawing;

using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	///<summary>Theme for Evnelia print colors.</summary>
	public class BmsBlackAndWhiteTheme: BmsDfltTheme
	{
      /// <summary>
      /// A constant GUID, so every instance reports the same identity; changing the string changes
      /// that identity.
      /// </summary>
      protected override Guid GetThemeGuid()
      {
         return new Guid("EA6E5545-3C37-4339-9F68-D8BD7B632C40");
      }
      public override string FriendlyName
      {
         get { return "Evnelia Print Theme"; }
      }

      public BmsBlackAndWhiteTheme(Theme parentTheme) : base(parentTheme)
		{
		}

      /// <summary>
      /// Styles the group box header and its body. The header uses ThemeColorRef values with white,
      /// regular, size-14 text on a transparent text background. The body reads directly from the
      /// Colors table. Both have 2-pixel borders and no gradient.
      /// </summary>
      protected override void SetGroupboxProps()
      {
         GroupboxProps.BgColor = new ThemeColorRef(null, 4, 4);
         GroupboxProps.BgGradient = ThemeGradient.None;
         GroupboxProps.BgGradientColor = new ThemeColorRef(null, 4, 4);
         GroupboxProps.BorderColor = new ThemeColorRef(null, 1);
         GroupboxProps.BorderWidth = 2;
         GroupboxProps.Shape = ShapeType.Rectangle;

         GroupboxProps.FontSize = 14;
         GroupboxProps.FontColor = Color.White;
         GroupboxProps.FontBgColor = Color.Transparent;
         GroupboxProps.FontStyle = FontStyle.Regular;

         GroupboxBodyProps.BgColor = Colors[0][0];
         GroupboxBodyProps.BgGradient = ThemeGradient.None;
         GroupboxBodyProps.BgGradientColor = Colors[4][1];
         GroupboxBodyProps.BorderColor = Colors[1][6];
         GroupboxBodyProps.BorderWidth = 2;
         // Radius used for group boxes; the header shape set above is still a plain rectangle.
         GroupboxRadius = 12;
      }

      /// <summary>
      /// Styles unselected tabs, the selected tab and the area behind them. All three use size-12
      /// regular text in Colors[1][0] and 2-pixel borders; the selected tab differs in its fill,
      /// gradient and border colours.
      /// </summary>
      protected override void SetTabProps()
      {
         TabProps.BgColor = Colors[4][1];
         TabProps.BgGradient = ThemeGradient.None;
         TabProps.BgGradientColor = Colors[4][0];
         TabProps.BorderColor = Colors[0][7];
         TabProps.BorderWidth = 2;
         TabProps.FontSize = 12;
         TabProps.FontColor = Colors[1][0];
         TabProps.FontBgColor = Color.Transparent;
         TabProps.FontStyle = FontStyle.Regular;

         TabSelectProps.BgColor = Colors[4][4];
         TabSelectProps.BgGradient = ThemeGradient.None;
         TabSelectProps.BgGradientColor = Colors[5][0];
         TabSelectProps.BorderColor = Colors[1][0];
         TabSelectProps.BorderWidth = 2;
         TabSelectProps.FontSize = 12;
         TabSelectProps.FontColor = Colors[1][0];
         TabSelectProps.FontBgColor = Color.Transparent;
         TabSelectProps.FontStyle = FontStyle.Regular;

         // The tab background copies the group box body's fill, gradient colour, border colour,
         // border width and radius of 12, so the two containers match.
         TabBackgroundProps.BgColor = Colors[0][0];
         TabBackgroundProps.BgGradient = ThemeGradient.None;
         TabBackgroundProps.BgGradientColor = Colors[4][1];
         TabBackgroundProps.BorderColor = Colors[1][6];
         TabBackgroundProps.BorderWidth = 2;
         TabRadius = 12;
      }

      /// <summary>
      /// Check boxes and radio buttons get the same frame: a fill from ThemeColorRef(null, 0), a
      /// border from ThemeColorRef(null, 1, 6), width 2 and no gradient.
      /// </summary>
      protected override void SetStateCtrlProps()
      {
         CheckFrameProps.BgColor = new ThemeColorRef(null, 0);
         CheckFrameProps.BgGradient = ThemeGradient.None;
         CheckFrameProps.BgGradientColor = new ThemeColorRef(null, 0);
         CheckFrameProps.BorderColor = new ThemeColorRef(null, 1, 6);
         CheckFrameProps.BorderWidth = 2;

         // The check mark fills and outlines with the same reference. Only the check box frame is
         // given a radius (3) here; the radio frame is not.
         CheckCheckProps.BgColor = new ThemeColorRef(null, 1, 0);
         CheckCheckProps.BorderColor = new ThemeColorRef(null, 1, 0);
         CheckCheckProps.BorderWidth = 2;
         CheckFrameRadius = 3;

         RadioFrameProps.BgColor = new ThemeColorRef(null, 0);
         RadioFrameProps.BgGradient = ThemeGradient.None;
         RadioFrameProps.BgGradientColor = new ThemeColorRef(null, 0);
         RadioFrameProps.BorderColor = new ThemeColorRef(null, 1, 6);
         RadioFrameProps.BorderWidth = 2;

         // Unlike the check mark, the radio mark's border uses the two-argument
         // ThemeColorRef(null, 1).
         RadioCheckProps.BgColor = new ThemeColorRef(null, 1, 0);
         RadioCheckProps.BorderColor = new ThemeColorRef(null, 1);
         RadioCheckProps.BorderWidth = 2;
      }

      /// <summary>
      /// Order matters because other members address entries by position. The list is two
      /// background/text pairs followed by six accents. Background1 and Background2 are pure white,
      /// and Text1, Text2 and Accent1 are pure black.
      /// </summary>
      protected override ThemeColor[] GetThemeColors()
      {
         return new ThemeColor[]
            {
               new ThemeColor(AtlasThemeColor.Background1.ToString(), Color.FromArgb(255, 255, 255, 255)),
               new ThemeColor(AtlasThemeColor.Text1.ToString(),       Color.FromArgb(255, 0, 0, 0)),

               new ThemeColor(AtlasThemeColor.Background2.ToString(), Color.FromArgb(255, 255, 255, 255)),
               new ThemeColor(AtlasThemeColor.Text2.ToString(),       Color.FromArgb(255, 0, 0, 0)),

               new ThemeColor(AtlasThemeColor.Accent1.ToString(),     Color.FromArgb(255, 0, 0, 0)),
               new ThemeColor(AtlasThemeColor.Accent2.ToString(),     Color.FromArgb(255, 53, 92, 219)),
               new ThemeColor(AtlasThemeColor.Accent3.ToString(),     Color.FromArgb(255, 203, 5, 5)),
               new ThemeColor(AtlasThemeColor.Accent4.ToString(),     Color.FromArgb(255, 116, 175, 41)),
               new ThemeColor(AtlasThemeColor.Accent5.ToString(),     Color.FromArgb(255, 255, 120, 29)),
               new ThemeColor(AtlasThemeColor.Accent6.ToString(),     Color.FromArgb(255, 124, 5, 255)),
            };
      }

      /// <summary>
      /// Builds the preview from the six colours at positions 4 to 9 of the first style set. These
      /// are the positions GetThemeColors gives to Accent1 through Accent6.
      /// </summary>
      protected override Image GeneratePreviewImage()
      {
         return GeneratePreviewImage(new Color[]
                                  {
                     _styleSetList[0].Colors[4].Color,
                     _styleSetList[0].Colors[5].Color,
                     _styleSetList[0].Colors[6].Color,
                     _styleSetList[0].Colors[7].Color,
                     _styleSetList[0].Colors[8].Color,
                     _styleSetList[0].Colors[9].Color,
                  });
      }

      /// <summary>
      /// Returns four named style presets. The loop first gives every entry the same border style
      /// and font settings, then each preset sets its own fill, border and shape. As a result, the
      /// Rectangle shape set in the loop is replaced in all four.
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

		 // Default, White Face and Round share the same fill and border and differ only in shape:
		 // RoundedRect1, RoundedRect2 and Capsule.
		 propSetupCollection[0].Name = "Default";
         propSetupCollection[0].BgColor = Colors[0][0];
         propSetupCollection[0].BgGradient = ThemeGradient.None;
         propSetupCollection[0].BgGradientColor = Colors[0][0];
         propSetupCollection[0].BorderColor = new ThemeColorRef(null, 0, 0);
         propSetupCollection[0].BorderWidth = 2;
         propSetupCollection[0].Shape = ShapeType.RoundedRect1;

		 // Colored Fill is the only preset with a different fill and border, taken from
		 // ThemeColorRef(null, 0, 1) and ThemeColorRef(null, 0, 7).
		 propSetupCollection[1].Name = "Colored Fill";
         propSetupCollection[1].BgColor = new ThemeColorRef(null, 0, 1);
         propSetupCollection[1].BgGradient = ThemeGradient.None;
         propSetupCollection[1].BgGradientColor = Colors[0][0];
         propSetupCollection[1].BorderColor = new ThemeColorRef(null, 0, 7);
         propSetupCollection[1].BorderWidth = 2;
         propSetupCollection[1].Shape = ShapeType.RoundedRect1;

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
