/*
 * Checks the engine parts around scripts. These are contexts that share a list and interrupt each
 * other, the function table and the action lists built from it, XML saving of list and table
 * variables, and the action manager's file of favourites and snippets. All the tests use one test
 * engine, and Start parses a script and begins it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using PelteMex.AseActionCommon;
using PelteMex.AseAtom;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Base;
using PelteMex.AseCore.Engine;
using Xunit;

namespace PelteMex.Tests.Scripting
{
	using AseAction = PelteMex.AseActions.AseAction;

	public class ScriptEngineTests
	{
		private readonly TestEngine _engine = new TestEngine();

		private AseContext Start(string script, AseInterruptType interruptType)
		{
			AseContext context = new AseContext(_engine);
			Assert.Equal(AseUpdateResult.Continue, context.Execute(_engine.Evaluator.EvaluateScript(script), interruptType, null));
			return context;
		}

		[Fact]
		public void InterruptStopsOthersAndExclusiveIsReported()
		{
			AseContextList list = new AseContextList();
			List<bool> changes = new List<bool>();
			list.OnExecutingExclusiveChanged += (l, exclusive) => changes.Add(exclusive);

			AseContext exclusive = Start("Say(\"a\")", AseInterruptType.Exclusive);
			exclusive.StartWait();
			list.Start(exclusive);
			Assert.True(list.IsExecutingExclusive);

			AseContext interrupting = Start("Say(\"b\")", AseInterruptType.Interrupt);
			list.Start(interrupting);
			Assert.False(exclusive.IsRunning);
			// The interrupting context stops the exclusive one and is left alone in the list, and
			// the exclusive flag is reported once set and once cleared.
			Assert.Equal(new[] { interrupting }, list.ToArray());
			Assert.Equal(new List<bool> { true, false }, changes);
		}

		[Fact]
		public void TheFunctionTableListsActionsAsTheEditorsShowThem()
		{
			FunctionTable table = _engine.FunctionTable;
			// Lookup ignores case: getcount with one argument finds GetCount, whose UID joins its
			// parts with underscores.
			AseFunctionInfo getCount = table.FindFunction("getcount", 1);
			Assert.Equal("GetCount", getCount.Name);
			Assert.Equal("TestCounter_GetCount_Counter", getCount.GetUID());
			Assert.Equal("GetCount(object)", getCount.GetPrototypeString(false));
			Assert.Null(table.FindFunction("Hidden", 0));

			AseFunctionInfo depth = table.FindFunction("Depth", 0);
			Assert.True(depth.IsContextFunc);
			// With true the prototype carries the return type; with false, as above, it shows
			// parameter types only.
			Assert.Equal("number Depth()", depth.GetPrototypeString(true));

			List<AseAction> actions = new List<AseAction>();
			// Each action the store enumerates is collected as an AseAction; Bump is left out
			// here, though the manager built with true below includes it.
			new AseActionStore(table).EnumActions((name, desc, proto, uid, cats, flags, tag) =>
				actions.Add(new AseAction(name, desc, proto, uid, cats, flags, tag)), false);
			Assert.Contains(actions, a => a.Name == "IF" && (a.Flags & ActionFlags.Builtin) != 0);
			AseAction say = actions.Single(a => a.Name == "Say");
			Assert.Equal(ActionFlags.Function | ActionFlags.LH | ActionFlags.NonConditional, say.Flags);
			Assert.Equal(ActionCategory.System, say.Categories);
			Assert.NotEqual((ActionFlags)0, actions.Single(a => a.Name == "Describe" && a.Prototype == "Describe(number)").Flags & ActionFlags.RH);
			Assert.DoesNotContain(actions, a => a.Name == "Bump");
		}

		[Fact]
		public void VariablesSaveAndLoadWithTheirValues()
		{
			AseTableVar table = new AseTableVar("word", "colour");
			table.AddRow("first", new object[] { "cat", new AseColor(System.Drawing.Color.Red) });
			table.SetElement(2, "word", 3.5);
			AseListVar list = new AseListVar(new[] { "a", "b" }) { ValueType = AseValueType.Text };
			list.SetElement(4, true);

			AseTableVar tableBack = (AseTableVar)SaveAndLoad(table);
			Assert.Equal(new[] { "word", "colour" }, tableBack.GetColumns().Select(c => c.Name).ToArray());
			// The row was named first and is found as FIRST, so row names ignore case.
			Assert.Equal("cat", tableBack.GetRow("FIRST").GetElement(1));
			Assert.Equal(System.Drawing.Color.Red, ((AseColor)tableBack.GetElement(1, "colour"))._color);
			Assert.Equal(3.5, tableBack.GetElement(2, 1));

			AseListVar listBack = (AseListVar)SaveAndLoad(list);
			Assert.Equal(AseValueType.Text, listBack.ValueType);
			Assert.Equal(4, listBack.Count);
			// Setting item 4 of a two-item list leaves item 3 empty, and both survive the round
			// trip.
			Assert.Null(listBack.GetElement(3));
			Assert.Equal(true, listBack.GetElement(4));
		}

		[Fact]
		public void TheActionManagerGroupsActionsAndKeepsFavouritesAndSnippets()
		{
			string file = PelteMex.AseActions.AseActionManager.ActionsFilePath;
			// The actions file is deleted first so that a file left by another run cannot supply
			// favourites or snippets.
			File.Delete(file);
			try
			{
				PelteMex.AseActions.AseActionManager manager = new PelteMex.AseActions.AseActionManager(new AseActionStore(_engine.FunctionTable), false);
				Assert.Contains("System", manager.CategoryGroups["Programming"]);
				var describe = manager.CategoryLists["System"].Single(g => g.Action.Name == "Describe");
				Assert.Equal(2, describe.OverLoads.Count);
				Assert.Same(describe, describe.OverLoads[1].Group);
				Assert.DoesNotContain(manager.ActionList, a => a.Name == "Bump");

				manager.ActionList.First(a => a.Name == "Say").IsFavorite = true;
				manager.Snippets.Add(new PelteMex.AseActions.AseSnippet("greet", "says hi", "Say(\"hi\")"));
				manager.SaveActions();

				// A second manager built with true reads what SaveActions wrote: the single
				// favourite and the snippet.
				PelteMex.AseActions.AseActionManager again = new PelteMex.AseActions.AseActionManager(new AseActionStore(_engine.FunctionTable), true);
				Assert.Equal(new[] { "Say" }, again.ActionList.Where(a => a.IsFavorite).Select(a => a.Name).ToArray());
				Assert.Equal("Say(\"hi\")", again.Snippets.Single().Script);
				Assert.Contains(again.ActionList, a => a.Name == "Bump");
			}
			finally
			{
				File.Delete(file);
			}
		}

		private static AseVariable SaveAndLoad(AseVariable var)
		{
			StringBuilder sb = new StringBuilder();
			// Disposing the writer flushes it, so the StringBuilder holds the whole element before
			// it is parsed.
			using (XmlWriter writer = XmlWriter.Create(sb))
				var.Save(writer);
			XPathNavigator nav = new XPathDocument(new StringReader(sb.ToString())).CreateNavigator();
			// Moves from the document root onto the saved element, which LoadElement reads back.
			nav.MoveToFirstChild();
			return AseVariable.LoadElement(nav);
		}
	}
}
