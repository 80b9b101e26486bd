/*
 * Describes a page by name, description, width, height, margin flag and unit, storing the
 * dimensions as Unit values. A lazily built, shared list holds the built-in monitor and paper
 * sizes. FindDefault converts each entry to pixels through Unit and matches it against given pixel
 * dimensions in either orientation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace PelteMex.Core
{
    public class PageSize
    {
        private static List<PageSize> _defaultPageSizes;

        private string _friendlyName;
        private string _description;
        private Unit _fullWidth;
        private Unit _fullHeight;
        /// <summary>
        /// All sizes are compared after converting to a common unit through GetSize.
        /// </summary>
        private UnitType _unit;      // of full width and height. It represents a common type when comparing multiple PageSize objects
        private bool _hasMargin;

        private static List<PageSize> GetDefaultPageSizes()
        {
            List<PageSize> sizes = new List<PageSize>();
            // "My Monitor" takes the primary screen bounds when the list is first built. Because
            // the list is cached, later screen changes are not seen.
            System.Drawing.Rectangle screenSize = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

            sizes.Add(new PageSize("Standard Monitor (4:3)", "A page sized for display on a standard 4:3 monitor", 1024, 768, false, UnitType.Pixels));
            sizes.Add(new PageSize("Widescreen Monitor (16:9)", "A page sized for display on a widescreen 16:9 monitor", 1920, 1080, false, UnitType.Pixels));
            sizes.Add(new PageSize("My Monitor", "A page sized for display on this monitor", screenSize.Width, screenSize.Height, false, UnitType.Pixels));
            // Paper sizes are stored landscape, with width larger than height. For example, Letter
            // is 11 by 8.5 inches, which is 1056 by 816 pixels.
            sizes.Add(new PageSize("Letter Paper (8.5x11 in)", "A page sized for printing on a 8.5x11 inch paper", 11, 8.5, true, UnitType.Inches));
            sizes.Add(new PageSize("Ledger Paper (11/17 in)", "A page sized for printing on a 11/17 inch paper", 17, 11, true, UnitType.Inches));
            sizes.Add(new PageSize("Legal Paper (8.5/14 in)", "A page sized for printing on a 8.5/14 inch paper", 14, 8.5, true, UnitType.Inches));
            sizes.Add(new PageSize("A3 Paper (297x420 mm)", "A page sized for printing on a 297x420 mm paper", 420, 297, true, UnitType.Millimeters));
            sizes.Add(new PageSize("A4 Paper (210x297 mm)", "A page sized for printing on a 210x297 mm paper", 297, 210, true, UnitType.Millimeters));
            sizes.Add(new PageSize("B4 (ISO) Paper (250x353 mm)", "A page sized for printing on a 250x353 mm paper", 353, 250, true, UnitType.Millimeters));

            return sizes;
        }

        /// <summary>
        /// Builds the list on first access and returns a read-only wrapper, so callers cannot add
        /// or remove shared entries.
        /// </summary>
        public static ReadOnlyCollection<PageSize> DefaultPageSizes
        {
            get
            {
                if (_defaultPageSizes == null)
                    _defaultPageSizes = GetDefaultPageSizes();

                return _defaultPageSizes.AsReadOnly();
            }
        }

        /// <summary>
        /// Entries are tried in list order, and each one is tested as-is and then rotated before
        /// moving on. A pixel size matches if either its truncated or rounded value equals the
        /// target. For example, A4 at 297 mm is about 1122.5 pixels, so both 1122 and 1123 match. A
        /// 1920x1080 screen matches the Widescreen entry before My Monitor. A target of 816x1056
        /// matches Letter with orientationFlipped set. Returns null if nothing matches.
        /// </summary>
        public static PageSize FindDefault( int widthPixels, int heightPixels, out bool orientationFlipped )
        {
            orientationFlipped = false;
            foreach( PageSize pageSize in DefaultPageSizes )
            {
                SizeF tmpSize = pageSize.GetSize( UnitType.Pixels );

                if( ( (int)tmpSize.Width == widthPixels || Math.Round( (double)tmpSize.Width ) == widthPixels )
                    && ( (int)tmpSize.Height == heightPixels || Math.Round( (double)tmpSize.Height ) == heightPixels ) )
                    return pageSize;
                if( ( (int)tmpSize.Height == widthPixels || Math.Round( (double)tmpSize.Height ) == widthPixels )
                    && ( (int)tmpSize.Width == heightPixels || Math.Round( (double)tmpSize.Width ) == heightPixels ) )
                {
                    orientationFlipped = true;
                    return pageSize;
                }
            }

            return null;
        }

        public string Name
        {
            get { return _friendlyName; }
        }

        public string Description
        {
            get { return _description; }
        }
        
        public UnitType UnitType
        {
            get { return _unit; }
        }

        public bool HasMargin
        {
            get { return _hasMargin; }
        }

        public double Width
        {
            get { return _fullWidth.Value; }
        }

        public double Height
        {
            get { return _fullHeight.Value; }
        }

        public PageSize(string name, string description, double width, double height, bool hasMargin, UnitType unit)
        {
            Set(name, description, width, height, hasMargin, unit);
        }

        /// <summary>
        /// Replaces both dimensions and the unit but keeps the name, description and margin flag.
        /// </summary>
        public void Set(double width, double height, UnitType unit)
        {
            _fullWidth = new Unit(width, unit);
            _fullHeight = new Unit(height, unit);
            _unit = unit;
        }

        public void Set(string name, string description, double width, double height, bool hasMargin, UnitType unit)
        {
            _friendlyName = name;
            _description = description;
            _hasMargin = hasMargin;
            Set(width, height, unit);
        }

        /// <summary>
        /// Converts both stored dimensions into destUnit through Unit.To and narrows them to float.
        /// </summary>
        public SizeF GetSize(UnitType destUnit)
        {
            return new SizeF((float)_fullWidth.To(destUnit).Value, (float)_fullHeight.To(destUnit).Value);
        }

        /// <summary>
        /// Returns a new instance with width and height swapped; the name and description stay the
        /// same.
        /// </summary>
        public PageSize FlipOrientation()
        {
            return new PageSize(_friendlyName, _description, _fullHeight.Value, _fullWidth.Value, _hasMargin, _unit);            
        }

        // Override the ToString method for easy display.
        public override string ToString()
        {
            return _friendlyName;
        }
    }
}
