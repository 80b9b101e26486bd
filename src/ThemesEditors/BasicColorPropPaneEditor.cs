/*
 * Shows a Color property as a 16×16 button and, when its drop-down is built, fills it from a
 * BasicColorPropMenuBuilder hosted by this editor; subclasses swap the icon and the extra menu
 * items through the BtnImage and Options overrides.
 */
using System.Drawing;
using System.Windows.Forms;

using PelteMex.Themes;

namespace PelteMex.ThemesEditors
{
    public class BasicColorPropPaneEditor : ThemePropPaneEditor
    {
        private BasicColorPropMenuBuilder _menu;

        protected virtual Image BtnImage => PelteMex.DesignerCore.ThemeEditors.Resource.FillColor;

        protected virtual BasicColorPropMenuBuilder.Options Options => BasicColorPropMenuBuilder.Options.MoreColors;

        public BasicColorPropPaneEditor()
        {
            DropDownStyle = PelteMex.WinControls.PropertyDropDown.Style.Button;
            SizeForContent(16, 16);
        }

        protected override void PaintValue(Graphics g, Rectangle bounds, object value)
        {
            g.DrawImage(BtnImage, bounds.X, bounds.Y, BtnImage.Width, BtnImage.Height);

            // Draw currents color band at bottom of editor.
            if (value != null)
            {
                // Paints a 4-pixel band along the bottom; for bounds at Y 20 with height 16 it
                // covers rows 32 to 35.
                g.FillRectangle(new SolidBrush((Color)value), new Rectangle(bounds.X, bounds.Bottom - 4,
                        bounds.Width, 4));
            }
        }

        private object CurrentValue(int Id)
        {
            return _propCollection.CurrentValue(Id);
        }

        protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
        {
            // Id 0 is what the builder reports back with each selection.
            _menu = new BasicColorPropMenuBuilder(0, value, theme, Options);
            _menu.SetHost(this);
            _menu.AddMenuItems(menu);
        }
    }
}
