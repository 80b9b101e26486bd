using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using PelteMex.Core;

namespace PelteMex.Themes
{
	/// <summary>
	/// Defines a variation on an item's color.
	/// </summary>
	public class ThemeColorVariation
	{
		/// <summary>
		/// The percent change between this color and the base color.
		/// </summary>
		public int PercChange;

		/// <summary>
		/// The varied color.
		/// </summary>
		public System.Drawing.Color Color;

		/// <summary>
		/// Creates a new ThemeColorVariation object
		/// </summary>
		/// <param name="color">The varied color.</param>
		/// <param name="percChange">The percent change from the original.</param>
		public ThemeColorVariation(System.Drawing.Color color, int percChange)
		{
			this.Color = color;
			this.PercChange = percChange;
		}
	}

	/// <summary>
	/// Defines a collection of colors that come from a base color that can be
	/// applied.
	/// </summary>
	public class ThemeColor
	{
		/// <summary>
		/// The default number of color variations.
		/// </summary>
		protected const int _dfltNumVariations = 7;

		/// <summary>
		/// The number of color variations.
		/// </summary>
		protected int _numVariations;

		/// <summary>
		/// The base color that all variations are derived from.
		/// </summary>
		protected Color _color;

		/// <summary>
		/// The variations from base color.
		/// </summary>
		protected ThemeColorVariation[] _variationArray;

		/// <summary>
		/// The variations from base color.
		/// </summary>
		protected VariationCollection _variations;

		/// <summary>
		/// The theme color name.
		/// </summary>
		protected string _name;

		/// <summary>
		/// Gets the name of this color.
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		#region Construction

		/// <summary>
		/// Creates an instance of the ThemeColor class.
		/// </summary>
		public ThemeColor()
		{
			_variations = new VariationCollection(this);
		}

		/// <summary>
		/// Creates an instance of the ThemeColor class.
		/// </summary>
		public ThemeColor(string name, Color color) : this()
		{
			_name = name;
			// Uses the default of seven variations.
			_numVariations = _dfltNumVariations;
			SetColor(color);
		}

		/// <summary>
		/// Creates an instance of the ThemeColor class.
		/// </summary>
		public ThemeColor(string name, Color color, int numVariations) : this()
		{
			_name = name;
			// The count is not checked; zero gives an empty variation array, and a negative count
			// throws when the array is created.
			_numVariations = numVariations;
			SetColor(color);
		}

		/// <summary>
		/// Sets the base color.
		/// </summary>
		protected void SetColor(Color color)
		{
			_color = color;

			// The array is created only once, so changing the colour later keeps the same count
			// and refills it.
			if (null == _variationArray)
			{
				_variationArray = new ThemeColorVariation[_numVariations];
			}

			CalcVariations();
		}

		/// <summary>
		/// Calculates variations.
		/// </summary>
		protected void CalcVariations()
		{
			// Get the HSL values
			ColorHSL colorHSL = new ColorHSL(_color);

			// The minimum and maximum change (%) when lightening
			float percChangeMinLight = 0.05F;
			// This is not const because near-black colours lower it to 0.5 below.
			float percChangeMaxLight = 0.8F;

			// The minimum and maximum change (%) when darkening
			float percChangeMinDark = 0.05F;
			const float percChangeMaxDark = 0.5F;

			int numDark;
			int numLight;
			int numVariations = _variationArray.Length;

			// Near-black colors are only lightened, near-white colors are only
			// darkened, and all others are split between both directions
			if (colorHSL.L < 0.1F)
			{
				numLight = numVariations;
				numDark = 0;
				// For a near-black colour every slot is a lighter shade, up to halfway to white.
				percChangeMaxLight = 0.5F;
			}
			else if (colorHSL.L > 0.9F)
			{
				numLight = 0;
				numDark = numVariations;
			}
			else
			{
				// For mid-tone colours the odd slot goes to the lighter shades; seven variations
				// give four lighter and three darker.
				numDark = numVariations / 2;
				numLight = numVariations - numDark;
				// Mid tones start at twenty percent so the first shade is clearly different from
				// the base colour.
				percChangeMinLight = percChangeMinDark = 0.2F;
			}

			float origLum = colorHSL.L;
			int variationIdx = 0;

			if (numLight > 0)
			{
				// For seven variations of a mid tone: (0.8 - 0.2) / 4 = 0.15, so the shades are
				// 20, 35, 50 and 65 percent toward white.
				float increment = (percChangeMaxLight - percChangeMinLight) / numLight;

				// Round the increment up to a multiple of five percent
				if (increment % 0.05F > 0.0F)
				{
					// Float remainders are rarely exact, so a step that is already a multiple of
					// five percent may still be bumped up to the next one.
					increment += 0.05F;
					increment -= increment % 0.05F;
				}

				// Lightest variation first
				for (int i = numLight - 1; i >= 0; i--)
				{
					float percChange = percChangeMinLight + (increment * i);

					// Lightening moves the lightness a fraction of the way toward one, so it never
					// goes past white.
					colorHSL.L = origLum + (1.0F - origLum) * percChange;

					_variationArray[variationIdx++] = new ThemeColorVariation(colorHSL.ToColor(),
						(int)(percChange * 100.0F));
				}
			}

			if (numDark > 0)
			{
				// With a single darker shade there is no step, and it is darkened only by the
				// minimum change.
				float decrement = (numDark > 1) ?
					(percChangeMaxDark - percChangeMinDark) / (numDark - 1) : 0.0F;

				// Round the decrement up to a multiple of five percent
				if (decrement % 0.05F > 0.0F)
				{
					decrement += 0.05F;
					decrement -= decrement % 0.05F;
				}

				// Darkest variation last
				for (int i = 0; i < numDark; i++)
				{
					float percChange = percChangeMinDark + (decrement * i);

					// Darkening scales the lightness toward zero, so it never goes below black.
					colorHSL.L = origLum * (1.0F - percChange);

					_variationArray[variationIdx++] = new ThemeColorVariation(colorHSL.ToColor(),
						(int)(-percChange * 100.0F));
				}
			}
		}
		#endregion

