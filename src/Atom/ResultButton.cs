/*
 * Defines a button kind that ThorSearchBox keeps two instances of, as its result and folder
 * templates. The constructor strips several capabilities from the base button. The property
 * enumerator supplies the properties the property pane shows for it. ThorSearchBox adds Movable
 * back only around its own base layout call and removes it afterwards, so outside layout the
 * template stays non-movable.
 */
using PelteMex.WinControls;
using System.Collections;
using System.Drawing;
using System.Xml.XPath;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.Atom
{
	#region ResultButton

	/// <summary>
	/// A template button for a ThorSearchBox result
	/// </summary>
	internal class ResultButton : Button
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="mainWindow">parent window</param>
        public ResultButton(MainWindow mainWindow)
			: base(mainWindow)
		{
			// Clears Movable, Saveable and EditInPlace right after base construction, so
			// ThorSearchBox's later AddCapabilities/RemoveCapabilities calls start from a template
			// that lacks them.
			base.RemoveCapabilities(Capability.Movable | Capability.Saveable | Capability.EditInPlace);
		}

		/// <summary>
		/// Get property enumerator
		/// </summary>
		/// <returns></returns>
        public override IEnumerator GetPropertyEnumerator()
		{
            // Iterator method: the entries are produced lazily on each enumeration, in this order,
            // and each second argument is passed through unchanged.
            yield return new PropertyPaneProperty("Font", 1);
            yield return new PropertyPaneProperty("TextColor", 28);
            yield return new PropertyPaneProperty("TextBackgroundColor", 39);
            yield return new PropertyPaneProperty("HorzJust", 40);
            yield return new PropertyPaneProperty("VertJust", 41);
			yield return new PropertyPaneProperty("SymbolLayout", 13);
            yield return new PropertyPaneProperty("SubClassId", 5);
            yield return new PropertyPaneProperty("Shape", 6);
            yield return new PropertyPaneProperty("BkgImage", 52);
			yield return new PropertyPaneProperty("BkgImagePressed", 53);
			yield return new PropertyPaneProperty("BkgImageHot", 54);
 			yield return new PropertyPaneProperty("BkgImageWrap", 55);
            yield return new PropertyPaneProperty("BgColor", 7);
            yield return new PropertyPaneProperty("BgGradient", 8);
            yield return new PropertyPaneProperty("BgGradientColor", 9);
            yield return new PropertyPaneProperty("BorderColor", 10);
            yield return new PropertyPaneProperty("BorderWidth", 11);
            yield return new PropertyPaneProperty("BorderStyle", 12);
            yield return new PropertyPaneProperty("Events", 17);
            yield return new PropertyPaneProperty(Atom.XmlNode_ClientMargin, 63);
            yield return new PropertyPaneProperty("PropertyLineLeading", 64);
			// The last six entries all pass 1000. ThorSearchBox yields these same names only for
			// power users, but here they are yielded unconditionally.
			yield return new PropertyPaneProperty("HostOverrideSwipeStyle", 1000);
			yield return new PropertyPaneProperty("HostOverrideScrollVisibility", 1000);
			yield return new PropertyPaneProperty("HostOverrideScrollSize", 1000);
			yield return new PropertyPaneProperty("Scrollable", 1000);
			yield return new PropertyPaneProperty("SwipeStyle", 1000);
			yield return new PropertyPaneProperty("ScrollVisibility", 1000);
		}
		
	}
	#endregion ResultButton
}
