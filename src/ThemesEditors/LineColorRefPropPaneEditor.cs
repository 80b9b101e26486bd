/*
 * Shows a line-color property as a 16×16 button and, when opened, hands a
 * LineColorRefPropMenuBuilder the current color, width and style values read from the shared
 * property collection under the three id constants. The button image is stretched to the full
 * bounds, and a band along the bottom shows the color reference's current value.
 */
using System.Drawing;
using System.Windows.Forms;

using PelteMex.Themes;

namespace PelteMex.ThemesEditors
{
    public class LineColorRefPropPaneEditor : ThemePropPaneEditor
    {
        /// <summary>
        /// These ids are the keys read from _propCollection and passed along with each value to the
        /// builder.
        /// </summary>
        public const int ColorPropId = 0;
        public const int WidthPropId = 1;
        public const int StylePropId = 2;

        private LineColorRefPropMenuBuilder _menu;

        public LineColorRefPropPaneEditor()
        {
            DropDownStyle = PelteMex.WinControls.PropertyDropDown.Style.Button;
            SizeForContent(16, 16);
        }

        protected override void PaintValue(Graphics g, Rectangle bounds, object value)
        {
            g.DrawImage(PelteMex.DesignerCore.ThemeEditors.Resource.LineColor, bounds);

            // Draw currents color band at bottom of editor.
            if (value != null)
            {
                ThemeColorRef color = (ThemeColorRef)value;
                g.FillRectangle(new SolidBrush(color.CurVal), new Rectangle(bounds.X, bounds.Bottom - 4,
                        bounds.Width, 4));
            }
        }

        protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
        {
            _menu = new LineColorRefPropMenuBuilder
            (
                new ThemePropMenuValue(ColorPropId, _propCollection.CurrentValue(ColorPropId)),
                new ThemePropMenuValue(WidthPropId, _propCollection.CurrentValue(WidthPropId)),
                new ThemePropMenuValue(StylePropId, _propCollection.CurrentValue(StylePropId)),
                theme,
                classType
            );
            _menu.SetHost(this);
            _menu.AddMenuItems(menu);
        }
    }
}
