/*
 * Places a DvListView inside the scrollable host atom, exposes its items and selections, and saves
 * and loads it as an AtomListView element wrapped around the host's own data. Selections routed
 * here by item index become changes to that item's selected state. When enabled and visible, it
 * adds one selectable screen model entry per visible item. The current view picks the walker:
 * Details walks rows from the list view's top item, while the icon and tile views walk a grid of
 * fixed-width columns. Both walkers stop once the next item would reach past the content bottom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using PelteMex.WinControls;
using PelteMex.Core;

namespace PelteMex
{
	namespace Atom
	{
		public class AtomListView : AtomControlHost
		{
			/// <summary>
			/// Element name written by Save; Load reads only the children of the node it is handed.
			/// </summary>
			public static string XmlNode_Object = "AtomListView";

			/// <summary>
			/// The hosted list view, created by Factory during construction and owned by this atom.
			/// </summary>
			protected DvListView	_listView;

			private readonly string _currentVersion = "1.0";

			public override string FriendlyObjectName
			{
				get { return "List View"; }
			}

			public DvListView ListView
			{
				get { return _listView; }
			}

			public DvListView.ListViewItemCollection Items
			{
				get { return _listView.Items; }
			}

			public DvListView.SelectedIndexCollection SelectedIndices
			{
				get { return _listView.SelectedIndices; }
			}

			public DvListView.SelectedItemCollection SelectedItems
			{
				get { return _listView.SelectedItems; }
			}

			/// <summary>
			/// Built lazily by yield; the base properties are not included, only this fixed list.
			/// </summary>
			public override IEnumerator GetPropertyEnumerator()
			{
				// Base
				yield return new PropertyPaneProperty("Hidden", PropertyType.Hidden);
				yield return new PropertyPaneProperty("Disabled", PropertyType.Disabled);
				yield return new PropertyPaneProperty(XmlNode_Locked, PropertyType.Locked);

				yield return new PropertyPaneProperty(XmlNode_Scannable, PropertyType.Scannable);

				yield return new PropertyPaneProperty("Name", PropertyType.Name);

				yield return new PropertyPaneProperty("HorizontalAlignment", PropertyType.HorizontalAlignment);
				yield return new PropertyPaneProperty("VerticalAlignment", PropertyType.VerticalAlignment);
			}

			/// <summary>
			/// The chained constructor runs first, so the list view exists before Load reads into
			/// it.
			/// </summary>
			public AtomListView(MainWindow mainWindow, XPathNavigator node, bool bDisplay)
				: this(mainWindow)
			{
				Load(node, bDisplay);
			}

			public AtomListView(MainWindow mainWindow)
				: base(mainWindow)
			{
				Capabilities = Capability.Selectable|Capability.Editable|Capability.Movable|Capability.Saveable|Capability.Sizable;

				// Factory is virtual and called from the constructor, so an override runs before
				// the overriding class's constructor body.
				_listView = Factory();
				// this prevents flicker during scrolling, it allows in the controls of
				// _listView that aren't flicker free to not draw unnessisarly. There
				// may be a performance price to pay.
				_listView.DoubleBuffered = true;
				SetHostedControl(_listView);
			}

			protected virtual DvListView Factory()
			{
				return new DvListView(this);
			}

			/// <summary>
			/// Children are matched by exact, case-sensitive name; returns true even when none
			/// matches.
			/// </summary>
			public override bool Load(XPathNavigator node, bool bDisplay)
			{
				string version = node.GetAttribute("version", String.Empty);

				XPathNodeIterator iterator = node.SelectChildren(XPathNodeType.Element);

				while(iterator.MoveNext())
				{
					if(String.Equals(iterator.Current.Name, base.XmlNode_ObjectProp, StringComparison.Ordinal))
					{
						base.Load(iterator.Current, bDisplay);
					}
				}

				return true;
			}

			public override void Save(XmlWriter outputWriter)
			{
				outputWriter.WriteStartElement(XmlNode_Object);
				outputWriter.WriteAttributeString("version", _currentVersion);
				// The name attribute sits on this element, ahead of whatever the base class writes
				// inside it.
				outputWriter.WriteAttributeString(XmlNode_Name, Name);

				base.Save(outputWriter);

				outputWriter.WriteEndElement();
			}

			/// <summary>
			/// Only self selections are handled; an id outside the item range is ignored.
			/// </summary>
			public override void OnSelect(OnSelectType type, Atom selected, int id, MouseEventArgs e)
			{
				if(type == OnSelectType.Self)
				{
					// check the item id
					if(id < 0 || id >= _listView.Items.Count)
						return;
					
					// MultiSelect is changed only for the duration of this call and restored at
					// the end.
					bool savedMultiSelect = _listView.MultiSelect;

					// Respond to control key for temporary multi-select.
					if(_listView.MultiSelect && ((Control.ModifierKeys & Keys.Control) != 0 || _listView.ForceMultiSelect))
					{
						// Multi-select stays on only if the list allows it and Control is held or
						// ForceMultiSelect is set; otherwise this click acts as a single
						// selection.
						_listView.MultiSelect = true;					
					}
					else
					{
						_listView.MultiSelect = false;
					}
				
					DvListViewItem item = _listView.Items[id];
					if(item != null)
					{
						// In multi-select mode a click toggles the item.
						if(_listView.MultiSelect)
						{
							item.Selected = !item.Selected;
						}
						else
						{
							// Clicking an item already selected among several goes to
							// OnItemSelfSelected instead of setting Selected again.
							if(item.Selected && _listView.SelectedIndices.Count > 1)
								_listView.OnItemSelfSelected(item, true);
							else
								item.Selected = true;
						}
					}

					_listView.MultiSelect = savedMultiSelect;
				}
			}
			
			/// <summary>
			/// Disabled or hidden, the list contributes no entries.
			/// </summary>
			public override void OnAddToScreenModel(List<ScreenModelItem> modelList, ScreenModelFlags flags, bool isRootAtom)
			{
				// not visible or disabled?
				if(!Enabled || !Visible)
					return;

				if(_listView.View == View.Details)
				{
					AddDetailItemsToScreenModel(modelList);
				}
				else if(_listView.View == View.List)
				{
					AddListItemsToScreenModel(modelList);
				}
				else if(_listView.View == View.SmallIcon)
				{
					AddSmallIconItemsToScreenModel(modelList);
				}
				else if(_listView.View == View.LargeIcon)
				{
					AddLargeIconItemsToScreenModel(modelList);
				}
				else if(_listView.View == View.Tile)
				{
					AddTileItemsToScreenModel(modelList);
				}
			}

			// 1 dimension list (top to bottom)
			private void AddDetailItemsToScreenModel(List<ScreenModelItem> modelList)
			{
				Point				scrollPos = new Point();
				// Display Items
				Rectangle itemRect = new Rectangle(_listView._ContentRect.X - _listView._HScrollX, _listView._ContentRect.Y, _listView._ContentRect.Width, _listView._ItemHeight);

				// Items start at the list view's top item and move down one item height per step;
				// the rect is shifted left by the horizontal scroll.
				int itemCount = _listView.Items.Count;

				// With grid lines, each rect stops one pixel short of the next row.
				if(_listView.GridLines)
					itemRect.Height = itemRect.Height - 1;

				// if we are selection scanning we want visible selections to
				// be invalid if less than 50% of the item is visible. Otherwise
				// we take the liarty of calling 25% visible enough.
				int topLimit;
				int bottomLimit;

				// Under scanning input, an item counts only if its bottom is more than half an
				// item height down, and the walk stops once the next item's top is within a third
				// of an item height of the content bottom. With height 30 and bottom 200, a next
				// top of 195 stops (195+10>200) but 185 is still added.
				if(_mainWindow.MainWindowHost.InputType == InputMethodType.Scanning)
				{
					bottomLimit = _listView._ItemHeight / 3;
					topLimit = _listView._ItemHeight / 2;
				}
				else
				{
					topLimit = bottomLimit = 0;
				}

				// A negative top item adds nothing.
				if(_listView._TopItem >= 0)
				{
					for (int i = _listView._TopItem; i < _listView.Items.Count; i++)
					{
						if (itemRect.Y + _listView._ItemHeight - scrollPos.Y > topLimit)
						{
							DvListViewItem item = _listView.Items[i];

							Rectangle screenRect = itemRect;

							LocalToScreen(ref screenRect);

							ScreenModelItem screenModel = new ScreenModelItem(this, screenRect, i, item.Text, 
								ScreenModelItem.ItemFlags.IsSelectable);

							modelList.Add(screenModel);
						}

						itemRect.Y += _listView._ItemHeight;

						// Outside scanning the limit is 0, so an item whose top is at 199 with
						// bottom 200 is still added and one at 200 ends the walk.
						if(itemRect.Y + bottomLimit > _listView._ContentRect.Bottom + scrollPos.Y)
							break;
					}
				}
			}
			// 2 dimension list (top to bottom, left to right)
			private void AddListItemsToScreenModel(List<ScreenModelItem> modelList)
			{
			}
			// 2 dimension list (top to bottom, left to right)
			private void AddSmallIconItemsToScreenModel(List<ScreenModelItem> modelList)
			{
				AddLRIconItemsToScreenModel(modelList);
			}
			// 2 dimension list (top to bottom, left to right)
			private void AddLargeIconItemsToScreenModel(List<ScreenModelItem> modelList)
			{
				AddLRIconItemsToScreenModel(modelList);
			}
			// 2 dimension list (top to bottom, left to right)
			private void AddTileItemsToScreenModel(List<ScreenModelItem> modelList)
			{
				AddLRIconItemsToScreenModel(modelList);
			}
			// 2 dimension list (top to bottom, left to right)
			private void AddLRIconItemsToScreenModel(List<ScreenModelItem> modelList)
			{
				// The vertical scroll is split into whole rows and a remainder; with scroll 75 and
				// height 30, topItem is 2 and the first row starts 15 pixels above the content
				// top. _ItemHeight must be nonzero.
				int topItem = _listView._VScrollY / _listView._ItemHeight;

				int topY = _listView._VScrollY - topItem * _listView._ItemHeight;

				int iIndex = 0;

				// Display Items
				int itemCount = _listView.Items.Count;

				int iColIndex = 0;

				Rectangle itemRect = new Rectangle(_listView._ContentRect.X, _listView._ContentRect.Y - topY, _listView._ItemColWidth, _listView._ItemHeight);

				Point	scrollPos = new Point();

				// if we are selection scanning we want visible selections to
				// be invalid if less than 50% of the item is visible. Otherwise
				// we take the liarty of calling 25% visible enough.
				int topLimit;
				int bottomLimit;

				if(_mainWindow.MainWindowHost.InputType == InputMethodType.Scanning)
				{
					bottomLimit = _listView._ItemHeight / 3;
					topLimit = _listView._ItemHeight / 2;
				}
				else
				{
					topLimit = bottomLimit = 0;
				}

				// The first index is the first item of the top visible row; with 4 columns and
				// topItem 2, it is 8.
				iIndex = topItem * _listView._ItemColumns;

				for( ; iIndex < _listView.Items.Count; iIndex++)
				{
					// Same scanning limits as the Details walk.
					if (itemRect.Y + _listView._ItemHeight - scrollPos.Y > topLimit)
					{
						DvListViewItem item = _listView.Items[iIndex];

						Rectangle screenRect = itemRect;

						LocalToScreen(ref screenRect);

						ScreenModelItem screenModel = new ScreenModelItem(this, screenRect, iIndex, item.Text, 
							ScreenModelItem.ItemFlags.IsSelectable);

						modelList.Add(screenModel);
					}

					// After _ItemColumns items the rect wraps back to the content's left edge and
					// moves down one row.
					if(iColIndex < _listView._ItemColumns - 1)
					{
						iColIndex++;
						itemRect.X += _listView._ItemColWidth;
					}
					else
					{
						iColIndex = 0;
						itemRect.X = _listView._ContentRect.X + scrollPos.X;
						itemRect.Y += _listView._ItemHeight;
					}
					
					// Stops once the next row would reach past the content bottom, using the same
					// bottom limit as above.
					if(itemRect.Y + bottomLimit > _listView._ContentRect.Bottom + scrollPos.Y)
						break;
				}
			}


			/// <summary>
			/// Copies only from another AtomListView; any other source is ignored.
			/// </summary>
			protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
			{
				if (!(sourceAtom is AtomListView))
					return;

				base.CopyOrClone(sourceAtom, isCopy, fullCopy);
			}
		}
	}
}
