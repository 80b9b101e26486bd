using System.Windows.Forms;

namespace PelteMex.Core
{
	/// <summary>
	/// Helpers for list views in details view.
	/// </summary>
	public static class ListViewExtensions
	{
		private const string _ascendingMark = " \u25B2";
		private const string _descendingMark = " \u25BC";

		/// <summary>
		/// Marks a column header with the arrow of its sort order; SortOrder.None clears the
		/// arrow. Other headers are left as they are.
		/// </summary>
		public static void SetSortIcon(this ListView listView, int column, SortOrder order)
		{
			if (column < 0 || column >= listView.Columns.Count)
				return;

			ColumnHeader header = listView.Columns[column];
			string text = header.Text;
			if (text.EndsWith(_ascendingMark) || text.EndsWith(_descendingMark))
				text = text.Substring(0, text.Length - _ascendingMark.Length);

			if (order == SortOrder.Ascending)
				text += _ascendingMark;
			else if (order == SortOrder.Descending)
				text += _descendingMark;
			header.Text = text;
		}
	}
}
