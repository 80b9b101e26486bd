using System;

namespace ZenreNix.SliderBar
{
	/// <summary>
	/// Specifies the border style for a control.
	/// </summary>
	public enum MACBorderStyle 
    {
		/// <summary>
		/// No border
		/// </summary>
		None,
		/// <summary>
		/// A dashed-line border.
		/// </summary>
		Dashed,
		/// <summary>
		/// A dotted-line border.
		/// </summary>
		Dotted,
		/// <summary>
		/// A rectangular inset single-line border.
		/// </summary>
		Inset,
		/// <summary>
		/// A rectangular outset single-line border.
		/// </summary>
		Outset,
		/// <summary>
		/// A solid border.
		/// </summary>
		Solid,
        /// <summary>
        /// Members take implicit values in declaration order, so Adjust is 6 and Bump through
        /// SunkenOuter follow it. Inserting, removing or reordering entries renumbers every later
        /// style, which changes the meaning of any value that was stored or compared as a number.
        /// </summary>
        Adjust,
		/// <summary>
		/// A bump border.
		/// </summary>
		Bump,
		/// <summary>
		/// An etched border.
		/// </summary>
		Etched,
		/// <summary>
		/// A flat border.
		/// </summary>
		Flat,
		/// <summary>
		/// A raised border.
		/// </summary>
		Raised,
		/// <summary>
		/// A raised inner border.
		/// </summary>
		RaisedInner,
		/// <summary>
		/// A raised outer border.
		/// </summary>
		RaisedOuter,
		/// <summary>
		/// A sunken border.
		/// </summary>
		Sunken,
		/// <summary>
		/// A sunken inner border.
		/// </summary>
		SunkenInner,
		/// <summary>
		/// A sunken outer border.
		/// </summary>
        SunkenOuter,
    }

    //-----------------------------------------------------------------------------
    // ValueChangedHandler
    //-----------------------------------------------------------------------------
    public delegate void ValueChangedHandler(object sender, Decimal value);
}
