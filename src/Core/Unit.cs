/*
 * Holds a length as a value plus a unit and converts between units through pixels. It uses a fixed
 * 96 pixels per inch, and the arithmetic operators and the implicit double conversion all work in
 * pixels.
 */
namespace PelteMex.Core
{
    public class Unit
    {
        private double _value;
        private UnitType _unitType;

        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public UnitType UnitType
        {
            get { return _unitType; }
            set { _unitType = value; }
        }

        public Unit( double value, UnitType type )
        {
            _value = value;
            _unitType = type;
        }

        /// <summary>
        /// Gives pixels per one unit: 96 for inches, about 37.8 for centimeters, about 3.78 for
        /// millimeters, 0.96 for hundredths of an inch (Printer), and 1 for pixels. Unknown units
        /// are treated as pixels. The result does not depend on this instance.
        /// </summary>
        public double GetPixelsPer( UnitType unitType )
        {
            switch( unitType )
            {
                case UnitType.Centimeters:
                    return GetPixelsPer( UnitType.Inches ) / 2.54f;
                case UnitType.Inches:
                    return 96;
                case UnitType.Millimeters:
                    return GetPixelsPer( UnitType.Centimeters ) / 10;
                case UnitType.Printer:
                    return GetPixelsPer( UnitType.Inches ) / 100;
                case UnitType.Pixels:
                    return 1;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Converts to pixels and then to the target. For example, 2 inches is 192 pixels, which is
        /// about 50.8 millimeters.
        /// </summary>
        public Unit To( UnitType unitType )
        {
            return new Unit( ( ( _value * GetPixelsPer(_unitType) ) / GetPixelsPer(unitType) ), unitType );
        }

        /// <summary>
        /// Both operands are converted to pixels first, so the result is always in pixels whatever
        /// units went in.
        /// </summary>
        static public Unit operator + (Unit a, Unit b)
        {
            return new Unit( a.To( UnitType.Pixels ).Value + b.To( UnitType.Pixels ).Value, UnitType.Pixels );
        }

        static public Unit operator - (Unit a, Unit b)
        {
            return new Unit( a.To( UnitType.Pixels ).Value - b.To( UnitType.Pixels ).Value, UnitType.Pixels );
        }
        static public Unit operator * (Unit a, Unit b)
        {
            return new Unit( a.To( UnitType.Pixels ).Value * b.To( UnitType.Pixels ).Value, UnitType.Pixels );
        }
        static public Unit operator / (Unit a, Unit b)
        {
            return new Unit( a.To( UnitType.Pixels ).Value / b.To( UnitType.Pixels ).Value, UnitType.Pixels );
        }
        /// <summary>
        /// Yields the value in pixels, not in the unit it was stored in.
        /// </summary>
        static public implicit operator double( Unit u )
        {
            return u.To( UnitType.Pixels ).Value;
        }
    }
}
