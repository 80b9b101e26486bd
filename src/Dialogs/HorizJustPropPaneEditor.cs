/*
 * Property pane editor for horizontal justification. It paints the current value as a left, center
 * or right text icon and offers the same three choices in a drop-down menu; each choice writes its
 * HorizontalJust to property id HJustPropId, which is 0, through SetValue.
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
    public class HorizJustPropPaneEditor : ThemePropPaneEditor
    {
        public const int HJustPropId = 0;  // current value

        public HorizJustPropPaneEditor()
        {
            this.DropDownStyle = PropertyDropDown.Style.ComboBox;
            this.SizeForContent(16, 16);
        }

        protected override void PaintValue(Graphics g, Rectangle bounds, object value)
        {
            if (value == null)
                return;

            // The value must be a HorizontalJust; a null value paints nothing.
            HorizontalJust hAlign = (HorizontalJust)value;
            Bitmap bmp;
            // Any value other than Left or Right, Center included, draws the center icon.
            if (hAlign == HorizontalJust.Left)
                bmp = Resources.text_left;
            else if (hAlign == HorizontalJust.Right)
                bmp = Resources.text_right;
            else
                bmp = Resources.text_hcenter;

            g.DrawImage(bmp, bounds);
        }

        // utility to get current value
        private object CurrentValue(int Id)
        {
            return _propCollection.CurrentValue(Id);
        }

        protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
        {
            // The menu is built the same way whatever value, theme or class is passed; each item's
            // handler sets one fixed value.
            menu.Items.Add("Left", Resources.text_left, new EventHandler(OnLeft));
            menu.Items.Add("Center", Resources.text_hcenter, new EventHandler(OnCenter));
            menu.Items.Add("Right", Resources.text_right, new EventHandler(OnRight));
        }

        private void OnLeft(object sender, EventArgs e)
        {
            this.SetValue(HJustPropId, HorizontalJust.Left);
        }

        private void OnCenter(object sender, EventArgs e)
        {
            this.SetValue(HJustPropId, HorizontalJust.Center);
        }

        private void OnRight(object sender, EventArgs e)
        {
            this.SetValue(HJustPropId, HorizontalJust.Right);
        }
    }
}