		/// <summary>
		/// The number of discreet colors.
		/// </summary>
		public int Count
		{
			// Counts the base colour as well as the variations, which matches the indexes of this
			// class's indexer.
			get { return _variationArray.Length + 1; }
		}

		/// <summary>
		/// Returns an enumerator for extracting the color variations.
		/// </summary>
		public VariationCollection Variations
		{
			get { return _variations; }
		}

		/// <summary>
		/// Collection of variations of theme color objects.
		/// </summary>
		public class VariationCollection
		{
			ThemeColor _owner;

			/// <summary>
			/// Creates an instance of the VariationCollection class.
			/// </summary>
			private VariationCollection() {}

			/// <summary>
			/// Creates an instance of the VariationCollection class.
			/// </summary>
			/// <param name="owner">The ThemeColor object associated with
			/// this collection.</param>
			internal VariationCollection(ThemeColor owner)
			{
				_owner = owner;
			}

			/// <summary>
			/// The number of variations in the color.
			/// </summary>
			public int Count
			{
				get { return _owner._variationArray.Length; }
			}

			/// <summary>
			/// Retrieves an enumerator of all the colors in the collection.
			/// </summary>
			/// <returns></returns>
			public System.Collections.IEnumerator GetEnumerator()
			{
				return _owner._variationArray.GetEnumerator();
			}

			/// <summary>
			/// The variation in this collection.
			/// </summary>
			public ThemeColorVariation this[int variationIdx]
			{
				get
				{
					// Indexes out of range are clamped to the first or last variation instead of
					// throwing; null is returned only when there are no variations.
					if (variationIdx < 0)
					{
						variationIdx = 0;
					}

					if (variationIdx >= _owner._variationArray.Length)
					{
						if (_owner._variationArray.Length == 0)
						{
							return null;
						}

						variationIdx = _owner._variationArray.Length - 1;
					}

					return _owner._variationArray[variationIdx];
				}
			}
		}

		/// <summary>
		/// Gets the color represented by this object.
		/// </summary>
		public Color Color
		{
			get { return this._color; }
		}

		/// <summary>
		/// The current theme color, or a variation if provided.
		/// Index 0 is the base color; the following indexes are the
		/// variations, ordered from the lightest to the darkest.
		/// Indexes out of range return the base color.
		/// </summary>
		public Color this[int clrIdx]
		{
			get
			{
				// Index 0 is the base colour, so the variation index is one less than the given
				// index.
				if (0 == clrIdx)
				{
					return _color;
				}

				clrIdx--;
				if (clrIdx < 0 || clrIdx >= _variationArray.Length)
				{
					return this._color;
				}

				return _variationArray[clrIdx].Color;
			}
		}
	}

	/// <summary>
	/// Defines a collection of objects may be referenced by index.
	/// </summary>
	public class ThemeIndexCollection<T> where T : class
	{
		/// <summary>
		/// The list of objects.
		/// </summary>
		protected List<T> _list;
		
		#region Construction
		/// <summary>
		/// Creates an instance of the ThemeIndexCollection class.
		/// </summary>
		private ThemeIndexCollection() { }

		/// <summary>
		/// Creates an instance of the ThemeIndexCollection class.
		/// </summary>
		internal ThemeIndexCollection(List<T> list)
		{
			_list = list;
		}
		#endregion
		
		#region Accessors
		/// <summary>
		/// The number of theme classes in this collection.
		/// </summary>
		public int Count
		{
			get { return _list.Count; }
		}

		/// <summary>
		/// Retrieves an enumerator of all the theme sub classes in the collection.
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		/// <summary>
		/// Gets the theme class at a specific index in the collection.
		/// </summary>
		public T this[int idx]
		{
			get
			{
				// Any index out of range, too high as well as negative, returns the first item;
				// null is returned only for an empty list.
				if (idx < 0 || idx >= _list.Count)
				{
					if (_list.Count > 0)
					{
						idx = 0;
					}
					else
					{
						return null;
					}
				}

				return _list[idx];
			}
		}
		#endregion
	}
}
