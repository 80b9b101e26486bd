/*
 * A drop-down whose dropped part is a ButtonPanel of buttons supplied by the caller. It owns one
 * panel, installs it as ChildAtom, and forwards AnimateDown and AnimationOrigin to it so that the
 * base DropDown's animation acts on the panel. The control is disabled while it has no buttons:
 * AddButton enables it and Clear disables it. Button rows take the control's width and a fixed
 * 50-pixel height, recalculated on resize and after loading.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using PelteMex.Core;
using PelteMex.Themes;
using PelteMex.WinControls;

namespace PelteMex.Atom
{
	public class DropDownButtonList : DropDown
	{
		public static string XmlNode_Object = "DropDownButtonList";

		private readonly string _currentVersion = "1.0";
		private ButtonPanel _buttonPanel;

		private PropertyPaneProperty[] _properties = {
														 new PropertyPaneProperty("Hidden", 14),
														 new PropertyPaneProperty("Disabled", 15),
														 new PropertyPaneProperty("Locked", 20),
														 new PropertyPaneProperty("Scannable", 59),
														 new PropertyPaneProperty("Name", 16),
														 new PropertyPaneProperty("AudioCue", 1000),
													 };

		public override string XmlNode_ObjectProp => XmlNode_Object;

		public override string FriendlyObjectName => "Drop Down Button List";

		protected override bool AnimateDown
		{
			get => _buttonPanel.AnimateDown;
			set => _buttonPanel.AnimateDown = value;
		}

		protected override int AnimationOrigin
		{
			get => _buttonPanel.AnimationOrigin;
			set => _buttonPanel.AnimationOrigin = value;
		}

		/// <summary>
		/// This drop-down always animates.
		/// </summary>
		protected override bool Animate => true;

		public override IEnumerator GetPropertyEnumerator()
		{
			return _properties.GetEnumerator();
		}

		public DropDownButtonList(MainWindow mainWindow)
			: base(mainWindow, DropDownStyle.DropButton)
		{
			_buttonPanel = new ButtonPanel(mainWindow, this);
			ChildAtom = _buttonPanel;
			// Starts disabled until a button is added.
			Enabled = false;
		}

		public DropDownButtonList(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : base(mainWindow)
		{
			_buttonPanel = new ButtonPanel(mainWindow, this);
			ChildAtom = _buttonPanel;
			// The panel must exist before Load, because Load ends in CalcRects, which sets the
			// panel's ButtonSize.
			Load(node, bDisplay);
			Enabled = false;
		}

		public void AddButton(string title, Button.OnButtonSelectHandler onClick)
		{
			AddButton(title, onClick, null);
		}

		public void AddButton(string title, Button.OnButtonSelectHandler onClick, object tag)
		{
			_buttonPanel.AddButton(title, onClick, tag);
			Enabled = true;
		}

		public void Clear()
		{
			_buttonPanel.Clear();
			Enabled = false;
		}

		/// <summary>
		/// The drop-down is sized to the panel's content, which is its rows plus the panel frame.
		/// </summary>
		public override Size GetDropDownSize()
		{
			return _buttonPanel.ContentSize;
		}

		public override void OnTransformChanged(AtomTransformType type)
		{
			base.OnTransformChanged(type);

			if ((type & AtomTransformType.Size) != 0)
			{
				CalcRects();
			}
		}

		/// <summary>
		/// Loads the child element named by DropDown's XmlNode_ObjectProp, matched ignoring case,
		/// and always returns true.
		/// </summary>
		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			string version = node.GetAttribute("version", String.Empty);
			XPathNodeIterator iter = node.SelectChildren(XPathNodeType.Element);
			while (iter.MoveNext())
			{
				if (String.Equals(iter.Current.Name, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
				{
					base.Load(iter.Current, bDisplay);
				}
			}

			// Loading can change BoundingBox, so the rows are recalculated afterwards.
			CalcRects();

			return true;
		}

		public override void Save(XmlWriter outputWriter)
		{
			outputWriter.WriteStartElement(XmlNode_Object);
			outputWriter.WriteAttributeString("version", _currentVersion);
			outputWriter.WriteAttributeString(XmlNode_Name, Name);

			base.Save(outputWriter);

			outputWriter.WriteEndElement();
		}

		private void CalcRects()
		{
			// The width feeds the panel's ContentSize width and so GetDropDownSize. Each row is 50
			// high, so four buttons give 200 plus the panel frame.
			_buttonPanel.ButtonSize = new Size(BoundingBox.Width, 50);
		}

		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			// The copy is skipped unless the source is a DropDownButtonList.
			if (!(sourceAtom is DropDownButtonList))
			{
				return;
			}

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);
		}
	}
}
