/*
 * Background-color variant of the basic color editor: its own icon and all three extra items,
 * Default Color, No Color and More Colors (0x07).
 */
using System.Drawing;

namespace PelteMex.ThemesEditors
{
    public class FontBackgroundColorPropPaneEditor : BasicColorPropPaneEditor
    {
        protected override Image BtnImage => PelteMex.DesignerCore.ThemeEditors.Resource.ColorBkg_fontHS;

        protected override BasicColorPropMenuBuilder.Options Options => BasicColorPropMenuBuilder.Options.DefaultColor | BasicColorPropMenuBuilder.Options.NoColor | BasicColorPropMenuBuilder.Options.MoreColors;
    }
}
