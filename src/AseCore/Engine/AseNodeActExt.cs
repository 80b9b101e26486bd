/*
 * Enumerations that choose how script XML actions delete and insert nodes, and where sorting
 * places nodes without results.
 */
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using PelteMex.AseCore.Base;
using PelteMex.AseCore.Metadata;
using PelteMex.AseAtom;
using PelteMex.Core;

namespace PelteMex.AseCore.Engine
{
	public enum XmlNodeDeleteMethod
	{
		DeleteNode = 0,
		DeleteChildren = 1,
		DeleteAttributes = 2,
		/// <summary>
		/// The value 3 equals DeleteChildren (1) OR DeleteAttributes (2), although the enum has no
		/// [Flags] attribute.
		/// </summary>
		DeleteChildrenAndAttributes = 3
	}

	public enum XmlNodeInsertMethod
	{
		InsertBefore = 0,
		InsertAfter = 1,
		AppendChild = 2,
		PrependChild = 3,
		ReplaceNode = 4
	}

	public enum XmlSortNoResultBehavior
	{
		PlaceAtFront = 0,
		PlaceAtEnd = 1,
		Delete = 2
	}
}
