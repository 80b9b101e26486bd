namespace PelteMex.Themes
{
	/// <summary>
	/// A named template of style values from which Theme.StyleSet.GeneratePropertySet makes one
	/// property per colour, named "colour name - setup name".
	/// </summary>
	public class ThemePropSetup : ThemeProp
	{
		public string Name { get; set; }

		public ThemePropSetup(Theme theme, string name = null) : base(theme, null)
		{
			Name = name;
		}
	}
}
