using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.CoreDialogs;
using PelteMex.Dialogs;
using PelteMex.ThemesEditors;
using PelteMex.WinControls;

namespace PelteMex.Atlas
{
	/// <summary>
	/// The property pane beside the page designer. It shows the properties of the objects selected
	/// in the designer (of the open page when none is), each AtomPropertyType that has an editor of
	/// its own in that editor and any other in a generic one, and hands every edit to the designer.
	/// </summary>
	public partial class Atlas
	{
		private const AtomPropertyType NoParent = (AtomPropertyType)(-1);

		private DvPropertyPane _propertyPane;

		public DvPropertyPane PropertyPane { get { return _propertyPane; } }

		private void InitPropertyPane()
		{
			// The editors take the app manager from the pane's Tag.
			_propertyPane = new DvPropertyPane() { Dock = DockStyle.Right, Width = 260, Visible = false, Tag = _appMngr };
			foreach (AtomPropertyGroup group in Enum.GetValues(typeof(AtomPropertyGroup)))
				_propertyPane.AddGroup(new PropertyGroupDescriptor((int)group, TextConverter.DeCamelCase(group.ToString())));

			Describe(AtomPropertyType.Font, AtomPropertyGroup.Font, "Font", typeof(AtlasFontPropertyEditor));
			Describe(AtomPropertyType.FontColor, AtomPropertyGroup.Font, "Text Color", typeof(FontColorPropPaneEditor));
			Describe(AtomPropertyType.FontBackgroundColor, AtomPropertyGroup.Font, "Text Background", typeof(FontBackgroundColorPropPaneEditor));

			// The rich text editor shows the plain text, the marked-up text, the symbol search and
			// the symbol image of one object, each under its own sub-editor id.
			Describe(AtomPropertyType.RichText, AtomPropertyGroup.Content, "Text", typeof(RichTextPropertyEditor), NoParent, RichTextPropertyEditor.MarkedUpTextPropId);
			Describe(AtomPropertyType.RawText, AtomPropertyGroup.Content, "Text", typeof(RichTextPropertyEditor), AtomPropertyType.RichText, RichTextPropertyEditor.RawTextPropId);
			Describe(AtomPropertyType.SymbolSearch, AtomPropertyGroup.Content, "Text", typeof(RichTextPropertyEditor), AtomPropertyType.RichText, RichTextPropertyEditor.SymbolPropId);
			Describe(AtomPropertyType.SymEdit, AtomPropertyGroup.Content, "Text", typeof(RichTextPropertyEditor), AtomPropertyType.RichText, RichTextPropertyEditor.ImagePropId);
			Describe(AtomPropertyType.Symbol, AtomPropertyGroup.Content, "Symbol", typeof(SymbolPropertyEditor));
			Describe(AtomPropertyType.CheckStateSymbol, AtomPropertyGroup.Content, "Checked Symbol", typeof(SymbolPropertyEditor));
			Describe(AtomPropertyType.UncheckStateSymbol, AtomPropertyGroup.Content, "Unchecked Symbol", typeof(SymbolPropertyEditor));
			Describe(AtomPropertyType.VocabularyList, AtomPropertyGroup.Content, "Vocabulary List", typeof(VocabularyListPropertyEditor));
			Describe(AtomPropertyType.Video, AtomPropertyGroup.Content, "Video", typeof(VideoPropertyEditor));
			Describe(AtomPropertyType.VideoPreview, AtomPropertyGroup.Content, "Preview Frame", typeof(VideoFramePropertyEditor));
			Describe(AtomPropertyType.MultipleChoiceAnswers, AtomPropertyGroup.Content, "Answers", typeof(MultipleChoiceAnswersPropEditor));
			Describe(AtomPropertyType.Symbolate, AtomPropertyGroup.Symbolate, "Symbolate", typeof(SymbolatePropertyEditor));

			Describe(AtomPropertyType.SymLayout, AtomPropertyGroup.Layout, "Layout", typeof(ButtonLayoutPropPaneEditor));
			Describe(AtomPropertyType.AtomLayoutType, AtomPropertyGroup.Layout, "Arrange", typeof(AtomLayoutPropPaneEditor));
			Describe(AtomPropertyType.HorizontalJust, AtomPropertyGroup.Layout, "Horizontal Justify", typeof(HorizJustPropPaneEditor));
			Describe(AtomPropertyType.VerticalJust, AtomPropertyGroup.Layout, "Vertical Justify", typeof(VertJustPropPaneEditor));
			Describe(AtomPropertyType.GridCols, AtomPropertyGroup.Layout, "Grid", typeof(GridSizePropertyEditor), NoParent, GridSizePropertyEditor.ColsPropId);
			Describe(AtomPropertyType.GridRows, AtomPropertyGroup.Layout, "Grid", typeof(GridSizePropertyEditor), AtomPropertyType.GridCols, GridSizePropertyEditor.RowsPropId);

			Describe(AtomPropertyType.BgColor, AtomPropertyGroup.Background, "Fill", typeof(FillColorRefPropPaneEditor), NoParent, FillColorRefPropPaneEditor.ColorPropId);
			Describe(AtomPropertyType.BgGradient, AtomPropertyGroup.Background, "Fill", typeof(FillColorRefPropPaneEditor), AtomPropertyType.BgColor, FillColorRefPropPaneEditor.GradientPropId);
			Describe(AtomPropertyType.BgGradientColor, AtomPropertyGroup.Background, "Fill", typeof(FillColorRefPropPaneEditor), AtomPropertyType.BgColor, FillColorRefPropPaneEditor.GradientClrPropId);
			Describe(AtomPropertyType.BkgImage, AtomPropertyGroup.Background, "Image", typeof(SymbolPropertyEditor));
			Describe(AtomPropertyType.BkgImagePressed, AtomPropertyGroup.Background, "Pressed Image", typeof(SymbolPropertyEditor));
			Describe(AtomPropertyType.BkgImageHot, AtomPropertyGroup.Background, "Hot Image", typeof(SymbolPropertyEditor));

			Describe(AtomPropertyType.Theme, AtomPropertyGroup.Theme, "Theme", typeof(ThemePropertyEditor));
			Describe(AtomPropertyType.SubClassId, AtomPropertyGroup.Style, "Style", typeof(SubClassIdPropPaneEditor));
			Describe(AtomPropertyType.Shape, AtomPropertyGroup.Style, "Shape", typeof(ShapePropPaneEditor));
			Describe(AtomPropertyType.BorderColor, AtomPropertyGroup.Style, "Border", typeof(LineColorRefPropPaneEditor), NoParent, LineColorRefPropPaneEditor.ColorPropId);
			Describe(AtomPropertyType.BorderWidth, AtomPropertyGroup.Style, "Border", typeof(LineColorRefPropPaneEditor), AtomPropertyType.BorderColor, LineColorRefPropPaneEditor.WidthPropId);
			Describe(AtomPropertyType.BorderStyle, AtomPropertyGroup.Style, "Border", typeof(LineColorRefPropPaneEditor), AtomPropertyType.BorderColor, LineColorRefPropPaneEditor.StylePropId);

			Describe(AtomPropertyType.ObjectName, AtomPropertyGroup.Programming, "Name", typeof(ObjectNamePropertyEditor));
			Describe(AtomPropertyType.Events, AtomPropertyGroup.Programming, "Actions", typeof(EventListPropertyEditor));

			_propertyPane.PropertyValueChanged += PropertyPane_PropertyValueChanged;
			// Docked inside the menu, the status bar and the side panels, right of the page designer.
			Controls.Add(_propertyPane);
			_propertyPane.BringToFront();
			_pageDesignCtrl.BringToFront();
		}

