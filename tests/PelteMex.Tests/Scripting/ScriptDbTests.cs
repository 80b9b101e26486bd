/*
 * Runs real SQL through a Sqlite connection on a temporary file and checks how a query's rows
 * become a script table. Rows and columns count from 1, and a column can be named or numbered. A
 * failed query gives null and leaves its message.
 */
using System.IO;
using PelteMex.AseAtom;
using PelteMex.AseCore.Ast;
using Xunit;

namespace PelteMex.Tests.Scripting
{
	public class ScriptDbTests
	{
		[Fact]
		public void AQueryGivesATableOfItsRows()
		{
			string file = Path.GetTempFileName();
			try
			{
				string connection = "Data Source=" + file;
				AseDbConnection db = AseDbConnection.NewDbConnection("Mono.Data.Sqlite", connection);
				Assert.NotNull(db);
				db.ExecuteQuery(null, "CREATE TABLE words (word TEXT, uses INTEGER)");
				db.ExecuteQuery(null, "INSERT INTO words VALUES ('cat  ', 3), ('dog', NULL)");
				AseTableVar table = AseDbConnection.ExecuteQuery(null, db, "SELECT word, uses FROM words ORDER BY word");
				Assert.Equal(2, table.Count);
				Assert.Equal("uses", table.GetColumns()[1].Name);
				// The stored 'cat  ' comes back trimmed, and the INTEGER 3 comes back as the
				// double 3.0.
				Assert.Equal("cat", table.GetElement(1, 1));
				Assert.Equal(3.0, table.GetElement(1, "uses"));
				Assert.Null(table.GetElement(2, 2));

				Assert.Null(AseDbConnection.ExecuteQuery(null, db, "SELECT word FROM nowhere"));
				Assert.Contains("nowhere", db.LastDbErrorMessage);
				// The second read of the message gives an empty string, so reading it clears it.
				Assert.Equal("", db.LastDbErrorMessage);
				Assert.Null(AseDbConnection.NewDbConnection("No.Such.Provider", connection));
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
