/*
 * A single-line input box built on MessageWindow, with wrapping and scroll bar off. It can limit
 * typing to a set of permitted characters, and it hands Enter, Escape and Tab to OnSpecialKey
 * subscribers instead of inserting them. It saves as a TextBox element with version and name, a
 * permittedCharacters child, then the base element nested inside; Load reads the same children
 * back. The property pane shows its editable properties, with some listed only for power users.
 * Copying carries over the font, permitted characters and password flag.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using PelteMex.Core;
using PelteMex.WinControls;
using LWDataManagerClass = PelteMex.LWData.LWDataManager;

namespace PelteMex.Atom
{
	public class TextBox : MessageWindow
	{
		public static string XmlNode_Object = "TextBox";

		/// <summary>
		/// An empty set, Any, means no restriction, because OnKeyPress filters only when the set is
		/// non-empty. PhoneNumbers adds brackets, space, dash, star and hash to NumbersOnly.
		/// </summary>
		public static class PermittedCharacterSets
		{
			public static string Any = "";
			public static string NumbersOnly = ".-1234567890";
			public static string PhoneNumbers = "( )-*#" + NumbersOnly;
		}
		
		public delegate void SpecialKeyHandler (object sender, SpecialKey key);
		public event SpecialKeyHandler OnSpecialKey;

		public override string XmlNode_ObjectProp
		{
			get { return XmlNode_Object;}
		}

		readonly string _currentVersion = "1.0";

		public override string FriendlyObjectName
		{
			get {return "Text Box";}
		}

		public override bool IsPassword
		{
			get {return base.IsPassword;} 
			set {base.IsPassword = value;}
		}
		
		//Can not speak a state
		public override bool GetsOrSetsState()
		{
			return false;
		}

		public override string AudioCue
		{
			get
			{
				// Falls back to a default cue when none is set.
				if (_audioCue == null || _audioCue.Length == 0)
					return "text box";
				else
					return base.AudioCue;
			}

			set { base.AudioCue = value; }
		}


		public string PermittedCharacters { get; set; }
		
		/// <summary>
		/// The power-user entries depend on IsPowerUser at the moment the pane is enumerated.
		/// </summary>
		public override System.Collections.IEnumerator GetPropertyEnumerator()
		{
			yield return new PropertyPaneProperty("BgColor", 7);
			yield return new PropertyPaneProperty("BgGradient", 8);
			yield return new PropertyPaneProperty("BgGradientColor", 9);
			yield return new PropertyPaneProperty("BorderColor", 10);
			yield return new PropertyPaneProperty("BorderWidth", 11);
			yield return new PropertyPaneProperty("BorderStyle", 12);
			yield return new PropertyPaneProperty("Font", 1);
			yield return new PropertyPaneProperty("TextColor", 28);
			yield return new PropertyPaneProperty("TextBackgroundColor", 39);
			yield return new PropertyPaneProperty("HorzJust", 1000);
			yield return new PropertyPaneProperty("VertJust", 1000);
			yield return new PropertyPaneProperty("Hidden", 14);
			yield return new PropertyPaneProperty("Disabled", 15);
			yield return new PropertyPaneProperty(XmlNode_Locked, 20);
			if (LWDataManagerClass.IsPowerUser)
				yield return new PropertyPaneProperty(XmlNode_Scannable, 59);
			yield return new PropertyPaneProperty("Name", 16);
			yield return new PropertyPaneProperty("Events", 17);
			yield return new PropertyPaneProperty("AudioCue", 1000);
			yield return new PropertyPaneProperty("ResponseType", 1000);
			yield return new PropertyPaneProperty("IsPassword", 1000);
			yield return new PropertyPaneProperty("PermittedCharacters", 1000);
			yield return new PropertyPaneProperty(XmlNode_ClientMargin, 63);
			if (LWDataManagerClass.IsPowerUser)
			{
				yield return new PropertyPaneProperty("PropertyLineLeading", 64);
				yield return new PropertyPaneProperty("KeyboardIntent", 1000);
			}
			yield return new PropertyPaneProperty("HorizontalAlignment", 57);
			yield return new PropertyPaneProperty("VerticalAlignment", 58);
		}

		public TextBox(MainWindow mainWindow)
			: base(mainWindow)
		{
			InitValues();
		}
		
		public TextBox(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : base(mainWindow, node, bDisplay)
		{
			InitValues();
		}

		void InitValues()
		{
			_designModeTitle = "Text Box";
			SetNoWrap(true);
			SetNoScrollBar(true);
			// Clearing after speech follows the application setting, which defaults to false.
			ClearAfterSpeech = LWDataManagerClass.Settings.GetBoolean("MsgWndClearAfterSpeech", false);
		}

		/// <summary>
		/// Loads a text box from XML
		/// </summary>
		public override bool Load (XPathNavigator node, bool bDisplay)
		{
			string sVersion = node.GetAttribute("version", string.Empty);

			// Child element names are matched without regard to case, and unknown elements are
			// skipped. The base object's data is loaded from its own nested element, and the
			// method returns true in every case.
			XPathNodeIterator xpni = node.SelectChildren(XPathNodeType.Element);
			while (xpni.MoveNext())
			{
				if (string.Equals(xpni.Current.Name, "permittedCharacters", StringComparison.OrdinalIgnoreCase))
					PermittedCharacters = xpni.Current.GetAttribute(XmlAttr_Value, string.Empty);
				else if (string.Equals(xpni.Current.Name, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
					base.Load(xpni.Current, bDisplay);
			}//while

			return true;
		}//method

		/// <summary>
		/// Save a text box in XML format
		/// </summary>
		/// <param name="outputWriter"></param>
		public override void Save(XmlWriter outputWriter)
		{
			outputWriter.WriteStartElement(XmlNode_Object);
			outputWriter.WriteAttributeString("version", _currentVersion);
			outputWriter.WriteAttributeString(XmlNode_Name, Name);

			// The order is permittedCharacters first, then the nested base element, which is what
			// Load looks for.
			outputWriter.WriteStartElement("permittedCharacters");
			outputWriter.WriteAttributeString(XmlAttr_Value, PermittedCharacters);
			outputWriter.WriteEndElement();

			base.Save(outputWriter);

			outputWriter.WriteEndElement();

		}

		public override bool AcceptsFocusNow()
		{
			// Text Boxes in the canvas can't receive focus (since they'll never draw as having the focus)
			if (Mode == ApplicationMode.Design)
			{
				if (!MainWindow.Modal)
					return false;
			}
			return true;
		}

		//This is for key actions that don't have a key press
		public override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				// F2 and F3 are swallowed and never reach the base handler.
				case Keys.F2:
					break;
				case Keys.F3:
					break;
				default:
					base.OnKeyDown(e);
					break;
			}
		}

		//This is for key actions that do have a key press
		public override void OnKeyPress(KeyPressEventArgs e)
		{
			char c = e.KeyChar;

			// If the text box has an alphabet of permitted characters, make sure the character
			// is within that alphabet; Enter, Escape and Tab always pass to raise OnSpecialKey
			if (PermittedCharacters != null && PermittedCharacters.Length > 0
				&& PermittedCharacters.IndexOf(c) < 0
				&& c != '\r' && c != (char) Keys.Escape && (c != '\t' || _iIsDown))
			{
				return;
			} 


			// Special keys raise the event instead of entering the text, and they are simply
			// dropped when no one is subscribed.
			if (c == '\r')
			{
				if (OnSpecialKey != null) OnSpecialKey(this, SpecialKey.Enter);
			}
			else if (c == (char) Keys.Escape)
			{
				if (OnSpecialKey != null) OnSpecialKey(this, SpecialKey.Escape);
			}
			else if (c == '\t' && !_iIsDown)
			{
				if (OnSpecialKey != null) OnSpecialKey(this, SpecialKey.Tab);
			}
			else
				base.OnKeyPress(e);
		}

		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			TextBox srcTextBox = sourceAtom as TextBox;
			// A source of another type copies nothing, not even the base properties.
			if (srcTextBox == null)
				return;

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);

			this.Font				= srcTextBox.Font;
			this.PermittedCharacters = srcTextBox.PermittedCharacters;
			this.IsPassword			= srcTextBox.IsPassword;

		}

	}
}
