/*
 * Feeds a GridBox through a DvPropertyPane whose two descriptors send both properties to one
 * GridSizePropertyEditor. The test then checks what the editor's two NumericUpDown fields show and
 * what the grid receives. Changes are counted through PropertyValueChanged. A value the editor
 * only clamps for display writes nothing, while each user change writes once and raises one event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PelteMex.Dialogs;
using PelteMex.Tests.Shell;
using PelteMex.WinControls;
using Xunit;

namespace PelteMex.Tests.Dialogs
{
	public class PropertyEditorTests
	{
		/// <summary>An object with a grid, listing its rows and columns under the types AtomOpen gives them.</summary>
		public class GridBox : IPropertyPaneEditable
		{
			/// <summary>
			/// The property type ids that the pane's descriptors are registered under. RowsType is
			/// passed in both descriptors, so the two properties share it.
			/// </summary>
			public const int RowsType = 30, ColumnsType = 31;

			public int GridRows { get; set; }
			public int GridColumns { get; set; }

			public string FriendlyObjectName { get { return "Grid"; } }

			/// <summary>
			/// Yields the two property names with their type ids; each id must have a descriptor
			/// registered on the pane.
			/// </summary>
			public IEnumerator GetPropertyEnumerator()
			{
				yield return new PropertyPaneProperty("GridRows", RowsType);
				yield return new PropertyPaneProperty("GridColumns", ColumnsType);
			}
		}

		[Fact]
		public void GridSizeEditorShowsStoredSizesWithinItsRangeAndWritesOnlyWhatTheUserChanges()
		{
			GridBox grid = new GridBox { GridColumns = 25, GridRows = 3 };
			using (DvPropertyPane pane = new DvPropertyPane { Size = new Size(250, 300) })
			{
				// Both properties feed the one grid size editor, columns and rows by its ids.
				pane.AddDescripter(GridBox.ColumnsType, new PropertyDescriptor(0, 0, 0, "Grid Size", typeof(GridSizePropertyEditor), GridBox.RowsType, GridSizePropertyEditor.ColsPropId, PropertyConstraint.None));
				pane.AddDescripter(GridBox.RowsType, new PropertyDescriptor(0, 0, 0, "Grid Size", typeof(GridSizePropertyEditor), GridBox.RowsType, GridSizePropertyEditor.RowsPropId, PropertyConstraint.None));
				List<PropertyUndoType> changes = new List<PropertyUndoType>();
				pane.PropertyValueChanged += (collection, undo) => changes.Add(undo);
				pane.SelectedObjects = new object[] { grid };

				// Single shows that both properties ended up in one editor instance.
				GridSizePropertyEditor editor = ShellWindow.All<GridSizePropertyEditor>(pane).Single();
				NumericUpDown cols = ShellWindow.Field<NumericUpDown>(editor, "_cols");
				NumericUpDown rows = ShellWindow.Field<NumericUpDown>(editor, "_rows");
				Assert.Equal(20, cols.Value);   // 25 is past the editor's range: shown as 20, and left as it is
				Assert.Equal(3, rows.Value);
				Assert.Empty(changes);
				Assert.Equal(25, grid.GridColumns);

				// Each change writes straight to the grid and raises one event, for two events in
				// all.
				cols.Value = 5;
				rows.Value = 4;
				Assert.Equal(5, grid.GridColumns);
				Assert.Equal(4, grid.GridRows);
				Assert.Equal(2, changes.Count);
			}
		}
	}
}
