/*
 * Font-color variant of the basic color editor: its own icon and Default Color plus More Colors
 * (0x05), leaving out No Color.
 */
using System.Drawing;

namespace PelteMex.ThemesEditors
{
    public class FontColorPropPaneEditor : BasicColorPropPaneEditor
    {
        protected override Image BtnImage => PelteMex.DesignerCore.ThemeEditors.Resource.Color_fontHS;

        protected override BasicColorPropMenuBuilder.Options Options => BasicColorPropMenuBuilder.Options.DefaultColor | BasicColorPropMenuBuilder.Options.MoreColors;
    }
}
