using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	/// <summary>
	/// Shows an editor for each property of the selected objects, in collapsible boxes by group.
	/// Objects list their properties through IPropertyPaneEditable; a property type with a
	/// descriptor gets that descriptor's editor, any other a generic editor by value type. An edit
	/// is written to every selected object and then reported through PropertyValueChanged.
	/// </summary>
	public class DvPropertyPane : UserControl
	{
		private const int EditorSpacing = 4;

		private Dictionary<int, PropertyGroupDescriptor> _groups = new Dictionary<int, PropertyGroupDescriptor>();
		private Dictionary<int, PropertyDescriptor> _descriptors = new Dictionary<int, PropertyDescriptor>();
		private PropPaneItemList _items = new PropPaneItemList();
		private List<PropertyGroupBox> _groupBoxes = new List<PropertyGroupBox>();
		private object[] _selectedObjects;

		public event PropertyValueChangedEvent PropertyValueChanged;

		public DvPropertyPane()
		{
			AutoScroll = true;
		}

		/// <summary>
		/// The pane stays where it is placed when false; nothing here undocks it.
		/// </summary>
		public bool CanUnDock { get; set; }

		public void AddGroup(PropertyGroupDescriptor group)
		{
			_groups[group.Group] = group;
		}

		/// <summary>
		/// Describes the property type that objects list under propertyType.
		/// </summary>
		public void AddDescripter(int propertyType, PropertyDescriptor descriptor)
		{
			_descriptors[propertyType] = descriptor;
		}

		/// <summary>
		/// Setting the objects builds a new set of editors; null or an empty array clears the pane.
		/// </summary>
		public object[] SelectedObjects
		{
			get { return _selectedObjects; }
			set
			{
				_selectedObjects = value;
				BuildEditors();
			}
		}

		private void ClearEditors()
		{
			foreach (PropPaneItem item in _items)
			{
				if (item.Editor != null)
				{
					item.Editor.PropertyValueChanged -= Editor_PropertyValueChanged;
					item.Editor.Dispose();
				}
			}
			_items.Clear();
			foreach (PropertyGroupBox box in _groupBoxes)
			{
				Controls.Remove(box);
				box.Dispose();
			}
			_groupBoxes.Clear();
		}

		private void BuildEditors()
		{
			SuspendLayout();
			ClearEditors();

			if (_selectedObjects != null)
			{
				// The pane's Tag reaches every editor as its collection's Tag.
				foreach (object obj in _selectedObjects)
					_items.Add(obj, _descriptors, Tag);
			}
			_items.Sort(PropPaneItem.Compare);

			PropertyGroupBox box = null;
			int boxGroup = 0;
			foreach (PropPaneItem item in _items)
			{
				item.CreateControl();
				if (item.Editor == null || item.Control == null)
					continue;
				item.Editor.PropertyValueChanged += Editor_PropertyValueChanged;

				// Items are sorted by group, so a new group starts a new box.
				int group = item.PropertyDescriptor.Group;
				if (box == null || group != boxGroup)
				{
					box = new PropertyGroupBox();
					PropertyGroupDescriptor groupDesc;
					box.Text = _groups.TryGetValue(group, out groupDesc) ? groupDesc.Name : "Properties";
					box.DropChanged += GroupBox_DropChanged;
					boxGroup = group;
					_groupBoxes.Add(box);
					Controls.Add(box);
				}
				box.ControlPanel.Controls.Add(item.Control);
			}

			LayoutEditors();
			ResumeLayout();
		}

		/// <summary>
		/// Sizes the editors to the pane's width and stacks them. Labelled editors are measured
		/// first, so all in one box share the widest label.
		/// </summary>
		private void LayoutEditors()
		{
			int width = ClientSize.Width;
			int y = -VerticalScroll.Value;
			foreach (PropertyGroupBox box in _groupBoxes)
			{
				Padding pad = box.ControlPanel.Padding;
				int available = width - box.Padding.Horizontal - pad.Horizontal;

				int maxLabelWidth = 0;
				foreach (Control control in box.ControlPanel.Controls)
				{
					IGenericPropertyEditor generic = ((PropPaneItem)control.Tag).Editor as IGenericPropertyEditor;
					if (generic != null)
					{
						int labelWidth;
						generic.GetControlSize(available, out labelWidth);
						maxLabelWidth = Math.Max(maxLabelWidth, labelWidth);
					}
				}

				int editorY = pad.Top;
				foreach (Control control in box.ControlPanel.Controls)
				{
					IPropertyPaneEditor editor = ((PropPaneItem)control.Tag).Editor;
					IGenericPropertyEditor generic = editor as IGenericPropertyEditor;
					if (generic != null)
						generic.SetControlSize(maxLabelWidth, available);
					else
						editor.SetControlSize(available);
					control.Location = new Point(pad.Left, editorY);
					editorY += control.Height + EditorSpacing;
				}

				box.SetBounds(0, y, width, box.Height);
				if (box.Dropped)
					box.ResizeControlPanel(new Size(available, editorY - EditorSpacing + pad.Bottom));
				y += box.Height;
			}
		}

		private PropPaneItem FindItem(IPropertyPaneEditor editor)
		{
			return _items.Find(item => item.Editor == editor);
		}

		/// <summary>
		/// Writes the value to every instance unless the editor already did, reports the change,
		/// and then refreshes, re-lays out or rebuilds the editors as the flags ask.
		/// </summary>
		private void Editor_PropertyValueChanged(IPropertyPaneEditor editor, int subEditorId, object value, PropertyEditorChangeFlag changeFlags)
		{
			PropPaneItem changed = FindItem(editor);
			if (changed == null)
				return;

			if ((changeFlags & PropertyEditorChangeFlag.ValueAlreadySet) == 0)
				changed.SetValue(subEditorId, value);

			PropertyUndoType undoType = PropertyUndoType.Normal;
			if ((changeFlags & PropertyEditorChangeFlag.NoUndo) != 0)
				undoType = PropertyUndoType.None;
			else if ((changeFlags & PropertyEditorChangeFlag.Incremental) != 0)
				undoType = PropertyUndoType.Incremental;

			if (PropertyValueChanged != null)
				PropertyValueChanged(changed.Properties, undoType);

			if ((changeFlags & PropertyEditorChangeFlag.InvalidateEditors) != 0)
			{
				// The editor that raised this is disposed by the rebuild, so that waits until it returns.
				if (IsHandleCreated)
					BeginInvoke(new MethodInvoker(BuildEditors));
				else
					BuildEditors();
				return;
			}
			// The changed editor is shown what the objects now hold (a text editor checks that
			// against what was typed); with Invalidate the other editors are too.
			if ((changeFlags & PropertyEditorChangeFlag.RefreshNotNeeded) == 0)
			{
				bool all = (changeFlags & PropertyEditorChangeFlag.Invalidate) != 0;
				foreach (PropPaneItem item in _items)
				{
					if (item.Editor == null || (item != changed && !all))
						continue;
					item.Properties.RefreshValue();
					item.Editor.RefreshValue(item.Properties);
				}
			}
			if ((changeFlags & PropertyEditorChangeFlag.ResizeControl) != 0)
				LayoutEditors();
		}

		private void GroupBox_DropChanged(object sender, EventArgs e)
		{
			LayoutEditors();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			LayoutEditors();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				ClearEditors();
			base.Dispose(disposing);
		}
	}
}
