using PelteMex.AseCore.Engine;
using Xunit;

namespace PelteMex.Tests.Scripting
{
	public class ScriptXmlTests
	{
		private readonly TestEngine _engine = new TestEngine();

		[Fact]
		public void ScriptsBuildQueryChangeAndSortXml()
		{
			object result = _engine.Run(
				"doc = XmlNodeFromString(\"<words><w n='2'>dog</w><w n='1'>cat</w><w>bird</w></words>\")\r\n" +
				"XmlSetValue(XmlGetNode(doc, \"w[@n=$var1]\", 2), \"wolf\")\r\n" +
				"XmlAddChild(doc, \"w\")\r\n" +
				"list = XmlGetNodes(doc, \"w\")\r\n" +
				"XmlSortNodeList(list, \"PlaceAtEnd\", \"@n\")\r\n" +
				"RETURN XmlGetValue(list[1]) + \",\" + XmlGetValue(list[2]) + \",\" + ToString(Count(list))");
			Assert.Equal("cat,wolf,4", result);
		}

		[Fact]
		public void ABadXPathIsPrintedAndGivesNothing()
		{
			Assert.Null(_engine.Run("doc = XmlNodeFromString(\"<a/>\")\r\nRETURN XmlGetNode(doc, \"[[\")"));
			Assert.Contains(_engine.Printed, p => p.StartsWith("XPath([[) Error"));
		}
	}
}
