/*
 * Property pane editor for vertical justification. It paints the current value as a top, center or
 * bottom text icon and offers those three choices in a drop-down menu; each choice writes its
 * VerticalJust to property id HJustPropId, which is 0, through SetValue.
 */
using System;
using System.Drawing;
using PelteMex.WinControls;
using PelteMex.ThemesEditors;
using PelteMex.Themes;
using PelteMex.Core;
using PelteMex.DesignerCore.Properties;
using Resources = PelteMex.DesignerCore.Properties.Resources;

namespace PelteMex.Dialogs
{
    public class VertJustPropPaneEditor : ThemePropPaneEditor
    {
        public const int HJustPropId = 0;  // current value

        public VertJustPropPaneEditor()
        {
            this.DropDownStyle = PropertyDropDown.Style.ComboBox;
            this.SizeForContent(16, 16);
        }

        protected override void PaintValue(Graphics g, Rectangle bounds, object value)
        {
            if (value == null)
                return;

            // The value must be a VerticalJust; a null value paints nothing.
            VerticalJust vAlign = (VerticalJust)value;
            Bitmap bmp;
            // Any value other than Top or Bottom, Center included, draws the center icon.
            if (vAlign == VerticalJust.Top)
                bmp = Resources.text_top;
            else if (vAlign == VerticalJust.Bottom)
                bmp = Resources.text_bottom;
            else
                bmp = Resources.text_vcenter;

            g.DrawImage(bmp, bounds);
        }

        // utility to get current value
        private object CurrentValue(int Id)
        {
            return _propCollection.CurrentValue(Id);
        }

        protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
        {
            // The menu is the same whatever value, theme or class is passed; each item's handler
            // sets one fixed value.
            menu.Items.Add("Top", Resources.text_top, new EventHandler(OnTop));
            menu.Items.Add("Center", Resources.text_vcenter, new EventHandler(OnCenter));
            menu.Items.Add("Bottom", Resources.text_bottom, new EventHandler(OnBottom));
        }

        private void OnTop(object sender, EventArgs e)
        {
            this.SetValue(HJustPropId, VerticalJust.Top);
        }

        private void OnCenter(object sender, EventArgs e)
        {
            this.SetValue(HJustPropId, VerticalJust.Center);
        }

        private void OnBottom(object sender, EventArgs e)
        {
            this.SetValue(HJustPropId, VerticalJust.Bottom);
        }
    }
}
