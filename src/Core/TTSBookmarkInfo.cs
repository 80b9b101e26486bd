using System;


using Microsoft.Win32;
using System.Drawing;

namespace PelteMex.Core
{
    /// <summary>
    /// Describes how spoken text is highlighted as bookmarks are reached. One style and colour
    /// apply up to bookmark 2, and another pair applies after it. Callback is notified on each
    /// change.
    /// </summary>
    public class TTSBookmarkInfo
    {
        public TTSHighlightType Type;                    // This is the type of highlighting
        public TTSRangeHighlightType Style1;    // What is the style of the first part of bookmarks (getting to bookmark 2)
        public Color Color1;                   // What is the color of the style for the first part of bookmarks (getting to bookmark 2)
        public TTSRangeHighlightType Style2; 	// What is the style for the second part of bookmarks (after bookmark 2)
        public Color Color2;                   // What is the color of the style for the second part of bookmarks (after bookmark 2)
        public TTSBookmarkCallback Callback;     // Which callback will be called when the bookmark change is detected



        public TTSBookmarkInfo(TTSHighlightType type, TTSRangeHighlightType style1, Color color1, TTSRangeHighlightType style2, Color color2, TTSBookmarkCallback callback)
        {
            Type = type; Style1 = style1; Color1 = color1; Style2 = style2; Color2 = color2; Callback = callback;
        }
    }
}