		/// <summary>
		/// Gives type its editor; a type with a parent is edited by the parent's editor, which reads
		/// it under subEditorId.
		/// </summary>
		private void Describe(AtomPropertyType type, AtomPropertyGroup group, string name, Type editorType, AtomPropertyType parent = NoParent, int subEditorId = 0)
		{
			_propertyPane.AddDescripter((int)type, new PropertyDescriptor((int)group, 0, (int)type, name, editorType, (int)parent, subEditorId, PropertyConstraint.None));
		}

		/// <summary>
		/// Shows the selected objects, or the open page when nothing is selected, while designing.
		/// </summary>
		private void ShowSelectionProperties(DesignSelectionList selectionList)
		{
			List<object> objects = new List<object>();
			if (selectionList != null)
				selectionList.ForEach(selection => objects.Add(selection.Atom));
			if (objects.Count == 0 && CurrentWindow != null && CurrentWindow.MainWindow.CurrentPage != null)
				objects.Add(CurrentWindow.MainWindow.CurrentPage);

			_propertyPane.Visible = CurrentWindow != null && CurrentWindow.Mode == ApplicationMode.Design;
			_propertyPane.SelectedObjects = objects.ToArray();
		}

		/// <summary>The designer marks the changed pages and takes an undo step.</summary>
		private void PropertyPane_PropertyValueChanged(PropertyCollection propertyCollection, PropertyUndoType undoType)
		{
			if (CurrentWindow == null)
				return;
			List<object> owners = new List<object>();
			foreach (PropertyInstanceList list in propertyCollection.Values)
				list.ForEach(instance => owners.Add(instance.Owner));
			CurrentWindow.DesignModeHandler.OnPropertyChange(owners.ToArray(), undoType);
		}
	}
}
