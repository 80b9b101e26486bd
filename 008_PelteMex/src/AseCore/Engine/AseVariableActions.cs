using System;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// List and table functions every script can use. Elements and rows count from 1.
	/// </summary>
	[ActionAttr(null, null, null, ActionCategory.Variable)]
	public static class AseVariableActions
	{
		[ActionAttr(null, "NewList_DescriptionKey")]
		public static AseListVar NewList() { return new AseListVar(); }

		[ActionAttr(null, "NewTable_DescriptionKey")]
		public static AseTableVar NewTable() { return new AseTableVar(); }

		/// <summary>
		/// The number of elements of a list or rows of a table; 0 for anything else.
		/// </summary>
		[ActionAttr(null, "Count_DescriptionKey")]
		public static double Count([ActionParam("Count_variable_desc")] object listOrTable)
		{
			if (listOrTable is AseListVar)
				return ((AseListVar)listOrTable).Count;
			if (listOrTable is AseTableVar)
				return ((AseTableVar)listOrTable).Count;
			return 0;
		}

		/// <summary>
		/// Adds a value at the end of a list.
		/// </summary>
		[ActionAttr(null, "ListAdd_DescriptionKey")]
		public static void ListAdd([ActionParam("ListAdd_list_desc")] AseListVar list, [ActionParam("ListAdd_value_desc")] object value)
		{
			list.Add(value);
		}

		/// <summary>
		/// Removes the element at position index (from 1); nothing happens outside the list.
		/// </summary>
		[ActionAttr(null, "ListRemove_DescriptionKey")]
		public static void ListRemove([ActionParam("ListRemove_list_desc")] AseListVar list, [ActionParam("ListRemove_index_desc")] double index)
		{
			AseVariable[] items = new System.Collections.Generic.List<AseVariable>(list.EnumItems()).ToArray();
			int idx = (int)index - 1;
			if (idx < 0 || idx >= items.Length)
				return;
			System.Collections.Generic.List<AseVariable> rest = new System.Collections.Generic.List<AseVariable>(items);
			rest.RemoveAt(idx);
			list.SetValues(rest.ToArray());
		}

		/// <summary>
		/// The position (from 1) of the first element equal to value; 0 when absent.
		/// </summary>
		[ActionAttr(null, "ListFind_DescriptionKey")]
		public static double ListFind(AseContext context, [ActionParam("ListFind_list_desc")] AseListVar list, [ActionParam("ListFind_value_desc")] object value)
		{
			for (int i = 1; i <= list.Count; i++)
			{
				object element = list.GetElement(i);
				if (element == null ? value == null : value != null && context.Compare(element, value) == 0)
					return i;
			}
			return 0;
		}

		[ActionAttr(null, "ListClear_DescriptionKey")]
		public static void ListClear([ActionParam("ListClear_list_desc")] AseListVar list) { list.Clear(); }

		/// <summary>
		/// Adds a column of that name to a table.
		/// </summary>
		[ActionAttr(null, "TableAddColumn_DescriptionKey")]
		public static void TableAddColumn([ActionParam("TableAddColumn_table_desc")] AseTableVar table, [ActionParam("TableAddColumn_name_desc")] string name)
		{
			table.AddColumn(name);
		}

		/// <summary>
		/// Adds a row holding a list's values, in column order.
		/// </summary>
		[ActionAttr(null, "TableAddRow_DescriptionKey")]
		public static void TableAddRow([ActionParam("TableAddRow_table_desc")] AseTableVar table, [ActionParam("TableAddRow_values_desc")] AseListVar values)
		{
			table.AddRow(null, values);
		}

		/// <summary>
		/// Runs a macro named by a value, handing it the values that follow.
		/// </summary>
		[ActionAttr(null, "CallMacro_DescriptionKey", ActionCategory.Programming)]
		public static object CallMacro(AseContext context, [ActionParam(ActionParamType.MacroName, "CallMacro_name_desc")] string name,
			[ActionParam("CallMacro_values_desc")] params object[] values)
		{
			return context.CallMacro(name, values);
		}

		[ActionAttr(null, "IsNull_DescriptionKey")]
		public static bool IsNull([ActionParam("IsNull_value_desc")] object value) { return value == null; }
	}
}
