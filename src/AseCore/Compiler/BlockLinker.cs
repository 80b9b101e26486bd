using System;
using System.Collections.Generic;
using PelteMex.AseCore.Ast;

namespace PelteMex.AseCore.Compiler
{
	/// <summary>
	/// Matches the block statements of a parsed script: each IF with its ELSEIFs, ELSE and END,
	/// each LOOP with its END, each RANDOM with its OPTIONs and END. It links them (AstNode.Link*)
	/// for the engine (and marks the block linked: its LinkEnd is itself) and sets the layout flags that depend on the match (a later OPTION steps
	/// back, an END after OPTIONs steps back twice).
	/// </summary>
	internal static class BlockLinker
	{
		private class Open
		{
			public AstNode Start;
			public AstNode LastBranch;
			public bool HasElse;
		}

		/// <summary>
		/// With strict set, a branch or END with nothing to match, a statement between RANDOM and
		/// its first OPTION, or a block left open throws AseScriptException.
		/// </summary>
		public static void Link(AstNode block, bool strict)
		{
			Stack<Open> open = new Stack<Open>();
			block.LinkEnd = block;
			for (AstNode node = block.Children.First; node != null; node = node.Next)
			{
				node.LinkNext = node.LinkEnd = node.LinkStart = null;
				Open top = open.Count > 0 ? open.Peek() : null;
				switch (node.Type)
				{
					case AstType.If:
					case AstType.Loop:
					case AstType.Random:
						CheckRandomBody(top, node, strict);
						open.Push(new Open { Start = node, LastBranch = node });
						break;
					case AstType.ElseIf:
					case AstType.Else:
						if (top == null || top.Start.Type != AstType.If || top.HasElse)
						{
							Fail(strict, node, node.Type == AstType.Else ? "ELSE has no IF before it" : "ELSEIF has no IF before it");
							break;
						}
						top.LastBranch.LinkNext = node;
						node.LinkStart = top.Start;
						top.LastBranch = node;
						top.HasElse = node.Type == AstType.Else;
						break;
					case AstType.Option:
						if (top == null || top.Start.Type != AstType.Random)
						{
							Fail(strict, node, "OPTION has no RANDOM before it");
							break;
						}
						if (top.LastBranch == top.Start)
							node.Flags &= ~AstFlag.Outdent;
						else
							node.Flags |= AstFlag.Outdent;
						top.LastBranch.LinkNext = node;
						node.LinkStart = top.Start;
						top.LastBranch = node;
						break;
					case AstType.End:
						if (top == null)
						{
							Fail(strict, node, "END has no block to close");
							break;
						}
						open.Pop();
						top.LastBranch.LinkNext = node;
						node.LinkStart = top.Start;
						bool afterOptions = top.Start.Type == AstType.Random && top.LastBranch != top.Start;
						node.Flags &= ~(AstFlag.Outdent | AstFlag.Outdent2);
						node.Flags |= afterOptions ? AstFlag.Outdent2 : AstFlag.Outdent;
						for (AstNode branch = top.Start; branch != null && branch != node; branch = branch.LinkNext)
							branch.LinkEnd = node;
						break;
					default:
						CheckRandomBody(top, node, strict);
						break;
				}
			}
			if (open.Count > 0)
				Fail(strict, open.Peek().Start, "A block has no END");
		}

		private static void CheckRandomBody(Open top, AstNode node, bool strict)
		{
			if (top != null && top.Start.Type == AstType.Random && top.LastBranch == top.Start && node.Type != AstType.Comment)
				Fail(strict, node, "RANDOM must be followed by OPTION");
		}

		private static void Fail(bool strict, AstNode node, string message)
		{
			if (strict)
				throw new AseScriptException(message, node);
		}
	}
}
