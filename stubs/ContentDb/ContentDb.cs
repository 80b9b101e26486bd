// Stand-in for the SQL Server content database that Project > Generate Pages reads (PageGenerator through
// ContentDbHelper and AseDbConnection), a server that can't be had here: an ADO.NET provider registered in
// App.config's DbProviderFactories under the invariant name PelteMex.Stubs.ContentDb. Its connection string,
// "Data Source=FILE", names a DataSet XML file (schema inline) that holds the database's tables; Content.xml
// beside it is a sample. It answers the generator's statements, in SQL Server's dialect, from those tables:
// select * (or one column) from a table, with a where of one column's value (the DataTable's own filter);
// the table function GetRootNodes('hierarchy'); and the procedure GetTextExpressionFallbackId. A statement
// that it doesn't know throws.
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace PelteMex.Stubs.ContentDb
{
	public sealed class ContentDbFactory : DbProviderFactory
	{
		public static readonly ContentDbFactory Instance = new ContentDbFactory();

		public override DbConnection CreateConnection()
		{
			return new ContentDbConnection();
		}
	}

	public class ContentDbConnection : DbConnection
	{
		private ConnectionState _state;

		/// <summary>The database's tables, read from the data file while the connection is open.</summary>
		internal DataSet Tables { get; private set; }

		public override string ConnectionString { get; set; }
		public override string Database { get { return DataSource; } }
		public override string ServerVersion { get { return "stand-in"; } }
		public override ConnectionState State { get { return _state; } }

		/// <summary>The data file that the connection string's Data Source names.</summary>
		public override string DataSource
		{
			get
			{
				object file;
				new DbConnectionStringBuilder { ConnectionString = ConnectionString }.TryGetValue("Data Source", out file);
				return file as string;
			}
		}

		public override void Open()
		{
			DataSet tables = new DataSet();
			tables.ReadXml(DataSource, XmlReadMode.ReadSchema);
			Tables = tables;
			_state = ConnectionState.Open;
		}

		public override void Close()
		{
			Tables = null;
			_state = ConnectionState.Closed;
		}

		public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException(); }

		protected override DbCommand CreateDbCommand()
		{
			return new ContentDbCommand { Connection = this };
		}
	}

	public class ContentDbCommand : DbCommand
	{
		private const string Literal = "'((?:[^']|'')*)'";
		private static readonly Regex Select = new Regex(@"^select (\*|\w+) from (\w+)(?: where (\w+=(?:\d+|" + Literal + ")))?$", RegexOptions.IgnoreCase);
		private static readonly Regex RootNodes = new Regex(@"^select \* from GetRootNodes\(" + Literal + @"\)$", RegexOptions.IgnoreCase);
		private static readonly Regex TextFallback = new Regex(@"^declare @retVal int EXEC @retVal = GetTextExpressionFallbackId (\d+), " + Literal +
			@", (-?\d+), (-?\d+) select @retVal as FallbackId$", RegexOptions.IgnoreCase);

		public override string CommandText { get; set; }
		public override CommandType CommandType { get; set; }
		public override int CommandTimeout { get; set; }
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		protected override DbConnection DbConnection { get; set; }
		protected override DbTransaction DbTransaction { get; set; }
		protected override DbParameterCollection DbParameterCollection { get { throw new NotSupportedException(); } }

		public override void Cancel() { }
		public override void Prepare() { }
		public override int ExecuteNonQuery() { throw new NotSupportedException(); }
		public override object ExecuteScalar() { throw new NotSupportedException(); }
		protected override DbParameter CreateDbParameter() { throw new NotSupportedException(); }

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			DataSet db = ((ContentDbConnection)DbConnection).Tables;
			string sql = CommandText.Trim();
			Match m;
			if ((m = RootNodes.Match(sql)).Success)
				return new DataTableReader(GetRootNodes(db, m.Groups[1].Value.Replace("''", "'")));
			if ((m = TextFallback.Match(sql)).Success)
				return new DataTableReader(GetTextExpressionFallbackId(db, int.Parse(m.Groups[1].Value), m.Groups[2].Value.Replace("''", "'"),
					int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value)));
			if ((m = Select.Match(sql)).Success && db.Tables.Contains(m.Groups[2].Value))
			{
				DataTable table = db.Tables[m.Groups[2].Value];
				string[] columns = m.Groups[1].Value == "*" ? table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray() : new[] { m.Groups[1].Value };
				return new DataTableReader(new DataView(table, m.Groups[3].Value, null, DataViewRowState.CurrentRows).ToTable(false, columns));
			}
			throw new NotSupportedException("The content database's stand-in doesn't know the statement: " + sql);
		}

		/// <summary>The nodes of the hierarchy that have no parent: NodeId, LanguageElementId, Name, LanguageElementTypeId.</summary>
		private static DataTable GetRootNodes(DataSet db, string hierarchy)
		{
			DataTable nodes = new DataTable();
			nodes.Columns.Add("NodeId", typeof(int));
			nodes.Columns.Add("LanguageElementId", typeof(int));
			nodes.Columns.Add("Name", typeof(string));
			nodes.Columns.Add("LanguageElementTypeId", typeof(int));
			foreach (DataRow node in db.Tables["HierarchyNodes"].Select("Hierarchy='" + hierarchy.Replace("'", "''") + "' and ParentNodeId is null", "NodeId"))
			{
				DataRow element = node.IsNull("LanguageElementId") ? null
					: db.Tables["LanguageElements"].Select("LanguageElementId=" + node["LanguageElementId"]).FirstOrDefault();
				nodes.Rows.Add(node["NodeId"], node["LanguageElementId"], node["Name"], element == null ? DBNull.Value : element["LanguageElementTypeId"]);
			}
			return nodes;
		}

		/// <summary>
		/// The procedure's answer, FallbackId: the id of the element's text expression in the culture's language,
		/// one whose age and zone bits hold the ones given before one whose don't, and within those one of the
		/// culture itself before one of another culture of that language; -1 when the language has none.
		/// </summary>
		private static DataTable GetTextExpressionFallbackId(DataSet db, int elementId, string culture, int ageBit, int zoneBit)
		{
			string language = culture.Split('-')[0];
			DataRow found = db.Tables["TextExpressions"].Select("LanguageElementId=" + elementId, "TextExpressionId")
				.Where(t => string.Equals(((string)t["Culture"]).Split('-')[0], language, StringComparison.OrdinalIgnoreCase))
				.OrderBy(t => ((int)t["AgeBits"] & ageBit) != 0 && ((int)t["ZoneBits"] & zoneBit) != 0 ? 0 : 1)
				.ThenBy(t => string.Equals((string)t["Culture"], culture, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
				.FirstOrDefault();
			DataTable answer = new DataTable();
			answer.Columns.Add("FallbackId", typeof(int));
			answer.Rows.Add(found == null ? -1 : (int)found["TextExpressionId"]);
			return answer;
		}
	}
}
