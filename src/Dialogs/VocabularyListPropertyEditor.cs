using System;
using System.Drawing;
using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
  /// <summary>
  /// This class handles editing of a Vocabulary List property.
  /// </summary>
  public class VocabularyListPropertyEditor : PropertyPaneDropdownEditor
  {
    public VocabularyListPropertyEditor()
    {
      DropDownStyle = PropertyDropDown.Style.ComboBox;
      // 15 is the size of the typical horizontal grid line
      SizeForContent(150, 15);
    }

    protected override void PaintValue(Graphics g, Rectangle bounds, Object value)
    {
      if (_propCollection == null)
        return;

      // A null value is painted as "(None)" only when the default collection has exactly one
      // entry; otherwise nothing is drawn.
      if (value == null)
      {
        PropertyInstanceList pil = _propCollection.Default;
        if (pil == null)
          return;

        if (pil.Count != 1)
          return;
      }

      string text = value as string;
      if (text == null || text.Length <= 0)
        text = "(None)";

      g.DrawString(text, SystemFonts.DefaultFont, Brushes.Black, bounds);
    }
  }
}
