/*
 * Defines the shapes a theme can draw and lay content into. Most classes derive from
 * ThemePathShape and only supply an outline and a content inset. InitShapeData fills the inherited
 * _data array with ThemeShapeData entries, each a Start, None or Close command, a Line or Arc
 * element and coordinates mostly between 0 and 1. GetRect passes four fractional margins to
 * ScaledRect. RectangleChiseledEdgeObj also overrides Draw to fill an inner face and two shaded
 * bevel bands before stroking its outline. The three frame classes derive from ThemeShape instead:
 * they paint a bordered ring in pixel units by clipping to the outer rectangle minus an inner
 * rounded rectangle, then restore the AtomDC state.
 */
using System.Drawing;
using PelteMex.Core;

namespace PelteMex.Themes
{
    public class RightArrowShapeObj : ThemePathShape
    {
        public override string Name
        {
            get
            {
                return "Right Arrow";
            }
        }
        protected override void InitShapeData()
        {
            // Read as point pairs in a unit square, the entries run along the shaft top at y 0.25
            // to x 0.57, up to (0.57, 0), out to the tip at (1, 0.5), back to (0.57, 1), in to the
            // shaft bottom at y 0.75 and left to (0, 0.25). No entry carries Close, but the last
            // point repeats the first, so the outline ends where it began.
            _data = new ThemeShapeData[4]
            {
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 0.00f, 0.25f, 0.57f, 0.25f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.57f, 0.00f, 1.00f, 0.50f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.57f, 1.00f, 0.57f, 0.75f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.00f, 0.75f, 0.00f, 0.25f, 000, 000 ),
            };
        }
        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // Three margins are 0.25 and one is 0.0. The 0.25s match the shaft edges at y 0.25 and
            // 0.75 and keep the area back from the head. The zero matches the flat tail at x 0,
            // where no inset is needed.
            return ScaledRect(rectType, rect, borderWidth, 0.0f, 0.25f, 0.25f, 0.25f);
        }
    }

    public class UpArrowShapeObj : ThemePathShape
    {
        public override string Name
        {
            get
            {
                return "Up Arrow";
            }
        }
        protected override void InitShapeData()
        {
            // The same arrow turned upward: the head spans y 0 to 0.43 with its tip at (0.5, 0),
            // and the shaft runs from x 0.25 to 0.75 down to the flat end at y 1.
            _data = new ThemeShapeData[4]
            {
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 0.00f, 0.43f, 0.50f, 0.00f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 1.00f, 0.43f, 0.75f, 0.43f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.75f, 1.00f, 0.25f, 1.00f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.25f, 0.43f, 0.00f, 0.43f, 000, 000 ),
            };
        }
        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // The three 0.25 margins follow the shaft's sides at x 0.25 and 0.75 and keep clear of
            // the head. The zero margin sits on the flat bottom end, where the shaft reaches the
            // box edge.
            return ScaledRect(rectType, rect, borderWidth, 0.25f, 0.25f, 0.25f, 0.0f);
        }
    }

    public class DownArrowShapeObj : ThemePathShape
    {
        public override string Name
        {
            get
            {
                return "Down Arrow";
            }
        }
        protected override void InitShapeData()
        {
            // Here the shaft is at the top, from x 0.25 to 0.75 starting at y 0. The head's
            // shoulders are at y 0.57 and the tip is at (0.5, 1), so the last pair closes back to
            // the first point (0, 0.57).
            _data = new ThemeShapeData[4]
            {
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 0.00f, 0.57f, 0.25f, 0.57f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.25f, 0.00f, 0.75f, 0.00f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.75f, 0.57f, 1.00f, 0.57f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.50f, 1.00f, 0.00f, 0.57f, 000, 000 ),
            };
        }
        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {

            // This mirrors UpArrowShapeObj: the zero margin now lies on the flat top end of the
            // shaft, and the head side takes 0.25.
            return ScaledRect(rectType, rect, borderWidth, 0.25f, 0.25f, 0.0f, 0.25f);
        }
    }

    public class Explosion1ShapeObj : ThemePathShape
    {
        public override string Name
        {
            get
            {
                return "Explosion 1";
            }
        }

        protected override void InitShapeData()
        {
            // Twelve entries give 24 points that alternate between outer spikes near the box edge,
            // such as (0.66, 0) and (1, 0.61), and inner notches nearer the middle, such as (0.65,
            // 0.24). Only the final entry carries Close.
            _data = new ThemeShapeData[12]
            {
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 0.66f, 0.00f, 0.65f, 0.24f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.84f, 0.21f, 0.77f, 0.34f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.97f, 0.37f, 0.81f, 0.48f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 1.00f, 0.61f, 0.77f, 0.60f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.83f, 0.83f, 0.65f, 0.66f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.61f, 0.90f, 0.49f, 0.69f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.39f, 1.00f, 0.36f, 0.72f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.22f, 0.81f, 0.26f, 0.64f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.01f, 0.67f, 0.17f, 0.54f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.00f, 0.40f, 0.22f, 0.35f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.02f, 0.11f, 0.33f, 0.29f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.Close,     ShapeElement.Line, 0.39f, 0.11f, 0.50f, 0.27f, 000, 000 ),
            };
        }
        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // The four margins differ because the notches are not centred: they keep the content
            // area inside the inner points rather than the spikes.
            return ScaledRect(rectType, rect, borderWidth, 0.23f, 0.24f, 0.30f, 0.37f);
        }
    }

    public class FolderShapeObj : ThemePathShape
    {
        public override string Name
        {
            get
            {
                return "Folder";
            }
        }
        protected override void InitShapeData()
        {
            // Two groups share the array. The first seven arcs, ending in Close, trace the body
            // with its tab. The fourth arc's negative trailing value bends that corner the other
            // way from its neighbours. The last two arcs begin at a fresh Start and have no Close,
            // so they form a separate open stroke across the front edge at y 0.15.
            _data = new ThemeShapeData[9]
            {
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, 0.00f, 0.0854f, 0.050f, 0.050f, 180, 45 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.0854f, 0.00f, 0.050f, 0.050f, 225, 45 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.3646f, 0.00f, 0.050f, 0.050f, 270, 45 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.4854f, 0.05f, 0.050f, 0.050f, 135, -45 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.9000f, 0.10f, 0.100f, 0.100f, 270, 90 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.95f, 0.95f, 0.05f, 0.05f, 360, 90 ),
                new ThemeShapeData( ShapeCmd.Close,     ShapeElement.Arc, 0.00f, 0.95f, 0.05f, 0.05f,  90, 90 ),

                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, 0.00f, 0.15f, 0.100f, 0.100f, 180, 90 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.90f, 0.15f, 0.100f, 0.100f, 270, 90 ),
            };
        }
        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // The top margin, 0.155, is much larger than the others so the content area starts
            // below both the tab and the open front-edge stroke drawn near y 0.15.
            return ScaledRect(rectType, rect, borderWidth, 0.05f, 0.05f, 0.155f, 0.01f);
        }
    }

    public class FolderShape2Obj : ThemePathShape
    {
        public override string Name
        {
            get
            {
                return "Folder2";
            }
        }
        protected override void InitShapeData()
        {
            // A single closed outline with a tab at the upper left. A Line entry at x 0.313 joins
            // the tab's right corner, which ends near y 0.05, down to the body top at y 0.084, and
            // the remaining arcs round the other three corners.
            _data = new ThemeShapeData[6]
            {
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, 0.000f, 0.000f, 0.100f, 0.100f, 180, 90 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.213f, 0.000f, 0.100f, 0.100f, 270, 90 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.313f, 0.050f, 0.313f, 0.084f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.9000f, 0.084f, 0.100f, 0.100f, 270, 90 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.90f, 0.90f, 0.10f, 0.10f, 360, 90 ),
                new ThemeShapeData( ShapeCmd.Close,     ShapeElement.Arc, 0.00f, 0.90f, 0.10f, 0.10f,  90, 90 ),
            };
        }
        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // Only the top margin is non-zero. At 0.0925 it sits just under the body top at y
            // 0.084, so content stays below the tab.
            return ScaledRect(rectType, rect, borderWidth, 0.0f, 0.0f, 0.0925f, 0.0f);
        }
    }
    public class CloudShapeObj : ThemePathShape
    {
        public override string Name
        {
            get
            {
                return "Cloud";
            }
        }
        protected override void InitShapeData()
        {
            // All 18 arcs use 0.4 by 0.4 boxes at nine positions. The first nine, closed by the
            // ninth, form the puffy outline. Each of the later nine, at the same positions but
            // each behind its own Start, begins where the matching outline arc ends. For example,
            // 212.7891 + 109.6125 = 322.4016, the first later entry's start. Likewise 224.9994 +
            // 144.9219 = 369.9213, which minus 360 is 9.9213. Read as start and sweep angles,
            // these short open arcs continue each circle inward as separate strokes.
            _data = new ThemeShapeData[18]
            {
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, 0.2113f, 0.0071f, 0.4f, 0.4f, 212.7891f, 109.6125f ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.5112f, 0.0265f, 0.4f, 0.4f, 224.9994f, 144.9219f ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.5924f, 0.2240f, 0.4f, 0.4f, 305.4027f, 98.4934f ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.5483f, 0.4303f, 0.4f, 0.4f, 340.2374f, 83.9879f ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.4424f, 0.5572f, 0.4f, 0.4f, 15.4119f,  99.8762f ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.2237f, 0.5890f, 0.4f, 0.4f, 48.2006f,  105.9742f ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.0402f, 0.4761f, 0.4f, 0.4f, 89.0165f,  111.5771f ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, 0.0102f, 0.2822f, 0.4f, 0.4f, 141.8278f, 75.7227f ),
                new ThemeShapeData( ShapeCmd.Close,     ShapeElement.Arc, 0.0420f, 0.0988f, 0.4f, 0.4f, 162.0970f, 108.2503f ),

                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, 0.2113f, 0.0071f, 0.4f, 0.4f, 322.4016f, 12.7422f ),
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, 0.5112f, 0.0265f, 0.4f, 0.4f, 9.9213f,   30.2558f ),
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, 0.5924f, 0.2240f, 0.4f, 0.4f, 43.8961f,  19.3937f ),
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, 0.5483f, 0.4303f, 0.4f, 0.4f, 64.2253f,  31.8442f ),
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, 0.4424f, 0.5572f, 0.4f, 0.4f, 115.2881f, 18.5318f ),
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, 0.2237f, 0.5890f, 0.4f, 0.4f, 154.1748f, 25.6573f ),
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, 0.0402f, 0.4761f, 0.4f, 0.4f, 200.5936f, 26.844f ),
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, 0.0102f, 0.2822f, 0.4f, 0.4f, 217.5505f, 41.3723f ),
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, 0.0420f, 0.0988f, 0.4f, 0.4f, 270.3473f, 35.7552f ),
            };
        }

        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // The margins differ on each side because the lobes bulge by different amounts; they
            // keep the content area inside the scalloped edge.
            return ScaledRect(rectType, rect, borderWidth, 0.18f, 0.14f, 0.15f, 0.22f);
        }
    }

    public class SpeechBubbleShapeObj : ThemePathShape
    {
        public override string Name
        {
            get
            {
                return "Speech Bubble 1";
            }
        }
        protected override void InitShapeData()
        {
            // The last arc uses a 1.0 by 0.8 box, so the bubble body fills the top 0.8 of the
            // shape. Its start plus sweep, 113.7203 + 335.3438 = 449.0641, ends at 89.0641 after
            // wrapping, leaving a gap of about 24.66 between 89.06 and 113.72. The first two arcs,
            // whose boxes begin left of x 0 and the second of which has a negative sweep, draw the
            // tail through that gap and below the body.
            _data = new ThemeShapeData[3]
            {
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Arc, -0.1188f, 0.3660f, 0.6452f, 0.6452f, 20.2009f, 54.6686f ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Arc, -0.1308f, 0.6087f, 0.4752f, 0.4752f, 40.3168f, -57.1755f ),
                new ThemeShapeData( ShapeCmd.Close,     ShapeElement.Arc,  0.0000f, 0.0000f, 1.0000f, 0.8000f, 113.7203f, 335.3438f ),
            };
        }

        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // The bottom margin, 0.33, is the largest because the tail occupies the space under
            // the 0.8-high body.
            return ScaledRect(rectType, rect, borderWidth, 0.14f, 0.14f, 0.13f, 0.33f);
        }
    }

    /// <summary>
    /// A rectangle with a bevelled border: an inner face, a lighter band on the top and left, and a
    /// darker band on the bottom and right.
    /// </summary>
    public class RectangleChiseledEdgeObj : ThemePathShape
    {
        public override string Name
        {
            get
            {
                return "Rectangle Chiseled Edge";
            }
        }

        /// <summary>
        /// Extra outlines used only by Draw: the inner face, and the two bevel bands whose colours
        /// are derived from the background colour.
        /// </summary>
        ThemeShapeData[] _innerRect;
        ThemeShapeData[] _lightRgn;
        ThemeShapeData[] _darkRgn;

        /// <summary>
        /// Bevel width as a fraction of the box on each side. These field initializers run before
        /// any constructor body, including the base one, so _min and _max already hold 0.1 and 0.9
        /// whenever InitShapeData or the constructor reads them.
        /// </summary>
        float _min = 0.1f;
        float _max = 0.9f;

        public RectangleChiseledEdgeObj()
        {
            // The inner face is the square from (0.1, 0.1) to (0.9, 0.9), given as two closed
            // corner-to-corner Line entries.
            _innerRect = new ThemeShapeData[2]
            { 
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, _min, _min, _max, _min, 000, 000 ),
                new ThemeShapeData( ShapeCmd.Close,     ShapeElement.Line, _max, _max, _min, _max, 000, 000 ),
            };
            // Six points: outer top-left, outer top-right, inner top-right, inner top-left, inner
            // bottom-left and outer bottom-left. Together they cover the top and left bands.
            _lightRgn = new ThemeShapeData[3]
            {
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 0.0f, 0.0f, 1.0f, 0.0f,  000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, _max, _min, _min, _min,  000, 000 ),
                new ThemeShapeData( ShapeCmd.Close,     ShapeElement.Line, _min, _max, 0.0f, 1.0f,  000, 000 ),
            };
            // Six points: outer top-right, outer bottom-right, outer bottom-left, inner
            // bottom-left, inner bottom-right and inner top-right. Together they cover the bottom
            // and right bands, meeting the light region along the corner diagonals.
            _darkRgn = new ThemeShapeData[3]
            {
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 1.0f, 0.0f, 1.0f, 1.0f,  000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.0f, 1.0f, _min, _max,  000, 000 ),
                new ThemeShapeData( ShapeCmd.Close,     ShapeElement.Line, _max, _max, _max, _min,  000, 000 ),
            };
        }
        protected override void InitShapeData()
        {
            // The outline stroked by Draw has three parts: the outer square, the inner square, and
            // four single-Start diagonals. Each diagonal joins an outer corner to the matching
            // inner corner and draws the mitre lines between the bevel bands.
            _data = new ThemeShapeData[8]
            { 
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 0.0f, 0.0f, 1.0f, 0.0f,  000, 000 ),
                new ThemeShapeData( ShapeCmd.Close,     ShapeElement.Line, 1.0f, 1.0f, 0.0f, 1.0f,  000, 000 ),

                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, _min, _min, _max, _min,  000, 000 ),
                new ThemeShapeData( ShapeCmd.Close,     ShapeElement.Line, _max, _max, _min, _max,  000, 000 ),

                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 0.0f, 0.0f, _min, _min,  000, 000 ),
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 1.0f, 0.0f, _max, _min,  000, 000 ),
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 0.0f, 1.0f, _min, _max,  000, 000 ),
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 1.0f, 1.0f, _max, _max,  000, 000 ),
            };
        }

        public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ThemeProp overrideProps, ControlState state)
        {
            Brush bgBrush = null;
            Pen borderPen = null;

            // Both outputs start as null, and Draw checks each before use, so a missing brush or
            // pen just skips that part of the drawing.
            ThemeHelper.GetBrushAndPen(rect, props, overrideProps, state, out bgBrush, out borderPen);

            // Pen width is truncated to an int for path building, so a 1.5-wide pen counts as 1.
            int pw = 0;
            if (borderPen != null)
                pw = (int)borderPen.Width;

            // Without a background brush none of the three fills happen, and only the border below
            // can appear.
            if (bgBrush != null)
            {
                dc.Graphics.FillPath(bgBrush, CreatePath(_innerRect, rect, pw));

                // The base colour is the background colour adjusted for the control state, falling
                // back to white when props is null.
                ColorHSL lightClr = new ColorHSL(ThemeHelper.StateColor(props != null ? props.GetBgColor(overrideProps) : Color.White, state));
                // darkClr is built from lightClr before lightClr is changed, so both start from
                // the same lightness.
                ColorHSL darkClr  = new ColorHSL(lightClr);

                // Lightness moves by 0.1 in each direction, clamped to the 0 to 1 range. For
                // example, L 0.5 gives light 0.6 and dark 0.4, while L 0.95 gives light 1.0 and
                // dark 0.85.
                if (lightClr.L < 0.9f)
                    lightClr.L += 0.1f;
                else
                    lightClr.L = 1.0f;

                Color light = lightClr.ToColor();

                if (darkClr.L > 0.1f)
                    darkClr.L -= 0.1f;
                else
                    darkClr.L = 0.0f;

                Color dark = darkClr.ToColor();

                // The bands are filled after the inner face and use only the derived colours, not
                // bgBrush, so the bevel shading follows the background colour even when the brush
                // is a gradient or pattern.
                dc.Graphics.FillPath(new SolidBrush(light), CreatePath(_lightRgn, rect, pw));
                dc.Graphics.FillPath(new SolidBrush(dark),  CreatePath(_darkRgn,  rect, pw));
            }

            // This path is built from the full _data outline, including the inner square and the
            // diagonals, so the border also outlines the bevels.
            System.Drawing.Drawing2D.GraphicsPath path = CreatePath(rect, pw);

            // The border is drawn only when there is a pen with positive width and a colour other
            // than Transparent.
            if (borderPen != null && borderPen.Width > 0.0f && borderPen.Color != Color.Transparent)
                ThemeHelper.DrawBorder(dc.Graphics, path, borderPen);
        }

        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // The content area sits inside the bevel: for a 200 by 100 rectangle with border 2,
            // the inset size is (2 + 20, 2 + 10) = (22, 12). The int casts truncate, so a width of
            // 95 contributes 9, not 9.5.
            if (rectType == ThemeRect.Client)
                return ThemeHelper.InsetRect(rect, new Size(borderWidth + (int)(rect.Width * _min), borderWidth + (int)(rect.Height * _min)));
            return base.GetRect(rectType, rect, borderWidth);
        }
    }

    public class CheckmarkShapeObj : ThemePathShape
    {
        public override string Name
        {
            get
            {
                return "Checkmark 1";
            }
        }
        protected override void InitShapeData()
        {
            // Three entries give six points: the short stroke's left end, the dip at (0.3544,
            // 0.7188), the long stroke up to the right and its tip, then back down to the bottom
            // point (0.3789, 1.0) before closing.
            _data = new ThemeShapeData[3]
            {
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 0.0f, 0.6411f, 0.1013f, 0.4821f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.3544f, 0.7188f, 0.7815f, 0.1124f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.Close,     ShapeElement.Line, 1.0000f, 0.2913f, 0.3789f, 1.0000f, 000, 000 ),
            };
        }
        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // All four margins are zero, so the content area covers the whole scaled box.
            return ScaledRect(rectType, rect, borderWidth, 0.0f, 0.0f, 0.0f, 0.0f);
        }
    }

    /// <summary>
    /// A frame in pixel units with a 25-pixel title strip along the bottom, a ring two pixels plus
    /// the border width wide around the body, and an inner edge rounded at the top.
    /// </summary>
    public class Frame1ShapeObj : ThemeShape
    {
        private const int TITLE_SIZE = 25;
        private const int FRAME_SIZE = 2;
        private const int CORNER_RADIUS = 6;

        public override string Name
        {
            get
            {
                return "Frame 1";
            }
        }

        public override void Draw(AtomDC dc, Rectangle rect, Brush bgBrush, Pen borderPen)
        {
            Rectangle outer = rect;

            int bw = 0;
            if (borderPen != null)
                bw = (int)borderPen.Width;

            Region r1 = new Region(outer);
            
            Rectangle titleRect = outer;
            // Shrinking only the height leaves the body at the top and the bottom 25 pixels for
            // the title strip that GetRect reports.
            titleRect.Height -= TITLE_SIZE;
           
            // The ring's inner edge is inset from the body by the border width plus FRAME_SIZE.
            Rectangle frameInnerRect = ThemeHelper.InsetRect(titleRect, (bw + FRAME_SIZE));

            // The hole is one border width smaller than frameInnerRect. This leaves a band of
            // width bw inside the region along the line path2 later follows, so the inner border
            // stroke can show within the clip.
            System.Drawing.Drawing2D.GraphicsPath path = ThemeHelper.RoundRect(ThemeHelper.InsetRect(frameInnerRect, bw), ThemeHelper.RoundRectLocation.Top, CORNER_RADIUS, bw);

            // After this exclusion the region keeps the outer rectangle, including the title
            // strip, but not the inner hole.
            r1.Exclude(path);
            // now the region is "exterior minus interior  (donut)"

            // draw frame color
            AtomDcState state = dc.GetState();
            // The saved state is restored at the end, so the clip set here only affects this
            // shape's drawing.
            dc.SetClientSpace(null, r1);

            // The fill and outer border are drawn across the full rectangle, but the clip keeps
            // them to the ring and the title strip.
            if (bgBrush != null)
                ThemeHelper.DrawShape(dc.Graphics, outer, CORNER_RADIUS, bgBrush, borderPen);

            // draw inner rect border
            System.Drawing.Drawing2D.GraphicsPath path2 = ThemeHelper.RoundRect(frameInnerRect, ThemeHelper.RoundRectLocation.Top, CORNER_RADIUS, bw);
            // A null brush strokes path2 without filling it, so the hole keeps whatever was drawn
            // behind it.
            ThemeHelper.DrawShape(dc.Graphics, path2, null, borderPen);

            dc.SetState(state);
        }

        /// <summary>
        /// Only the client rectangle changes: it is the bottom title strip. For a rectangle at (0,
        /// 0) sized 300 by 200 with border 1, this gives (0, 174, 300, 25) before the (1, 1) inset.
        /// Other rectangle types use the base result.
        /// </summary>
        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // override issue layout area to be the title bar area
            if (rectType == ThemeRect.Client)
                return ThemeHelper.InsetRect(new Rectangle(rect.X, rect.Bottom - TITLE_SIZE - borderWidth, rect.Width, TITLE_SIZE), new Size(borderWidth, borderWidth));

            return base.GetRect(rectType, rect, borderWidth);
        }
    }

    /// <summary>
    /// The same frame as Frame1ShapeObj, but the 25-pixel title strip is at the top and the inner
    /// edge is rounded at the bottom.
    /// </summary>
    public class Frame2ShapeObj : ThemeShape
    {
        private const int TITLE_SIZE = 25;
        private const int FRAME_SIZE = 2;
        private const int CORNER_RADIUS = 6;

        public override string Name
        {
            get
            {
                return "Frame 2";
            }
        }

        public override void Draw(AtomDC dc, Rectangle rect, Brush bgBrush, Pen borderPen)
        {
            Rectangle outer = rect;

            int bw = 0;
            if (borderPen != null)
                bw = (int)borderPen.Width;

            Region r1 = new Region(outer);

            Rectangle titleRect = outer;
            // Moving Y down and shrinking the height by the same 25 keeps the body's bottom edge
            // fixed and frees the top strip for the title.
            titleRect.Y += TITLE_SIZE;
            titleRect.Height -= TITLE_SIZE;

            Rectangle frameInnerRect = ThemeHelper.InsetRect(titleRect, (bw + FRAME_SIZE));

            System.Drawing.Drawing2D.GraphicsPath path = ThemeHelper.RoundRect(ThemeHelper.InsetRect(frameInnerRect, bw), ThemeHelper.RoundRectLocation.Bottom, CORNER_RADIUS, bw);

            r1.Exclude(path);
            // now the region is "exterior minus interior  (donut)"

            // draw frame color
            AtomDcState state = dc.GetState();
            dc.SetClientSpace(null, r1);

            if (bgBrush != null)
                ThemeHelper.DrawShape(dc.Graphics, outer, CORNER_RADIUS, bgBrush, borderPen);

            // draw inner rect border
            System.Drawing.Drawing2D.GraphicsPath path2 = ThemeHelper.RoundRect(frameInnerRect, ThemeHelper.RoundRectLocation.Bottom, CORNER_RADIUS, bw);
            ThemeHelper.DrawShape(dc.Graphics, path2, null, borderPen);

            dc.SetState(state);
        }

        /// <summary>
        /// The client rectangle is the top 25-pixel strip, inset by the border width on each axis.
        /// </summary>
        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // override issue layout area to be the title bar area
            if (rectType == ThemeRect.Client)
                return ThemeHelper.InsetRect(new Rectangle(rect.X, rect.Y, rect.Width, TITLE_SIZE), new Size(borderWidth, borderWidth));

            return base.GetRect(rectType, rect, borderWidth);
        }
    }
    /// <summary>
    /// A plain rounded ring with no title strip, so the inner edge is rounded on all four corners.
    /// </summary>
    public class Frame3ShapeObj : ThemeShape
    {
        private const int FRAME_SIZE = 2;
        private const int CORNER_RADIUS = 6;

        public override string Name
        {
            get
            {
                return "Frame 3";
            }
        }

        public override void Draw(AtomDC dc, Rectangle rect, Brush bgBrush, Pen borderPen)
        {
            Rectangle outer = rect;

            int bw = 0;
            if (borderPen != null)
                bw = (int)borderPen.Width;

            Region r1 = new Region(outer);

            Rectangle frameInnerRect = ThemeHelper.InsetRect(outer, (bw + FRAME_SIZE));

            // As in the other frames, the excluded hole is one border width inside frameInnerRect,
            // so the inner border line stays within the clipped ring.
            System.Drawing.Drawing2D.GraphicsPath path = ThemeHelper.RoundRect(ThemeHelper.InsetRect(frameInnerRect, bw), ThemeHelper.RoundRectLocation.All, CORNER_RADIUS, bw);

            r1.Exclude(path);
            // now the region is "exterior minus interior  (donut)"

            // draw frame color
            AtomDcState state = dc.GetState();
            dc.SetClientSpace(null, r1);

            if (bgBrush != null)
                ThemeHelper.DrawShape(dc.Graphics, outer, CORNER_RADIUS, bgBrush, borderPen);

            // draw inner rect border
            System.Drawing.Drawing2D.GraphicsPath path2 = ThemeHelper.RoundRect(frameInnerRect, ThemeHelper.RoundRectLocation.All, CORNER_RADIUS, bw);
            ThemeHelper.DrawShape(dc.Graphics, path2, null, borderPen);

            dc.SetState(state);
        }

        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // This shape has no content area: callers asking for the client rectangle get
            // Rectangle.Empty.
            if (rectType == ThemeRect.Client)
                return Rectangle.Empty;

            return base.GetRect(rectType, rect, borderWidth);
        }
    }
    public class TriangleShapeObj : ThemePathShape
    {
        public override string Name
        {
            get
            {
                return "Triangle";
            }
        }
        protected override void InitShapeData()
        {
            // A closed triangle with its apex at (0.5, 0) and its base along y 1 from x 0 to 1.
            _data = new ThemeShapeData[2]
            {
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 0.00f, 1.00f, 0.50f, 0.00f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.Close,     ShapeElement.Line, 1.00f, 1.00f, 0.00f, 1.00f, 000, 000 ),
            };
        }

        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // Along the sides, x = 0.5 × (1 − y), so at y 0.46 the left side is at x 0.27 and the
            // right side at 0.73. The two 0.27 margins and the 0.46 margin therefore put the
            // content area's upper corners on the slanted sides, and the zero margin lets it reach
            // the base.
            return ScaledRect(rectType, rect, borderWidth, 0.27f, 0.27f, 0.46f, 0.00f);
        }
    }


    
    public class HexagonShapeObj : ThemePathShape
    {
        public override string Name
        {
            get
            {
                return "Hexagon";
            }
        }
        protected override void InitShapeData()
        {
            // Three closed entries give the six corners: the left and right points at y 0.5, and
            // flat top and bottom edges spanning x 0.25 to 0.75.
            _data = new ThemeShapeData[3]
            {
                new ThemeShapeData( ShapeCmd.Start,     ShapeElement.Line, 0.00f, 0.50f, 0.25f, 0.00f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.None,      ShapeElement.Line, 0.75f, 0.00f, 1.00f, 0.50f, 000, 000 ),
                new ThemeShapeData( ShapeCmd.Close,     ShapeElement.Line, 0.75f, 1.00f, 0.25f, 1.00f, 000, 000 ),
            };
        }

        public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, int borderWidth)
        {
            // The upper-left side follows x = 0.25 − 0.5 × y, so at y 0.15 it is at x 0.175. That
            // rounds to the 0.18 side margins, which keeps the content area's corners near the
            // slanted sides at the 0.15 top and bottom margins.
            return ScaledRect(rectType, rect, borderWidth, 0.18f, 0.18f, 0.15f, 0.15f);
        }
    }
}
