/*
 * Shows script variables in grid cells and lets the user edit them, with one set of rules for each
 * AseValueType. SetCellVar writes a variable into a cell, GetCellVar reads it back, and
 * EditCellVar opens a dialog or pop-up menu that fits the type and raises CellEdited once the
 * change is stored. The methods share one convention: cell.Text holds the display string, cell.Tag
 * holds the typed object or raw enum value, and cell.Value holds a preview bitmap for colors and
 * symbols. Boolean, DropList and numeric-list edits only open a menu and return, so their
 * CellEdited comes later from the menu click handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using PelteMex.AppManager;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using PelteMex.AseAtom;
using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.WinControls;
using ProjectSys;
using PelteMex.Themes;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// Adds typed-value editing to DvCustomGrid; CellEdited fires only after a change has been
	/// fully written into a cell's Text and Tag.
	/// </summary>
	public class ScriptDataGrid : DvCustomGrid
	{
		#region Class EnumMenuItemTag

		/// <summary>
		/// Keeps both the target cell and the enum's stored ValueText on a menu item, because the
		/// item text is the localized label and cannot be mapped back to the value.
		/// </summary>
		private class EnumMenuItemTag
		{
			public object Tag;

			public string ValueText = string.Empty;
		}

		#endregion

		#region Enumerations

		/// <summary>
		/// Groups value types by how SetCellVar stores them: String keeps only Text, Value keeps a
		/// clone of the AseType in Tag, Variable keeps a clone of the whole variable in Tag, and
		/// DropList keeps the raw value in Tag and the localized label in Text.
		/// </summary>
		private enum VarInitType
		{
			None,

			String,

			Value,

			Variable,

			DropList
		}

		#endregion

		#region Declarations

		public delegate void EditCellEvent( DvCustomImageCell cell );

		/// <summary>
		/// Raised by OnCellEdited with the cell that changed.
		/// </summary>
		public event EditCellEvent CellEdited;

		#endregion

		#region Variable Methods

		/// <summary>
		/// Plain-cell variant that stores the variable's string form in Value, or an empty string
		/// when the variable holds null; the one-argument GetCellVar reads it back.
		/// </summary>
		public void SetCellVar( DataGridViewCell cell, AseVariable var )
		{
			if ( cell == null || var == null )
			{
				return;
			}

			cell.Value = ( var.Value == null ? String.Empty : var.ToString() );
		}

		/// <summary>
		/// setupOnly only matters for List and Table cells, which then show a placeholder label
		/// instead of their content.
		/// </summary>
		public void SetCellVar( MpsMediaCacheManager cacheMngr, MpsProject project, AseVarConstraint constraint, DvCustomImageCell cell,
			AseVariable var, AseValueType type, bool setupOnly )
		{
			if ( cell == null || var == null )
			{
				return;
			}

			// Symbol cells get a preview bitmap and tooltip instead of text, so they skip the type
			// mapping; a null value clears the preview.
			if ( type == AseValueType.Symbol )
			{
				AddSymbolRefToCell( cell, ( var.Value == null ? null : new SymbolReference( var.ToString(), 0, cacheMngr ) ) );
				return;
			}

			// Boolean and any type not listed below keep None; Boolean has its own branch, and the
			// rest leave the cell unchanged.
			VarInitType initType = VarInitType.None;
			if ( type == AseValueType.Audio )
			{
				initType = VarInitType.String;
			}
			else if ( type == AseValueType.Color )
			{
				initType = VarInitType.Value;
			}
			else if ( type == AseValueType.DateTime )
			{
				initType = VarInitType.Value;
			}
			else if ( type == AseValueType.DropList )
			{
				initType = VarInitType.DropList;
			}
			else if ( type == AseValueType.Font )
			{
				initType = VarInitType.Value;
			}
			else if ( type == AseValueType.List )
			{
				initType = VarInitType.Variable;
			}
			else if ( type == AseValueType.Number )
			{
				initType = VarInitType.String;
			}
			else if ( type == AseValueType.Object )
			{
				initType = VarInitType.Value;
			}
			else if ( type == AseValueType.Position )
			{
				initType = VarInitType.Value;
			}
			else if ( type == AseValueType.Rectangle )
			{
				initType = VarInitType.Value;
			}
			else if ( type == AseValueType.Size )
			{
				initType = VarInitType.Value;
			}
			else if ( type == AseValueType.Table )
			{
				initType = VarInitType.Variable;
			}
			else if ( type == AseValueType.Text )
			{
				initType = VarInitType.String;
			}
			else if ( type == AseValueType.Video )
			{
				initType = VarInitType.String;
			}
			else if ( type == AseValueType.XmlNode )
			{
				initType = VarInitType.Value;
			}

			if ( type == AseValueType.Boolean )
			{
				// Booleans show as "Yes" or "No", which GetCellVar turns back through
				// TextConverter.Bool; the cast expects a non-null value to be a bool.
				cell.Text = ( var.Value == null ? String.Empty : ( ( bool )var.Value ? "Yes" : "No" ) );
			}
			else if ( initType == VarInitType.String )
			{
				cell.Text = ( var.Value == null ? String.Empty : var.ToString() );
			}
			else if ( initType == VarInitType.DropList )
			{
				// Tag keeps the raw enum value for GetCellVar and the menu, and Text gets the
				// label of the first entry whose ValueText equals the value; with no match, Text
				// keeps its old content. project and constraint are used here without a null
				// check.
				cell.Tag = ( var.Value == null ? String.Empty : var.ToString() );
				AseEnum enumerator = project.GetEnum( constraint.EnumName );
				if ( enumerator != null )
				{
					for ( int i = 0; i < enumerator.Count; ++i )
					{
						if ( enumerator[i].ValueText.Equals( var.Value ) )
						{
							cell.Text = enumerator[i].LocalizedText;
							break;
						}
					}
				}
			}
			else if ( initType == VarInitType.Value )
			{
				object val = null;
				// Only AseType subclasses are cloned, so later edits to the cell's Tag do not
				// touch the variable; any other value leaves Tag null.
				if ( var.Value != null && var.Value.GetType().IsSubclassOf( typeof( AseType ) ) )
				{
					val = ( ( AseType )var.Value ).Clone();
				}

				// A null val makes AddColorToCell return without writing, so the cell keeps its
				// old content.
				if ( type == AseValueType.Color )
				{
					AddColorToCell( cell, val as AseColor );
				}
				else
				{
					cell.Text = ( var.Value == null ? String.Empty : var.ToString() );
					cell.Tag = val;
				}
			}
			else if ( initType == VarInitType.Variable )
			{
				cell.Text = ( var.Value == null ? String.Empty : ( setupOnly ? "Edit Content..." : var.ToString() ) );
				// The whole variable is cloned into Tag, so TableEditor can change it in place and
				// GetCellVar can return it directly.
				cell.Tag = var.Clone();
			}
		}

		/// <summary>
		/// Returns null both for a null Value and for empty text, so an empty string never becomes
		/// a variable.
		/// </summary>
		public AseVariable GetCellVar( DataGridViewCell cell )
		{
			if ( cell == null || cell.Value == null )
			{
				return null;
			}

			string text = cell.Value.ToString();
			return ( !String.IsNullOrEmpty( text ) ) ? new AseSingleVar( text ) : null;
		}

		/// <summary>
		/// Reads back through the same Text and Tag split that SetCellVar and EditCellVar write;
		/// returns null when nothing usable is stored.
		/// </summary>
		public AseVariable GetCellVar( DvCustomImageCell cell, AseValueType type )
		{
			if ( cell == null )
			{
				return null;
			}

			object val = null;
			string text = cell.Text;

			// List and Table return the stored variable itself rather than a wrapper, so the
			// caller gets the object the cell holds.
			if ( type == AseValueType.List )
			{
				return cell.Tag as AseListVar;
			}
			if ( type == AseValueType.Table )
			{
				return cell.Tag as AseTableVar;
			}

			// These Tag-based types are read whatever Text holds, so a cell with empty Text still
			// gives back its stored object.
			if ( type == AseValueType.Color )
			{
				val = cell.Tag;
			}
			else if ( type == AseValueType.DateTime )
			{
				val = cell.Tag;
			}
			else if ( type == AseValueType.Font )
			{
				val = cell.Tag;
			}
			else if ( type == AseValueType.Object )
			{
				val = cell.Tag;
			}
			else if ( type == AseValueType.Position )
			{
				val = cell.Tag;
			}
			else if ( type == AseValueType.Rectangle )
			{
				val = cell.Tag;
			}
			else if ( type == AseValueType.Size )
			{
				val = cell.Tag;
			}
			else if ( type == AseValueType.XmlNode )
			{
				val = cell.Tag;
			}
			else if ( type == AseValueType.Symbol )
			{
				// Only the identifier string goes into the result.
				SymbolReference symbolRef = ( cell.Tag as SymbolReference );
				val = ( symbolRef != null ? symbolRef.Identifier : null );
			}
			else if ( !String.IsNullOrEmpty( text ) )
			{
				// Text-based types need non-empty Text; an empty cell gives null.
				if ( type == AseValueType.Audio )
				{
					val = text;
				}
				else if ( type == AseValueType.Boolean )
				{
					// Text that TextConverter.Bool cannot read falls back to false.
					val = TextConverter.Bool( text, false );
				}
				else if ( type == AseValueType.DropList )
				{
					// DropList returns the raw value from Tag, not the localized Text, and only
					// when Text is non-empty.
					val = cell.Tag as string;
				}
				else if ( type == AseValueType.Number )
				{
					// Unreadable text falls back to 0.0.
					val = TextConverter.Double( text, 0.0d );
				}
				else if ( type == AseValueType.Text )
				{
					val = text;
				}
				else if ( type == AseValueType.Video )
				{
					val = text;
				}
			}

			return ( val != null ? new AseSingleVar( val ) : null );
		}

		/// <summary>
		/// Clears Text, Tag and Value, so both GetCellVar overloads then return null for this cell,
		/// and notifies listeners.
		/// </summary>
		public void ClearCellVar( DvCustomImageCell cell )
		{
			if ( cell == null )
			{
				return;
			}
			cell.Text = null;
			cell.Tag = null;
			cell.Value = null;
			OnCellEdited( cell );
		}

		#endregion

		#region Edit Methods

		public bool SetupOnly
		{
			get;
			set;
		}

		/// <summary>
		/// Opens the editor that fits the type and, when the user confirms, writes the result into
		/// the cell and raises CellEdited at the end. A cancel returns before the event. Boolean,
		/// DropList and numeric-list paths show a menu and return at once.
		/// </summary>
		public void EditCellVar( AppMngr appMngr, MpsMediaCacheManager cacheMngr, MpsProject project, DvCustomImageCell cell,
			AseValueType type, AseVarConstraint constraint, MpsVarFlags flags, bool setupOnly, IDataEditorSupplier editorSupplier )
		{
			if ( cell == null )
			{
				return;
			}

			if ( type == AseValueType.Audio )
			{
				string audioPath;
				// Only OK from the select-or-record dialog replaces the path.
				if ( RecordAudioDlg.SelectFileOrRecord( appMngr, cacheMngr, out audioPath ) != DialogResult.OK )
				{
					return;
				}
				cell.Text = audioPath;
			}
			else if ( type == AseValueType.Boolean )
			{
				TextListMenu( cell, new string[] {
				"Yes",
				"No"
			} );
				return;
			}
			else if ( type == AseValueType.Color )
			{
				// SelectColor returns null on cancel; otherwise it returns the AseColor from Tag
				// with its color changed in place.
				AseColor value = SelectColor( cell.Tag as AseColor );
				if ( value == null )
				{
					return;
				}
				AddColorToCell( cell, value );
			}
			else if ( type == AseValueType.DateTime )
			{
				using ( ScriptDateTimeEditor editor = new ScriptDateTimeEditor( cell.Tag as AseDateTime ) )
				{
					if ( editor.ShowDialog( this ) != DialogResult.OK )
					{
						return;
					}
					cell.Text = editor.Value.ToString();
					cell.Tag = editor.Value;
				}
			}
			else if ( type == AseValueType.DropList )
			{
				AseEnum enumerator = null;
				// project or constraint may be null here; without an enum no menu is shown.
				if ( project != null && constraint != null && type == AseValueType.DropList )
				{
					enumerator = project.GetEnum( constraint.EnumName );
				}
				if ( enumerator != null )
				{
					EnumTextListMenu( cell, enumerator );
				}
				return;
			}
			else if ( type == AseValueType.Font )
			{
				using ( ScriptFontEditor editor = new ScriptFontEditor( cell.Tag as AseFont ) )
				{
					if ( editor.ShowDialog( this ) != DialogResult.OK )
					{
						return;
					}
					cell.Text = editor.Value.ToString();
					cell.Tag = editor.Value;
				}
			}
			else if ( type == AseValueType.List )
			{
				// A cell with no list first asks for the element type; the new list is stored in
				// the cell only after TableEditor is confirmed.
				AseListVar list = cell.Tag as AseListVar;
				if ( list == null )
				{
					using ( ListTypeEditor listTypeEditor = new ListTypeEditor( project, AseValueType.Object, constraint ) )
					{
						if ( listTypeEditor.ShowDialog( this ) != DialogResult.OK )
						{
							return;
						}
						list = new AseListVar();
						list.ValueType = listTypeEditor.Type;
					}
				}

				using ( TableEditor editor = new TableEditor( appMngr, cacheMngr, project, list, constraint, flags, setupOnly, editorSupplier ) )
				{
					if ( editor.ShowDialog( this ) != DialogResult.OK )
					{
						return;
					}

					cell.Text = list.ToString();
					cell.Tag = list;
				}
			}
			else if ( type == AseValueType.Number )
			{
				using ( StringRequest request = new StringRequest() )
				{
					double originalNumber = 0;
					// Text that cannot be parsed leaves originalNumber at 0, and the cast
					// truncates, so "3.7" becomes 3.
					double.TryParse( cell.Text, out originalNumber );
					int number = ( int )originalNumber;

					AseVarConstraintType ctype = AseVarConstraintType.None;
					bool promptFailed = false;
					if ( constraint != null )
					{
						ctype = constraint.Type;
					}

					// A numeric list with a span over 50 would give a long menu, so it falls back
					// to a bounded prompt; with MinValue 0 and MaxValue 100 the span is 100, and
					// GetInt is called with those bounds.
					if ( ctype == AseVarConstraintType.NumericList &&
						( constraint.MaxValue - constraint.MinValue ) > 50 )
					{
						ctype = AseVarConstraintType.Numeric;
					}

					if ( ctype == AseVarConstraintType.Numeric )
					{
						promptFailed = !request.GetInt( "Enter Value", "Value", ref number, constraint.MinValue, constraint.MaxValue );
					}
					else if ( ctype == AseVarConstraintType.NumericList )
					{
						// The count includes both ends: MinValue 1 and MaxValue 5 give five items,
						// "1" to "5".
						int count = constraint.MaxValue - constraint.MinValue + 1;
						string[] strList = new string[count];
						for ( int i = 0; i < count; ++i )
						{
							strList[i] = ( constraint.MinValue + i ).ToString();
						}
						TextListMenu( cell, strList );
						return;
					}
					else
					{
						// With no constraint, or a constraint type other than Numeric or
						// NumericList, any Int32 is accepted.
						promptFailed = !request.GetInt( "Enter Value", "Value", ref number, Int32.MinValue, Int32.MaxValue );
					}

					if ( promptFailed )
					{
						return;
					}
					// Only whole numbers are written back, although GetCellVar reads the text as a
					// double.
					cell.Text = number.ToString();
				}
			}
			else if ( type == AseValueType.Position )
			{
				using ( ScriptPositionEditor editor = new ScriptPositionEditor( cell.Tag as AsePosition ) )
				{
					if ( editor.ShowDialog( this ) != DialogResult.OK )
					{
						return;
					}
					cell.Text = editor.Value.ToString();
					cell.Tag = editor.Value;
				}
			}
			else if ( type == AseValueType.Rectangle )
			{
				using ( ScriptRectangleEditor editor = new ScriptRectangleEditor( cell.Tag as AseRectangle ) )
				{
					if ( editor.ShowDialog( this ) != DialogResult.OK )
					{
						return;
					}
					cell.Text = editor.Value.ToString();
					cell.Tag = editor.Value;
				}
			}
			else if ( type == AseValueType.Size )
			{
				using ( ScriptSizeEditor editor = new ScriptSizeEditor( cell.Tag as AseSize ) )
				{
					if ( editor.ShowDialog( this ) != DialogResult.OK )
					{
						return;
					}
					cell.Text = editor.Value.ToString();
					cell.Tag = editor.Value;
				}
			}
			else if ( type == AseValueType.Symbol )
			{
				SymbolReference symbolRef = ( cell.Tag as SymbolReference );
				OpenSymbolBrowser browser;

				// The supplier can provide its own browser; otherwise the default
				// OpenSymbolBrowser is created.
				if ( editorSupplier != null )
				{
					browser = editorSupplier.GetSymbolEditor( cacheMngr, symbolRef );
				}
				else
				{
					browser = new OpenSymbolBrowser( cacheMngr, symbolRef );
				}

				if ( browser.ShowDialog( this ) != DialogResult.OK )
				{
					return;
				}
				AddSymbolRefToCell( cell, browser.CurrentSymbolRef );
			}
			else if ( type == AseValueType.Table )
			{
				AseTableVar table = ( cell.Tag as AseTableVar );
				// A new table needs at least one column chosen in DataColumnManager before the
				// editor opens.
				if ( table == null )
				{
					table = new AseTableVar();
					List<AseTableColumn> selectedColumns = new List<AseTableColumn>();
					DataColumnManager columnDlg = new DataColumnManager( selectedColumns, project );
					if ( columnDlg.ShowDialog( this ) != DialogResult.OK || selectedColumns.Count <= 0 )
					{
						return;
					}
					table.AddColumns( selectedColumns );
				}
				// The table is stored in the cell only when the editor returns OK.
				TableEditor editor = new TableEditor( appMngr, cacheMngr, project, table, flags, setupOnly, editorSupplier );
				if ( editor.ShowDialog( this ) != DialogResult.OK )
				{
					return;
				}
				cell.Text = table.ToString();
				cell.Tag = table;
			}
			else if ( type == AseValueType.Text )
			{
				using ( StringRequest request = new StringRequest() )
				{
					string text;
					if ( !request.GetText( "Enter Text", "Text", cell.Text, out text ) )
					{
						return;
					}
					cell.Text = text;
				}
			}
			else if ( type == AseValueType.Video )
			{
				// The dialog title comes from the application's string table.
				string videoPath = FileSelector.SelectFile( FileType.Video, cacheMngr, true, appMngr.AppUI.AppStrings[34] );
				if ( String.IsNullOrEmpty( videoPath ) )
				{
					return;
				}
				cell.Text = videoPath;
			}
			else if ( type == AseValueType.XmlNode )
			{
				using ( XmlRequest request = new XmlRequest() )
				{
					string newXml;
					if ( !request.GetXml( "Enter Xml", cell.Text, out newXml ) )
					{
						return;
					}
					cell.Text = newXml;
					// Tag holds the node parsed from the new text, while Text keeps the raw XML.
					cell.Tag = AseXmlNode.XmlNodeFromString( null, newXml );
				}
			}

			// Only branches that stored a confirmed result reach this call.
			OnCellEdited( cell );
		}
		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		private void OnCellEdited( DvCustomImageCell cell )
		{
			if ( CellEdited != null )
			{
				CellEdited( cell );
			}
		}

		#endregion

		#region Script Menu Methods

		/// <summary>
		/// Shows a pop-up list of choices under the cell. Each item carries the cell in its Tag, so
		/// OnSelectMenuText can write the chosen text back. The current value is matched without
		/// regard to case, and the method returns before any choice is made.
		/// </summary>
		private void TextListMenu( DvCustomImageCell cell, string[] list )
		{
			if ( cell == null || list == null )
			{
				return;
			}

			ContextMenuStrip menu = new ContextMenuStrip();
			menu.ShowImageMargin = false;

			foreach ( string itemText in list )
			{
				ToolStripItem item = menu.Items.Add( itemText, null, OnSelectMenuText );
				item.Tag = cell;

				// Determine if this item is selected
				if ( String.Equals( itemText, cell.Text, StringComparison.OrdinalIgnoreCase ) )
				{
					// Highlights the entry that matches the cell's current text.
					item.Select();
				}
			}

			// Passing false returns the cell's full rectangle even when it is partly scrolled out,
			// and the menu opens at its bottom-left corner.
			Rectangle cellRect = GetCellDisplayRectangle( cell.ColumnIndex, cell.RowIndex, false /*cutOverflow*/ );
			menu.Show( this, new Point( cellRect.X, cellRect.Bottom ) );
		}

		/// <summary>
		/// Works like TextListMenu but shows localized labels and finds the current entry by
		/// comparing each ValueText with the raw value in Tag.
		/// </summary>
		private void EnumTextListMenu( DvCustomImageCell cell, AseEnum enumerator )
		{
			if ( cell == null || enumerator == null )
			{
				return;
			}

			ContextMenuStrip menu = new ContextMenuStrip();
			menu.ShowImageMargin = false;

			foreach ( AseEnumLocalizedValuePair pair in enumerator )
			{
				ToolStripItem item = menu.Items.Add( pair.LocalizedText, null, OnSelectEnumMenuText );
				item.Tag = new EnumMenuItemTag();
				( ( EnumMenuItemTag )item.Tag ).Tag = cell;
				( ( EnumMenuItemTag )item.Tag ).ValueText = pair.ValueText;

				// Determine if this item is selected
				if ( String.Equals( pair.ValueText, cell.Tag as string, StringComparison.OrdinalIgnoreCase ) )
				{
					item.Select();
				}
			}

			Rectangle cellRect = GetCellDisplayRectangle( cell.ColumnIndex, cell.RowIndex, false /*cutOverflow*/ );
			menu.Show( this, new Point( cellRect.X, cellRect.Bottom ) );
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Writes the chosen item text into the cell, such as "Yes", "No" or a number from a
		/// numeric list.
		/// </summary>
		private void OnSelectMenuText( object sender, EventArgs e )
		{
			ToolStripItem item = sender as ToolStripItem;
			if ( item == null )
			{
				return;
			}

			DvCustomImageCell cell = item.Tag as DvCustomImageCell;
			if ( cell == null )
			{
				return;
			}

			if ( cell != null && item != null )
			{
				cell.Text = item.Text;

				OnCellEdited( cell );
			}
		}

		/// <summary>
		/// Sets both the localized label and the raw value, matching what SetCellVar writes for
		/// DropList.
		/// </summary>
		private void OnSelectEnumMenuText( object sender, EventArgs e )
		{
			ToolStripItem item = sender as ToolStripItem;
			if ( item == null )
			{
				return;
			}

			EnumMenuItemTag menuItemTag = item.Tag as EnumMenuItemTag;
			if ( menuItemTag == null )
			{
				return;
			}
			DvCustomImageCell cell = menuItemTag.Tag as DvCustomImageCell;
			if ( cell == null )
			{
				return;
			}

			if ( cell != null && item != null )
			{
				cell.Text = item.Text;
				cell.Tag = menuItemTag.ValueText;
				OnCellEdited( cell );
			}
		}

		/// <summary>
		/// A null color starts the picker at white; on OK the same instance is changed and
		/// returned, and on cancel null is returned.
		/// </summary>
		private AseColor SelectColor( AseColor color )
		{
			if ( color == null )
			{
				color = new AseColor( Color.White );
			}

			ColorPicker cpicker = new ColorPicker();
			cpicker.Color = color._color;
			if ( cpicker.ShowDialog( this ) == DialogResult.OK )
			{
				color._color = cpicker.Color;
				return color;
			}
			return null;
		}

		/// <summary>
		/// Draws a filled, black-outlined shape inset by 5 pixels on a square bitmap of
		/// _previewSize, so with 50 the shape runs from (5,5) to the far edge. The bitmap goes in
		/// Value, the color text in Text and the color object in Tag.
		/// </summary>
		private void AddColorToCell( DvCustomImageCell cell, AseColor color )
		{
			if ( color == null )
			{
				return;
			}

			Bitmap preview = new Bitmap( _previewSize, _previewSize );
			Graphics graphics = Graphics.FromImage( preview );
			ThemeHelper.DrawShape(
				graphics,
				new Rectangle( 5, 5, _previewSize - 5, _previewSize - 5 ), 5,
				new SolidBrush( color._color ),
				new Pen( Color.Black ) );

			graphics.Dispose();

			cell.Value = preview;
			cell.Text = color.ToString();
			cell.Tag = color;
		}

		private void AddSymbolRefToCell( DvCustomImageCell cell, SymbolReference symbolRef )
		{
			if ( cell == null )
			{
				return;
			}

			// A null reference clears the preview and tooltip and also writes null to Tag, so
			// GetCellVar returns null for the symbol.
			cell.Value = ( symbolRef != null ? symbolRef.InitBitmap( _previewSize, _previewSize ) : null );
			cell.Tag = symbolRef;
			cell.ToolTipText = ( symbolRef != null ? symbolRef.Identifier : "" );
		}

		#endregion

		/// <summary>
		/// Width and height in pixels of color and symbol preview bitmaps.
		/// </summary>
		static int _previewSize = 50;
	}
}
