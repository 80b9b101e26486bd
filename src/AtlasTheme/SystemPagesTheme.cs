/*
 * Builds a theme for system pages whose single style set takes most of its colors from the current
 * Windows system colors, and is shown only to power users. The constructor runs in a fixed order.
 * It adds the style set, calls FinalizeSubClasses, selects style set 0, then creates and fills the
 * toggle-set properties. Last, it puts one system-pages class into each slot of the class array.
 * The preview image is built from the six accent colors. Font family, size and color are fixed
 * values rather than taken from the style set.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

using PelteMex.LWData;
using PelteMex.Core;
using PelteMex.Themes;
using PelteMex;

namespace PelteMex.AtlasTheme
{
	public class SystemPagesTheme : Theme
	{
        /// <summary>
        /// Properties for the on and off states of a toggle set, plus its corner radius; all three
        /// are filled by SetToggleSetProps during construction.
        /// </summary>
        public ThemeProp ToggleSetOnProps;
        public ThemeProp ToggleSetOffProps;
        public int ToggleSetRadius;

        public override string FriendlyName { get { return "System Pages Theme"; } }

        /// <summary>
        /// Visibility follows LWDataManager.IsPowerUser each time it is read, so it can change
        /// while the theme object lives.
        /// </summary>
        public override bool UserAccessible { get { return LWDataManager.IsPowerUser; } }

		public SystemPagesTheme(Theme parentTheme) : base(parentTheme)
		{
            _uniqueID = new Guid("C2FDA14E-EECC-4C68-B0A1-D8FBC625ED14");

            // Keep this order: GeneratePreviewImage reads indexes 4 to 9, which here are Accent1
            // through Accent6.
            ThemeColor[] styleSet1Colors =
            {
                new ThemeColor(AtlasThemeColor.Background1.ToString(), SystemColors.Control),          
                new ThemeColor(AtlasThemeColor.Text1.ToString(), SystemColors.ControlText),
                new ThemeColor(AtlasThemeColor.Background2.ToString(), SystemColors.Window),
                new ThemeColor(AtlasThemeColor.Text2.ToString(), SystemColors.WindowText),
                new ThemeColor(AtlasThemeColor.Accent1.ToString(), SystemColors.GradientActiveCaption),
                new ThemeColor(AtlasThemeColor.Accent2.ToString(), SystemColors.GradientInactiveCaption),
                new ThemeColor(AtlasThemeColor.Accent3.ToString(), Color.Green),
                new ThemeColor(AtlasThemeColor.Accent4.ToString(), Color.Blue),
                new ThemeColor(AtlasThemeColor.Accent5.ToString(), SystemColors.ControlLight),
                new ThemeColor(AtlasThemeColor.Accent6.ToString(), Color.FromArgb(255, 60, 60, 60)),
            };

            StyleSet styleSet1 = new StyleSet(this, "System Pages", styleSet1Colors);
            _styleSetList.Add(styleSet1);

            // This runs before the class array below is filled, and before the toggle properties
            // exist.
            FinalizeSubClasses();
            CurStyleSet = 0;

            // Both property sets are created with no parent before SetToggleSetProps fills them.
            // Being virtual, that call reaches a derived override before the derived constructor
            // body runs.
            ToggleSetOnProps = new ThemeProp(this, null);
            ToggleSetOffProps = new ThemeProp(this, null);
            SetToggleSetProps();
            
            // Each control kind, indexed by Class, gets its system pages class.
            _classArray[(int)Class.Window] = new SystemPagesWindowClass(this);
            _classArray[(int)Class.Button] = new SystemPagesButtonClass(this);
            _classArray[(int)Class.Edit] = new SystemPagesEditClass(this);
            _classArray[(int)Class.Groupbox] = new SystemPagesGroupboxClass(this);
            _classArray[(int)Class.Line] = new SystemPagesLineClass(this);
            _classArray[(int)Class.TabControl] = new SystemPagesTabControlClass(this);
            _classArray[(int)Class.StateControl] = new SystemPagesStateControlClass(this);
            _classArray[(int)Class.ComboBox] = new SystemPagesComboBoxClass(this);
            _classArray[(int)Class.ScrollBar] = new SystemPagesScrollBarClass(this);
        }

        protected override Image GeneratePreviewImage()
        {
            Color[] colors = new Color[6];
            // Indexes 4 to 9 of the first style set are copied in order; a style set with fewer
            // than ten colors would throw here.
            colors[0] = _styleSetList[0].Colors[4].Color;
            colors[1] = _styleSetList[0].Colors[5].Color;
            colors[2] = _styleSetList[0].Colors[6].Color;
            colors[3] = _styleSetList[0].Colors[7].Color;
            colors[4] = _styleSetList[0].Colors[8].Color;
            colors[5] = _styleSetList[0].Colors[9].Color;
            return GeneratePreviewImage(colors);
        }

        public override string FontFamily { get { return "Verdana"; } }

        public override int FontSize { get { return 14; } }

        public override Color FontColor { get { return Color.FromArgb(255, 45, 45, 45); } }

        protected virtual void SetToggleSetProps()
        {
            // The on state is a flat mid gray with no gradient. The off state is near-white fading
            // downward to a lighter gray. Both share the same gray 1-pixel border.
            ToggleSetOnProps.BgColor = new ThemeColorRef(Color.FromArgb(255, 188, 188, 188));
            ToggleSetOnProps.BgGradient = ThemeGradient.None;
            ToggleSetOnProps.BorderColor = new ThemeColorRef(Color.FromArgb(255, 153, 153, 153));
            ToggleSetOnProps.BorderWidth = 1;

            ToggleSetOffProps.BgColor = new ThemeColorRef(Color.FromArgb(255, 253, 253, 253));
            ToggleSetOffProps.BgGradient = ThemeGradient.Down;
            ToggleSetOffProps.BgGradientColor = new ThemeColorRef(Color.FromArgb(255, 231, 231, 231));
            ToggleSetOffProps.BorderColor = new ThemeColorRef(Color.FromArgb(255, 153, 153, 153));
            ToggleSetOffProps.BorderWidth = 1;
            // The radius is set here with the colors, so an override of this method must also set
            // it.
            ToggleSetRadius = 6;
        }
	}
}
