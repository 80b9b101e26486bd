using System.Drawing;
using PelteMex.Themes;
using PelteMex.Core;

namespace PelteMex.Atom
{
	/// <summary>
	/// This represents style information being sent to the atom.  Used to give the Atom
	/// information on how to arrange the the symbole and text and what the text should look like.
	/// </summary>
	public class AtomStyle
	{
		/// <summary>
		/// Value-type hints are nullable, so each one can be left without a value.
		/// </summary>
		public SmartSymLayout? SymLayout;
		public Font Font;
		public Color? TextColor;		
		public Color? TextBackgroundColor;
		public HorizontalJust? HorzJust;
		public VerticalJust? VertJust;
		public Theme.Class? ThemeClass;
		public ThemeSubClassId? ThemeSubClassId;
		public ThemeProp ThemeProp;
	}
}
