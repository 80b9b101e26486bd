/*
 * A tab atom that draws its label and symbol through an inner TabSmartSym. Tab passes its text,
 * font and colors through to that symbol. The symbol's bounding box comes from the tab rectangle
 * and is recomputed by CalcRects whenever TabRect is set, after Load, and after a copy or clone.
 * Load reads the SmartSym, TabVisible and atomOpen child elements in any order and ignores others.
 * Save writes them back inside one Tab element.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Xml.XPath;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.LWData;
using ProjectSys;
using PelteMex.Themes;
using System.Windows.Forms;

namespace PelteMex.Atom
{
	public class Tab : AtomOpen
	{

		#region Constants...

		public static string XmlNode_Object = "Tab";
		public const string XmlNode_TabVisible = "TabVisible";

		#endregion Constants...

		#region Member Variables...

		private readonly string _currentVersion = "1.0";

		// may want to do a little more work on this to make a library object
		// that we can deal with.

		private Rectangle	_tabRect;
		private TabSmartSym  	_smartSymbol;
		private bool		_tabVisible = true;
		private bool		_disposed;

		#endregion Member Variables...

		#region Properties...

		/// <summary>
		/// Every assignment reruns CalcRects, so the symbol's box follows the tab rectangle.
		/// </summary>
		public Rectangle TabRect
		{
			get {return _tabRect;}

			set
			{
				_tabRect = value;
				CalcRects();
			}
		}

		public bool TabVisible
		{
			get {return _tabVisible;}
			set
			{
				_tabVisible = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// When a symbol exists, the tab's text is the symbol's text rather than the base atom's.
		/// </summary>
		public override string GetText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
		{
			if (_smartSymbol != null)
				return _smartSymbol.GetText(type, includeFormatting, includeCode, includeSpeech);
			else
				return base.GetText(type, includeFormatting, includeCode, includeSpeech);

		}


		public SmartSym SmartSymbol
		{
			get {return _smartSymbol;}
		}

		/// <summary>
		/// The getters read from _smartSymbol directly, so they depend on the symbol always being
		/// present. The setters update both the base atom and the symbol so the two stay in step.
		/// </summary>
		public override Font Font
		{
			get{return _smartSymbol.Font;}
			set
			{
				base.Font = value;
				_smartSymbol.Font = value;
			}
		}

		public override Color TextColor
		{
			get{return _smartSymbol.TextColor;}
			set
			{
				base.TextColor = value;
				_smartSymbol.TextColor = value;
			}
		}

		public override Color TextBackgroundColor
		{
			get{return _smartSymbol.TextBackgroundColor;}
			set
			{
				base.TextBackgroundColor = value;
				_smartSymbol.TextBackgroundColor = value;
			}
		}

		public override bool InHiddenCell
		{
			get
			{
				return false;
			}
		}

		#endregion Properties...

		#region Constructor...
		/// <summary>
		/// Starts hidden and builds a default symbol from _tabRect, which still holds its default
		/// empty rectangle here. The XML constructor may then replace that symbol in Load.
		/// </summary>
		public Tab(MainWindow mainWindow) : base(mainWindow)
		{
			Capabilities = Capability.AcceptChildren | Capability.Saveable;
			this.Visible = false;
			_smartSymbol = new TabSmartSym(this, this.MainWindow, _tabRect, null, null, SmartSymLayout.LabelRightSymbolLeft);
		}

		public Tab(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : this(mainWindow)
		{
			Load(node, bDisplay);
		}
		#endregion Constructor...

		#region Methods...

		public override void ParentSubClassIdChanged()
		{
			_smartSymbol.ParentSubClassIdChanged();
			base.ParentSubClassIdChanged ();

		}

		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			string version = node.GetAttribute("version", string.Empty);

			XPathNodeIterator nodeIt = node.SelectChildren(XPathNodeType.Element);

			// Element names match without regard to case. A missing TabVisible element leaves
			// _tabVisible true, and the same applies when its value cannot be converted, because
			// the default passed is true.
			while(nodeIt.MoveNext())
			{
				if (String.Equals(nodeIt.Current.Name, SmartSym.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
				{
					_smartSymbol = new TabSmartSym(this, _mainWindow, nodeIt.Current, bDisplay);
				}
                else if (String.Equals(nodeIt.Current.Name, XmlNode_TabVisible, StringComparison.OrdinalIgnoreCase))
                {
                    _tabVisible = TextConverter.Bool(nodeIt.Current.GetAttribute(Atom.XmlAttr_Value, String.Empty), true);
                }
				else if (String.Equals(nodeIt.Current.Name, "atomOpen", StringComparison.OrdinalIgnoreCase))
				{
                    base.Load(nodeIt.Current, bDisplay);
				}
			}
            // Ensures a symbol exists after Load, so the property getters and CalcRects have one
            // to use.
            if (_smartSymbol == null)
			{
                _smartSymbol = new TabSmartSym(this, this.MainWindow, _tabRect, null, null, SmartSymLayout.LabelRightSymbolLeft);
			}

			CalcRects();

			return true;
		}

		/// <summary>
		/// Writes SmartSym, then TabVisible, then the base atom's element; Load accepts these in
		/// any order.
		/// </summary>
		public override void Save(XmlWriter outputWriter)
		{
			outputWriter.WriteStartElement(XmlNode_Object);
			outputWriter.WriteAttributeString("version", _currentVersion);
			outputWriter.WriteAttributeString(XmlNode_Name, this.Name);

			_smartSymbol.Save(outputWriter);

            WriteXmlValue(outputWriter, XmlNode_TabVisible, _tabVisible.ToString());

            base.Save(outputWriter);

			outputWriter.WriteEndElement();
		}

		public override void IncrementReferences(MpsContext context)
		{
			base.IncrementReferences(context);

			if (_smartSymbol != null)
				_smartSymbol.IncrementReferences(context);
		}

		protected override void OnDraw(AtomDC dc)
		{
			ThemePropHelper stateProperties = null;
			// Theme properties are taken only from a TabControl parent. Under any other parent,
			// the tab draws nothing of its own here.
			if (Parent != null && Parent is TabControl)
			{
				stateProperties = Parent.ThemePropHelper;
			}

			ThemedTabControl tabControl = (stateProperties == null)?null:stateProperties.SubClassId.SubClass as ThemedTabControl;
			// Only a themed tab control that draws with parts paints the tab face. It passes the
			// fixed part index 4 and the Normal or Disabled state, chosen from Enabled.
			if (tabControl != null && tabControl.UsesPartsToDraw)
			{
				if (stateProperties != null)
				{
					stateProperties.DrawPart(dc, 4, LocalRect, this.Enabled ? ControlState.Normal : ControlState.Disabled);
				}
				else
				{
					dc.Graphics.FillRectangle(Brushes.White, LocalRect);
				}
			}
		}

		protected override void DrawZoomHighlight(Graphics g, HighlightInfo highlightInfo)
		{
			g.FillRectangle(Brushes.White, highlightInfo.ScreenBounds);

			base.DrawZoomHighlight(g, highlightInfo);
 
		}

		/// <summary>
		/// While the tab is hidden, its children report HitTestAllFlags in place of their own
		/// capabilities. The scripting filter below always passes capabilities through unchanged.
		/// </summary>
		public override Capability FilterChildCaps(Atom childAtom, Capability eCapabilities)
		{
			if (!this.Visible)
				return Capability.HitTestAllFlags;
			else
				return eCapabilities;
		}

		public override Capability FilterChildCapsForScripting(Atom childAtom, Capability eCapabilities)
		{
			return eCapabilities;
		}
		/// <summary>
		/// Recurses into the children only and never adds the tab itself to the list.
		/// </summary>
		public override void RecurAddingDesignModeAtoms(ref System.Collections.Generic.List<Atom> atoms)
		{
			if (HasChildren)
			{
				System.Collections.ObjectModel.ReadOnlyCollection <Atom> childList = Children;
				for (int i=0; i<childList.Count; i++)
					childList[i].RecurAddingDesignModeAtoms(ref atoms);
			}
		}

		/// <summary>
		/// With no themed parent, the rect shrinks by 5 on the left and right and by 10 on the top
		/// and bottom. For example, 100x40 at (0,0) becomes 90x20 at (5,10) and is applied. A
		/// 100x25 rect becomes 90x5, which is below the 10-pixel minimum height, so the symbol
		/// keeps its previous box.
		/// </summary>
		private void CalcRects()
		{
			Rectangle rect = _tabRect;
			ThemedTabControl tabControl = (this.Parent != null && this.Parent.ThemePropHelper != null)? this.Parent.ThemePropHelper.SubClassId.SubClass as ThemedTabControl : null;
			if (tabControl != null)
			{
				rect = tabControl.GetTabClientRect(rect, this.IsVisible());
			}
			else
			{
				rect.Inflate(-5, -10);
			}
			if (rect.Height < 10)
				return;

			// The live image is reset only when the box actually changes, which avoids needless
			// redraw work.
			if (_smartSymbol.BoundingBox != rect)
			{
				_smartSymbol.BoundingBox = rect;
				_smartSymbol.ResetLiveImage(false);
			}
		}

		/// <summary>
		/// A copy copies into the existing symbol, while a clone replaces it with a clone of the
		/// source's symbol. The symbol's own CopyOrClone takes _owner from the source, so the owner
		/// is repointed to this tab afterwards.
		/// </summary>
		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			Tab pSource = sourceAtom as Tab;
			if (pSource == null)
				return;

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);

			if (isCopy)
			{
				_smartSymbol.Copy(pSource._smartSymbol);
			}
			else
			{
				_smartSymbol = (TabSmartSym)pSource._smartSymbol.Clone(fullCopy);
			}

			_smartSymbol._owner = this;
			_tabRect = pSource._tabRect;
			_tabVisible = pSource._tabVisible;

			CalcRects();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (!_disposed)
			{
				_disposed = true;
			}
		}

		#endregion Methods...

		#region Inner Class

		/// <summary>
		/// Forwards theme lookups to its owning tab, so _owner must be set before a theme helper is
		/// requested.
		/// </summary>
		class TabSmartSym : SmartSym
		{
			// property values
            public Tab _owner;

			#region Constructors

			protected TabSmartSym(MainWindow mainWindow) : base(mainWindow)
			// block default constructor
			{
			}

			public TabSmartSym(Tab owner, MainWindow mainWindow, Rectangle rect, SymbolReference symbolRef, Label label, SmartSymLayout layout) : base(mainWindow)
			{
				this._owner = owner;
				Init(rect, symbolRef, null, label,null, layout, null);
			}


			public TabSmartSym(Tab owner, MainWindow mainWindow, XPathNavigator node, bool bDisplay) : base(mainWindow)
			{
				this._owner = owner;
				Load(node, bDisplay);

			}
			#endregion Constructors
			#region Methods

			public override ThemePropHelper GetThemePropHelper()
			{
				return _owner.GetThemePropHelper();
			}

			protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
			{
				TabSmartSym pSource = sourceAtom as TabSmartSym;
				if (pSource == null)
					return;

				base.CopyOrClone(sourceAtom, isCopy, fullCopy);
				_owner = pSource._owner;
			}

			#endregion Methods

		}

		#endregion Inner Class

	}
}
