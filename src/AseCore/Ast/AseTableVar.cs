using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A table variable: columns, and rows of values in column order. Rows and columns count from
	/// 1; a column may also be found by name and a row by its name, both without regard to case.
	/// Saved as &lt;table&gt; holding &lt;col&gt; and &lt;row&gt; elements.
	/// </summary>
	public class AseTableVar : AseVariable
	{
		private List<AseTableColumn> _columns = new List<AseTableColumn>();
		private List<AseTableRow> _rows = new List<AseTableRow>();

		public AseTableVar()
		{
		}

		public AseTableVar(params string[] columnNames)
		{
			foreach (string name in columnNames)
				AddColumn(name);
		}

		/// <summary>
		/// The number of rows.
		/// </summary>
		public int Count { get { return _rows.Count; } }

		public override object Value
		{
			get { return this; }
			set { throw new InvalidOperationException("A table takes its values one element at a time"); }
		}

		#region Columns

		/// <summary>
		/// Adds a text column of that name.
		/// </summary>
		public AseTableColumn AddColumn(string name)
		{
			AseTableColumn column = new AseTableColumn(name, null, AseValueType.Text, null, 100);
			_columns.Add(column);
			return column;
		}

		public void AddColumns(IEnumerable<AseTableColumn> columns)
		{
			foreach (AseTableColumn column in columns)
				_columns.Add(column);
		}

		public AseTableColumn GetColumn(string name)
		{
			int idx = GetColumnIndex(name);
			return idx < 1 ? null : _columns[idx - 1];
		}

		/// <summary>
		/// The position (from 1) of the named column, or 0.
		/// </summary>
		public int GetColumnIndex(string name)
		{
			for (int i = 0; i < _columns.Count; i++)
				if (string.Equals(_columns[i].Name, name, StringComparison.OrdinalIgnoreCase))
					return i + 1;
			return 0;
		}

		public List<AseTableColumn> GetColumns()
		{
			return new List<AseTableColumn>(_columns);
		}

		public int GetNumColumns()
		{
			return _columns.Count;
		}

		public IEnumerable<AseTableColumn> EnumColumns()
		{
			return _columns;
		}

		/// <summary>
		/// Replaces this table's columns with copies of the other table's.
		/// </summary>
		public void CloneColumns(AseTableVar other)
		{
			_columns = new List<AseTableColumn>(other._columns.Count);
			foreach (AseTableColumn column in other._columns)
				_columns.Add(new AseTableColumn(column));
		}

		#endregion

		#region Rows

		/// <summary>
		/// Adds a row holding the given values in column order; values that are variables are
		/// stored as they are.
		/// </summary>
		public AseTableRow AddRow(string rowName, IEnumerable values)
		{
			AseTableRow row = new AseTableRow(rowName);
			if (values != null)
				foreach (object value in values)
					row.Add(value);
			_rows.Add(row);
			return row;
		}

		public AseTableRow AddRow(string rowName, AseListVar values)
		{
			return AddRow(rowName, values == null ? null : (IEnumerable)values.EnumItems());
		}

		/// <summary>
		/// The row at idx (from 1), or null.
		/// </summary>
		public AseListVar GetRow(int idx)
		{
			return idx < 1 || idx > _rows.Count ? null : _rows[idx - 1];
		}

		public AseListVar GetRow(string rowName)
		{
			foreach (AseTableRow row in _rows)
				if (string.Equals(row.Name, rowName, StringComparison.OrdinalIgnoreCase))
					return row;
			return null;
		}

		public IEnumerable<AseTableRow> EnumRows()
		{
			return _rows;
		}

		public object GetElement(int row, int col)
		{
			AseListVar r = GetRow(row);
			return r == null ? null : r.GetElement(col);
		}

		public object GetElement(int row, string colName)
		{
			return GetElement(row, GetColumnIndex(colName));
		}

		/// <summary>
		/// Sets the value at row, col (from 1), adding empty rows to reach the row.
		/// </summary>
		public void SetElement(int row, int col, object value)
		{
			if (row < 1 || col < 1)
				throw new ArgumentOutOfRangeException("row", "Table rows and columns count from 1");
			while (_rows.Count < row)
				_rows.Add(new AseTableRow(null));
			_rows[row - 1].SetElement(col, value);
		}

		public void SetElement(int row, string colName, object value)
		{
			int col = GetColumnIndex(colName);
			if (col < 1)
				throw new ArgumentException("The table has no column " + colName, "colName");
			SetElement(row, col, value);
		}

		/// <summary>
		/// Empties the table, columns and rows.
		/// </summary>
		public void Clear()
		{
			_rows.Clear();
			_columns.Clear();
		}

		#endregion

		public override AseVariable Clone()
		{
			AseTableVar table = new AseTableVar();
			table.CloneColumns(this);
			foreach (AseTableRow row in _rows)
			{
				AseTableRow copy = (AseTableRow)row.Clone();
				table._rows.Add(copy);
			}
			return table;
		}

		public override bool Load(XPathNavigator node)
		{
			_rows.Clear();
			_columns.Clear();
			XPathNodeIterator iter = node.SelectChildren(XPathNodeType.Element);
			while (iter.MoveNext())
			{
				XPathNavigator child = iter.Current;
				if (string.Equals(child.Name, "col", StringComparison.OrdinalIgnoreCase))
				{
					AseTableColumn column = new AseTableColumn();
					column.Load(child);
					_columns.Add(column);
				}
				else if (string.Equals(child.Name, "row", StringComparison.OrdinalIgnoreCase))
				{
					string name = child.GetAttribute("name", string.Empty);
					AseTableRow row = new AseTableRow(name.Length > 0 ? name : null);
					List<AseVariable> items = new List<AseVariable>();
					if (!AseListVar.LoadItems(child, items))
						return false;
					row.SetValues(items.ToArray());
					_rows.Add(row);
				}
			}
			return true;
		}

		public override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("table");
			foreach (AseTableColumn column in _columns)
				column.Save(writer);
			foreach (AseTableRow row in _rows)
			{
				writer.WriteStartElement("row");
				if (row.Name != null)
					writer.WriteAttributeString("name", row.Name);
				foreach (AseVariable item in row.EnumItems())
					(item ?? new AseSingleVar()).Save(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		public override string ToString()
		{
			return string.Format("Table ({0} rows)", _rows.Count);
		}
	}
}
